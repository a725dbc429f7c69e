// Stands in for Unity's GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> comps = new();
		internal bool active = true, asset, keep;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform { go = this };
			comps.Add(transform);
			Engine.all.Add(this);
			Engine.roots.Add(this);
		}

		public Renderer renderer => GetComponent<Renderer>();
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !dead && !asset && (transform.p is null || transform.p.go.activeInHierarchy);

		public void SetActive(bool v)
		{
			if (active == v) return;
			active = v;
			if (v && !Engine.loading) Engine.AwakeTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.t) == null) AddComponent(r.t);
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour b && !Engine.loading && activeInHierarchy) Engine.Awake(b);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps) if (c is T x) return x;
			return default;
		}

		public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);

		public static GameObject Find(string path)
		{
			var s = path.Trim('/').Split('/');
			foreach (var g in Engine.all)
				if (g.activeInHierarchy && g.transform.Ends(s, path.StartsWith('/'))) return g;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, where Unity throws an exception.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

		public void SendMessage(string m, object a = null)
		{
			bool hit = false;
			foreach (var c in comps.ToArray()) {
				MethodInfo z = null;
				for (var t = c.GetType(); c is MonoBehaviour && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var mi in t.GetMethods(Engine.BF | BindingFlags.DeclaredOnly))
						if (mi.Name == m) {
							var p = mi.GetParameters();
							if (p.Length == 1 && a != null && p[0].ParameterType.IsInstanceOfType(a) || p.Length == 0 && (z == null || a == null)) z = mi;
						}
				if (z == null) continue;
				hit = true;
				try { z.Invoke(c, BindingFlags.DoNotWrapExceptions, null, z.GetParameters().Length == 0 ? null : new[] { a }, null); }
				catch (Exception e) { Engine.Log(e); }
			}
			if (!hit) Console.Error.WriteLine($"SendMessage {m} has no receiver! ({name})");
		}
	}
}
