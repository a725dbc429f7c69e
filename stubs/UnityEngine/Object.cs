// Stands in for Unity's Object, Component, Behaviour and MonoBehaviour (with coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string n;
		internal bool dead;
		public virtual string name { get => n; set => n = value; }

		public static bool operator ==(Object a, Object b) => a is null || a.dead ? b is null || b.dead : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>
		/// Only a GameObject can be cloned here, as any other Object fails the cast, whereas Unity
		/// also clones a component together with its GameObject.
		/// </summary>
		public static Object Instantiate(Object o) => Engine.Clone((GameObject)o, null, null);
		public static Object Instantiate(Object o, Vector3 p, Quaternion r) => Engine.Clone((GameObject)o, p, r);
		public static void Destroy(Object o) { if (o is not null) Engine.doomed.Add(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			// Here the mark passes up to the root of the hierarchy, while Unity acts only on root
			// objects and warns otherwise.
			var t = (o as Component ?? ((GameObject)o).transform).transform;
			while (t.p is not null) t = t.p;
			t.go.keep = true;
		}
		public static Object FindObjectOfType(Type t)
		{
			foreach (var g in Engine.all)
				if (g.activeInHierarchy && g.GetComponent(t) is Component c) return c;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public Renderer renderer => go.renderer;
		public string tag { get => go.tag; set => go.tag = value; }
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type t) => go.GetComponent(t);
		public void SendMessage(string m, object a = null) => go.SendMessage(m, a);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool aw, st;

		public Coroutine StartCoroutine(IEnumerator e)
		{
			var c = new Coroutine { o = this };
			c.s.Push(e);
			c.Step();
			if (!c.done) Engine.cos.Add(c);
			return c;
		}
	}

	public sealed class Coroutine
	{
		internal Stack<IEnumerator> s = new();
		internal MonoBehaviour o;
		internal object w;
		internal int f;
		internal double t;
		internal bool done;

		internal bool Ready() => w switch {
			WaitForSeconds => Engine.time >= t - 1e-6,
			WWW x => x.isDone,
			Coroutine x => x.done,
			_ => Engine.frame > f
		};

		internal void Step()
		{
			while (s.Count > 0) {
				var e = s.Peek();
				try {
					if (!e.MoveNext()) { s.Pop(); continue; }
				} catch (Exception x) { Engine.Log(x); break; }
				if (e.Current is IEnumerator n) { s.Push(n); continue; }
				w = e.Current;
				f = Engine.frame;
				if (w is WaitForSeconds ws) t = Engine.time + ws.s;
				return;
			}
			done = true;
			foreach (var k in Engine.cos.ToArray()) if (k.w == this && !k.done) k.Step();
		}
	}

	public sealed class WaitForSeconds
	{
		internal float s;
		public WaitForSeconds(float seconds) { s = seconds; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type t;
		public RequireComponent(Type t) { this.t = t; }
	}
}
