// Stands in for Unity's Transform: local position, rotation and scale under a parent.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform p;
		internal List<Transform> ch = new();

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);

		public Vector3 position {
			get => p is null ? lp : p.position + p.rotation * Vector3.Scale(p.lossyScale, lp);
			set => lp = p is null ? value : Div(Quaternion.Inverse(p.rotation) * (value - p.position), p.lossyScale);
		}

		public Quaternion rotation {
			get => p is null ? lr : p.rotation * lr;
			set => lr = p is null ? value : Quaternion.Inverse(p.rotation) * value;
		}

		public Transform parent {
			get => p;
			set {
				Vector3 w = position, s = lossyScale;
				var r = rotation;
				Attach(value);
				position = w;
				rotation = r;
				ls = p is null ? s : Div(s, p.lossyScale);
			}
		}

		static Vector3 Div(Vector3 a, Vector3 b) => new(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		internal void Attach(Transform np)
		{
			if (p is null) Engine.roots.Remove(go); else p.ch.Remove(this);
			p = np;
			if (np is not null) np.ch.Add(this);
			else if (!go.asset) Engine.roots.Add(go);
		}

		internal bool Ends(string[] s, bool anchored)
		{
			var t = this;
			for (int i = s.Length - 1; i >= 0; i--, t = t.p)
				if (t is null || t.go.name != s[i]) return false;
			return !anchored || t is null;
		}

		public Transform Find(string path)
		{
			var t = this;
			foreach (var s in path.Split('/'))
				if ((t = t.ch.Find(c => c.go.name == s)) is null) return null;
			return t;
		}

		public int childCount => ch.Count;
		/// <summary>
		/// Iterates a copy of the children, so reparenting a child inside a foreach skips none,
		/// unlike Unity, whose enumerator walks the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() => ch.ToArray().GetEnumerator();

		public void Translate(Vector3 v) => position += rotation * v;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(float x, float y, float z) => lr *= Quaternion.Euler(x, y, z);

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
