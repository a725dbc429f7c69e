// Stands in for Unity's Input, Time and Screen: input is what the host sets for the coming frame.
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Escape = 27, Space = 32, M = 109, Menu = 319, JoystickButton0 = 330, JoystickButton1 = 331 }

	public enum TouchPhase { Began, Ended = 3 }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> keys = new();
		static float h, v, mx, my;
		static bool md, mu;

		public static Vector3 mousePosition { get; private set; }
		public static void SetKey(KeyCode k) => keys.Add(k);
		public static void SetAxis(float h, float v) { Input.h = h; Input.v = v; }

		public static void SetMouse(Vector2 pos, bool down, bool up)
		{
			mx += pos.x - mousePosition.x;
			my += pos.y - mousePosition.y;
			mousePosition = pos;
			md |= down;
			mu |= up;
		}

		/// <summary>
		/// GetKeyDown and GetKey answer alike here, both true for any key set this frame, while
		/// Unity tells the first frame of a press apart from holding.
		/// </summary>
		public static bool GetKeyDown(KeyCode k) => keys.Contains(k);
		public static bool GetKey(KeyCode k) => keys.Contains(k);
		public static bool anyKeyDown => keys.Count > 0 || md;
		public static float GetAxisRaw(string n) => n switch { "Horizontal" => h, "Vertical" => v, "Mouse X" => mx, "Mouse Y" => my, _ => 0 };
		public static float GetAxis(string n) => GetAxisRaw(n);
		public static bool GetMouseButtonDown(int b) => b == 0 && md;
		public static bool GetMouseButtonUp(int b) => b == 0 && mu;
		public static int touchCount => 0;
		public static Touch GetTouch(int i) => throw new System.ArgumentException("Index out of bounds.");

		internal static void Clear()
		{
			keys.Clear();
			h = v = mx = my = 0;
			md = mu = false;
		}
	}

	public static class Time
	{
		static readonly Stopwatch w = Stopwatch.StartNew();
		public static float time => (float)Engine.time;
		public static float deltaTime => Engine.Step;
		public static float realtimeSinceStartup => (float)w.Elapsed.TotalSeconds;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080 here; Unity reports the real screen size.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
	}
}
