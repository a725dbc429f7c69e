// The host's part (it builds the scenes in code in place of Unity's scene files): the commands, the frame loop and the screen as text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace GuguPonHost
{
	/// <summary>
	/// Drives the game from text: each command feeds input or a call into the engine, runs frames
	/// so it takes effect, and returns "", an "error: ..." line, or the screen text from look.
	/// </summary>
	public static class Host
	{
		static readonly string[] arrows = { "up", "down", "left", "right" };

		public static void Start()
		{
			// Invariant culture makes float.Parse in click and wait, and the number formats in
			// look, use a dot whatever the machine's locale.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Engine.SceneBuilder = Scenes.Build;
			Engine.Quit = false;
			// Destroying leftover roots and running a frame lets Start be called again with an
			// empty world before Init is built.
			foreach (GameObject g in Engine.Roots) UnityEngine.Object.Destroy(g);
			Engine.Frame();
			Engine.LoadScene("Init");
			Engine.Frame();
		}

		public static string Command(string line)
		{
			// A null separator array splits on any whitespace and empty entries are dropped, so "
			// press   up " gives ["press", "up"].
			string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) return "";
			string rest = string.Join(" ", a.Skip(1));
			try {
				switch (a[0]) {
				case "press": return Press(rest);
				case "click":
					float x, y;
					// Exactly two numbers click that screen point; any other argument list is
					// taken as one object or button name.
					if (a.Length == 3 && float.TryParse(a[1], out x) && float.TryParse(a[2], out y)) return Mouse(new Vector2(x, y));
					return Click(rest);
				case "wait": Wait(float.Parse(rest)); return "";
				case "load":
					if (Array.IndexOf(Scenes.Names, rest) < 0) return "error: no scene " + rest;
					Engine.LoadScene(rest);
					return "";
				case "send": return Send(a);
				case "look": return Look();
				case "quit": return "";
				}
				return "error: unknown command " + a[0];
			}
			catch (Exception e) {
				// Lifecycle methods log their own exceptions inside Engine.Frame, so what lands
				// here comes from parsing, lookups or direct calls such as onClick.
				return "error: " + e.Message;
			}
		}

		static string Press(string key)
		{
			int i = Array.IndexOf(arrows, key.ToLowerInvariant());
			KeyCode k;
			// The arrow index gives the axis pair: up (0,1), down (0,-1), left (-1,0), right
			// (1,0); other names are parsed as a KeyCode, ignoring case.
			if (i >= 0) Input.SetAxis(i == 2 ? -1 : i == 3 ? 1 : 0, i == 0 ? 1 : i == 1 ? -1 : 0);
			else if (Enum.TryParse(key, true, out k)) Input.SetKey(k);
			else return "error: unknown key " + key;
			// Input.Clear ends every frame, so the key is seen only in the first; the second lets
			// what it started run once more.
			Engine.Frame();
			Engine.Frame();
			return "";
		}

		static string Mouse(Vector2 pos)
		{
			// The down and up states go into separate frames, so a script sees the press in one
			// frame and the release in the next.
			Input.SetMouse(pos, true, false);
			Engine.Frame();
			Input.SetMouse(pos, false, true);
			Engine.Frame();
			return "";
		}

		static string Click(string name)
		{
			GameObject g = Find(name);
			if (g != null) {
				UIEventListener l = g.GetComponent<UIEventListener>();
				// A UIEventListener with an onClick handler is called directly; otherwise the
				// object's position is projected to the screen and clicked there.
				if (l != null && l.onClick != null) {
					l.onClick(g);
					Engine.Frame();
					return "";
				}
				return Mouse(Camera.main.WorldToScreenPoint(g.transform.position));
			}
			// With no active object of that name, an immediate-mode GUI button with that text is
			// tried.
			if (GUI.Buttons.Contains(name)) {
				GUI.Click(name);
				Engine.Frame();
				return "";
			}
			return "error: nothing to click named " + name;
		}

		// Frames for that much game time, paced over at least a quarter of it in real time (60 ms at least),
		// so that the server's answers and the fetched pictures arrive as they would.
		static void Wait(float seconds)
		{
			var watch = Stopwatch.StartNew();
			// With Step 1/30, "wait 2" gives n = 60 and ms = 500, so frame i is due about 8.3 ms ×
			// i after the start; "wait 0" still runs one frame.
			int n = Math.Max(1, (int)Math.Round(seconds / Engine.Step));
			double ms = Math.Max(60, seconds * 250);
			for (int i = 1; i <= n; i++) {
				// Deadlines are measured from the start, so time spent inside frames is taken out
				// of the sleeps instead of added to them.
				int left = (int)(ms * i / n - watch.ElapsedMilliseconds);
				if (left > 0) Thread.Sleep(left);
				Engine.Frame();
			}
		}

		static string Send(string[] a)
		{
			if (a.Length < 3) return "error: send OBJECT METHOD [ARG...]";
			GameObject g = GameObject.Find(a[1]) ?? Find(a[1]);
			if (g == null) return "error: no object " + a[1];
			if (a.Length == 3) g.SendMessage(a[2]);
			else g.SendMessage(a[2], string.Join(" ", a.Skip(3)));
			return "";
		}

		// The active object of that name (or "NAME(Clone)"), or at that path.
		static GameObject Find(string name)
		{
			if (name.Contains("/")) return GameObject.Find(name);
			foreach (GameObject r in Engine.Roots.ToList()) {
				GameObject g = Find(r.transform, name);
				if (g != null) return g;
			}
			return null;
		}

		static GameObject Find(Transform t, string name)
		{
			if (!t.gameObject.activeSelf) return null;
			if (t.name == name || t.name == name + "(Clone)") return t.gameObject;
			foreach (Transform c in t) {
				GameObject g = Find(c, name);
				if (g != null) return g;
			}
			return null;
		}

		static string Look()
		{
			var sb = new StringBuilder();
			sb.Append("scene: " + Application.loadedLevelName + "\n");
			GameObject bgm = GameObject.Find("/AudioManager/BgmSource");
			AudioSource music = bgm != null ? bgm.GetComponent<AudioSource>() : null;
			sb.Append("music: " + (music != null && music.isPlaying && music.clip != null ? music.clip.name : "none") + "\n");
			var stages = new List<StageObj>();
			foreach (GameObject r in Engine.Roots.ToList()) Walk(r.transform, "", sb, stages);
			foreach (string s in GUI.Labels) if (s != "") sb.Append("gui label: " + Line(s) + "\n");
			foreach (string s in GUI.Buttons) sb.Append("gui button: " + Line(s) + "\n");
			foreach (StageObj s in stages.OrderBy(s => s.GetStageNum)) {
				Vector3 p = Camera.main.WorldToScreenPoint(s.transform.position);
				// A line reads like "stage 3: Now at 640,360 selected"; selected and diamond come
				// from those children being active.
				sb.AppendFormat("stage {0}: {1} at {2:0},{3:0}{4}{5}\n", s.GetStageNum, s.status, p.x, p.y, On(s, "outer") ? " selected" : "", On(s, "diamond") ? " diamond" : "");
			}
			GameObject tool = GameObject.Find("/BoardTool"), tl = GameObject.Find("/mainTable/pce_pos/pos_topleft"), br = GameObject.Find("/mainTable/pce_pos/pos_bottomright");
			// The table section appears only where all three objects exist, as in the main_play
			// scene that Scenes builds.
			if (tool != null && tl != null && br != null) {
				BoardTool bt = tool.GetComponent<BoardTool>();
				sb.Append("table:\n");
				for (int row = 0; row < BoardTool.tableNRow; row++) {
					for (int col = 0; col < BoardTool.tableNCol; col++) sb.AppendFormat("{0,3}", bt.GetData(row * BoardTool.tableNCol + col));
					sb.Append("\n");
				}
				Vector3 a = Camera.main.WorldToScreenPoint(tl.transform.position), b = Camera.main.WorldToScreenPoint(br.transform.position);
				// dx and dy divide the screen span between the two corner markers by the gaps
				// between columns and rows, one fewer than their counts.
				sb.AppendFormat("cells: x0={0:0.#} dx={1:0.#} y0={2:0.#} dy={3:0.#}\n", a.x, (b.x - a.x) / (BoardTool.tableNCol - 1), a.y, (b.y - a.y) / (BoardTool.tableNRow - 1));
			}
			return sb.ToString().TrimEnd('\n');
		}

		// One line per active object that shows something; a stage on the map is told by its own line.
		static void Walk(Transform t, string path, StringBuilder sb, List<StageObj> stages)
		{
			GameObject g = t.gameObject;
			if (!g.activeSelf) return;
			StageObj so = g.GetComponent<StageObj>();
			// A stage is collected and not descended into, so its children get no lines of their
			// own.
			if (so != null) { stages.Add(so); return; }
			path += "/" + g.name;
			UILabel l = g.GetComponent<UILabel>();
			if (l != null && !string.IsNullOrEmpty(l.text)) sb.Append(path + ": \"" + Line(l.text) + "\"\n");
			TextMesh tm = g.GetComponent<TextMesh>();
			if (tm != null && !string.IsNullOrEmpty(tm.text)) sb.Append(path + ": \"" + Line(tm.text) + "\"\n");
			UIButton b = g.GetComponent<UIButton>();
			UISprite s = g.GetComponent<UISprite>();
			string sprite = b != null ? b.normalSprite : s != null ? s.spriteName : null;
			if (!string.IsNullOrEmpty(sprite)) sb.Append(path + ": sprite " + sprite + "\n");
			UITexture tx = g.GetComponent<UITexture>();
			if (tx != null) sb.Append(path + ": picture " + (tx.mainTexture != null ? tx.mainTexture.name : "none") + "\n");
			Renderer r = g.renderer;
			if (r != null && r.material.mainTexture != null) sb.Append(path + ": picture " + r.material.mainTexture.name + "\n");
			foreach (Transform c in t) Walk(c, path, sb, stages);
		}

		static bool On(Component c, string child)
		{
			Transform t = c.transform.Find(child);
			return t != null && t.gameObject.activeSelf;
		}

		static string Line(string s)
		{
			return s.Replace("\r", "").Replace("\n", "\\n");
		}
	}
}
