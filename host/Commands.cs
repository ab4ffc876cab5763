// The console commands: taps, presses, drags, slides, typing, keys, tilt, frame control and the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Hosting;

public static class Commands
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// Echoes the line as "> line", runs it, and prints a one-line error for anything it cannot do.
	public static void Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) {
			return;
		}
		Console.Out.WriteLine("> " + line);
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		try {
			string error = Execute(cmd.ToLowerInvariant(), arg);
			if (error != null) {
				Console.Out.WriteLine("error: " + error);
			}
		} catch (Exception e) {
			Console.Out.WriteLine("error: " + cmd + ": " + e.GetType().Name + ": " + e.Message);
		}
	}

	static string Execute(string cmd, string arg)
	{
		string[] args = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (cmd) {
		case "tap":
			return Tap(arg);
		case "press":
		case "release":
			// A finger held on an object until release, as the steering halves need.
			var held = Engine.FindByPath(arg);
			if (held == null) {
				return "no object at '" + arg + "'";
			}
			return UICamera.Press(held, cmd == "press") ? null : "'" + arg + "' does not take presses";
		case "type":
			return TypeText(arg);
		case "key":
			KeyCode key;
			if (!Enum.TryParse(arg, true, out key)) {
				return "unknown KeyCode '" + arg + "'";
			}
			Engine.PressKey(key);
			return null;
		case "tilt":
			float x, y, z;
			if (args.Length != 3 || !Num(args[0], out x) || !Num(args[1], out y) || !Num(args[2], out z)) {
				return "usage: tilt <x> <y> <z>";
			}
			Engine.SetTilt(new Vector3(x, y, z));
			return null;
		case "slide":
			// A slider dragged to a value from 0 to 1: the last word is the value, the rest the path.
			int last = arg.LastIndexOf(' ');
			float value;
			var bar = last < 0 ? null : Engine.FindByPath(arg.Substring(0, last));
			if (bar == null || bar.GetComponent<UIProgressBar>() == null || !Num(arg.Substring(last + 1), out value)) {
				return "usage: slide <slider path> <0..1>";
			}
			bar.GetComponent<UIProgressBar>().value = value;
			return null;
		case "drag":
			float x0, y0, dx, dy;
			if (args.Length != 4 || !Num(args[0], out x0) || !Num(args[1], out y0) || !Num(args[2], out dx) || !Num(args[3], out dy)) {
				return "usage: drag <x> <y> <dx> <dy>";
			}
			// A finger down at (x, y), moved by (dx, dy) in the next frame, lifted in the one after.
			Engine.SetMouse(new Vector2(x0, y0), true);
			Program.RunFrames(1);
			Engine.SetMouse(new Vector2(x0 + dx, y0 + dy), true);
			Program.RunFrames(1);
			Engine.SetMouse(new Vector2(x0 + dx, y0 + dy), false);
			Program.RunFrames(1);
			return null;
		case "frames":
			int n;
			if (!int.TryParse(arg, NumberStyles.Integer, Inv, out n) || n < 0) {
				return "usage: frames <n>";
			}
			Program.RunFrames(n);
			return null;
		case "wait":
			float s;
			if (!Num(arg, out s) || s < 0) {
				return "usage: wait <seconds>";
			}
			Program.Wait(s);
			return null;
		case "pause":
		case "resume":
			Engine.Pause(cmd == "pause");
			return null;
		case "show":
			Console.Out.Write(Show());
			return null;
		case "tree":
			Console.Out.Write(Tree());
			return null;
		case "quit":
			Program.Quit();
			return null;
		}
		return "unknown command '" + cmd + "'";
	}

	static bool Num(string s, out float v) { return float.TryParse(s, NumberStyles.Float, Inv, out v); }

	static string Tap(string path)
	{
		var go = Engine.FindByPath(path);
		if (go == null) {
			return "no object at '" + path + "'";
		}
		return UICamera.Tap(go) ? null : "'" + path + "' does not take taps (inactive, collider off or input blocked)";
	}

	// The longest prefix (ending before a space) that names an object is the path, as names may hold spaces; the rest is the text.
	static string TypeText(string arg)
	{
		for (int end = arg.Length; end > 0; end = arg.LastIndexOf(' ', end - 1)) {
			var go = Engine.FindByPath(arg.Substring(0, end));
			if (go == null) {
				continue;
			}
			var input = go.GetComponent<UIInput>();
			if (input == null) {
				return "'" + go.name + "' has no UIInput";
			}
			input.value = end < arg.Length ? arg.Substring(end + 1) : "";
			input.Submit();
			return null;
		}
		return "no object at '" + arg + "'";
	}

	public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	// The screen as text: visible labels' text and sprites' names under each enabled UIRoot, with their paths.
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (var root in UIRoot.list.ToArray()) {
			foreach (var w in root.GetComponentsInChildren<UIWidget>(false)) {
				if (!Visible(w)) {
					continue;
				}
				if (w is UILabel) {
					sb.Append(PathOf(w.transform)).Append(": \"").Append(((UILabel)w).text).Append("\"\n");
				} else if (w is UISprite) {
					sb.Append(PathOf(w.transform)).Append(": [").Append(((UISprite)w).spriteName).Append("]\n");
				}
			}
		}
		return sb.Length == 0 ? "(nothing on screen)\n" : sb.ToString();
	}

	// Enabled and not faded out, itself or through a parent widget or panel.
	static bool Visible(UIWidget w)
	{
		if (!w.enabled || !w.gameObject.activeInHierarchy) {
			return false;
		}
		for (var t = w.transform; t != null; t = t.parent) {
			var rect = t.GetComponent<UIRect>();
			if (rect != null && rect.alpha <= 0.001f) {
				return false;
			}
		}
		return true;
	}

	// Active objects as an indented tree: name [Component, Component(off), ...].
	public static string Tree()
	{
		var sb = new StringBuilder();
		foreach (var root in Engine.Roots) {
			Tree(sb, root.transform, 0);
		}
		return sb.ToString();
	}

	static void Tree(StringBuilder sb, Transform t, int depth)
	{
		if (!t.gameObject.activeSelf) {
			return;
		}
		var names = t.GetComponents<Component>().Where(c => !(c is Transform))
			.Select(c => c.GetType().Name + (c is Behaviour && !((Behaviour)c).enabled ? "(off)" : ""));
		sb.Append(' ', depth * 2).Append(t.name).Append(" [").Append(string.Join(", ", names)).Append("]\n");
		for (int i = 0; i < t.childCount; i++) {
			Tree(sb, t.GetChild(i), depth + 1);
		}
	}
}
