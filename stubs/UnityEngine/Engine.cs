// Stands in for Unity's player loop: the host builds scenes and runs frames; life cycle, coroutines, Destroy, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public static Action<string> SceneBuilder;
		public static float Step = 1f / 30;
		public static bool Quit;
		public static IEnumerable<GameObject> Roots => roots.ToArray();

		internal const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal static List<GameObject> all = new(), roots = new();
		internal static List<Object> doomed = new();
		internal static List<Coroutine> cos = new();
		internal static bool loading;
		internal static string level;
		internal static int frame;
		internal static double time;
		/// <summary>
		/// Only Awake, Start, Update and OnGUI are looked up and called; Unity also calls OnEnable,
		/// LateUpdate, FixedUpdate, OnDestroy and other messages.
		/// </summary>
		static readonly string[] names = { "Awake", "Start", "Update", "OnGUI" };
		static readonly Dictionary<Type, MethodInfo[]> life = new();

		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name) { asset = true };
			all.Remove(g);
			roots.Remove(g);
			g.AddComponent<SpriteRenderer>();
			return g;
		}

		public static void LoadScene(string name)
		{
			foreach (var g in roots.ToArray()) if (!g.keep) Kill(g);
			Application.loadedLevelName = name;
			loading = true;
			try { SceneBuilder?.Invoke(name); } finally { loading = false; }
			foreach (var g in all.ToArray())
				if (g.activeInHierarchy) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b) Awake(b);
		}

		public static void Frame()
		{
			Thread.Sleep(2);
			frame++;
			// Every frame advances game time by the fixed Step, whatever real time passed, whereas
			// Unity's deltaTime follows the measured frame time.
			time += Step;
			GUI.Begin();
			AndroidJavaObject.Deliver();
			var snap = all.ToArray();
			foreach (var b in Live(snap, false)) {
				b.st = true;
				if (Call(b, 1) is IEnumerator e) b.StartCoroutine(e);
			}
			foreach (var b in Live(snap, true)) Call(b, 2);
			foreach (var c in cos.ToArray())
				if (c.o == null) c.done = true;
				else if (!c.done && c.Ready()) c.Step();
			cos.RemoveAll(c => c.done);
			// OnGUI runs once per frame here; Unity may call it several times a frame, once per
			// GUI event.
			foreach (var b in Live(snap, true)) Call(b, 3);
			GUI.End();
			foreach (var o in doomed.ToArray()) Kill(o);
			doomed.Clear();
			Input.Clear();
			if (level != null) {
				var l = level;
				level = null;
				LoadScene(l);
			}
		}

		static IEnumerable<MonoBehaviour> Live(GameObject[] snap, bool started)
		{
			foreach (var g in snap)
				foreach (var c in g.comps.ToArray())
					if (c is MonoBehaviour b && b.aw && b.st == started && !b.dead && b.enabled && g.activeInHierarchy) yield return b;
		}

		static object Call(MonoBehaviour b, int i)
		{
			var t = b.GetType();
			if (!life.TryGetValue(t, out var a)) {
				life[t] = a = new MethodInfo[4];
				for (int k = 0; k < 4; k++)
					for (var u = t; u != typeof(MonoBehaviour) && a[k] == null; u = u.BaseType)
						a[k] = u.GetMethod(names[k], BF | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			try { return a[i]?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); }
			catch (Exception e) { Log(e); return null; }
		}

		internal static void Log(Exception e) =>
			Console.Error.WriteLine($"{e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");

		internal static void Awake(MonoBehaviour b)
		{
			if (b.aw) return;
			b.aw = true;
			Call(b, 0);
		}

		internal static void AwakeTree(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b) Awake(b);
			foreach (var t in g.transform.ch.ToArray()) AwakeTree(t.go);
		}

		static void Kill(Object o)
		{
			if (o.dead) return;
			if (o is Component c) {
				if (c is Transform) o = c.go;
				else {
					c.dead = true;
					c.go.comps.Remove(c);
					return;
				}
			}
			var g = (GameObject)o;
			foreach (var t in g.transform.ch.ToArray()) Kill(t.go);
			g.transform.Attach(null);
			roots.Remove(g);
			all.Remove(g);
			g.dead = true;
			foreach (var k in g.comps) k.dead = true;
		}

		internal static GameObject Clone(GameObject s, Vector3? p, Quaternion? r)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var g = Copy(s, null, map);
			foreach (var (a, b) in map)
				if (a is Component k && a is not Transform) {
					// Every instance field, private or not, is copied to the clone, unlike Unity's
					// Instantiate, which copies only serialized fields.
					for (var t = a.GetType(); t != typeof(Component); t = t.BaseType)
						foreach (var f in t.GetFields(BF | BindingFlags.DeclaredOnly))
							f.SetValue(b, Remap(f.GetValue(a), map));
					if (b is MonoBehaviour m) m.aw = m.st = false;
				}
			g.name = s.name + "(Clone)";
			g.transform.position = p ?? s.transform.position;
			g.transform.rotation = r ?? s.transform.rotation;
			if (!loading) AwakeTree(g);
			return g;
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v is Material m) return new Material { color = m.color, mainTexture = m.mainTexture };
			if (v is Array a && !a.GetType().GetElementType().IsValueType) {
				var n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			if (v is ICollection && v.GetType().IsGenericType) return Activator.CreateInstance(v.GetType(), v);
			return v != null && map.TryGetValue(v, out var r) ? r : v;
		}

		static GameObject Copy(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(s.name) { tag = s.tag, active = s.active };
			Transform t = g.transform, o = s.transform;
			map[s] = g;
			map[o] = t;
			(t.lp, t.lr, t.ls) = (o.lp, o.lr, o.ls);
			if (parent is not null) t.Attach(parent);
			foreach (var c in s.comps)
				if (c is not Transform) {
					var k = (Component)Activator.CreateInstance(c.GetType(), true);
					k.go = g;
					g.comps.Add(k);
					map[c] = k;
				}
			foreach (var ch in o.ch) Copy(ch.go, t, map);
			return g;
		}
	}
}
