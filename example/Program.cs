// The start: plays the engine's part for the game's scenes and takes typed commands, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Device {

	// the phone: screen size, locale, resources, scenes
	public static void Setup() {
		Host.SetScreenSize(1136, 640);
		// Setting both the current and the default thread culture makes number parsing and
		// formatting in the game scripts use the en-US decimal point, whatever the machine's
		// locale.
		CultureInfo us = new CultureInfo("en-US");
		CultureInfo.CurrentCulture = us;
		CultureInfo.DefaultThreadCurrentCulture = us;
		Host.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		// Main calls Setup before it loads any scene, so every scene builder is registered by the
		// time a scene is loaded by name.
		MenuScenes.Register();
		RaceScenes.Register();
	}
}

public static class Commands {
	/// <summary>
	/// Time is simulated at this fixed rate: "wait 2" runs 100 frames.
	/// </summary>
	const int FramesPerSecond = 50;
	/// <summary>
	/// The last pressed point is kept so that "release" lets go where "press" or "tap" put the
	/// pointer.
	/// </summary>
	static Vector2 mouse;

	public static void Run(string line) {
		// Runs of spaces are dropped, so a blank line does nothing and extra spaces between words
		// are harmless.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0]) {
		case "tap":
			// With one word after "tap" it aims at the centre of that object's GUITexture; with
			// two words they are x and y. A bare "tap" throws IndexOutOfRangeException, which Main
			// reports.
			if (w.Length == 2) mouse = Centre(w[1]);
			else mouse = new Vector2(F(w[1]), F(w[2]));
			// Down and up fall in separate frames, so scripts see a press and then a release.
			Host.SetMouse(mouse.x, mouse.y, true);
			Host.Step();
			Host.SetMouse(mouse.x, mouse.y, false);
			Host.Step();
			break;
		case "press":
			mouse = new Vector2(F(w[1]), F(w[2]));
			Host.SetMouse(mouse.x, mouse.y, true);
			Host.Step();
			break;
		case "release":
			Host.SetMouse(mouse.x, mouse.y, false);
			Host.Step();
			break;
		case "key":
			// Key names match case-insensitively; an unknown name throws ArgumentException, which
			// Main reports.
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
			float seconds = w.Length > 2 ? F(w[2]) : 0;
			Host.SetKey(key, true);
			// "key space 0.5" holds the key for 25 frames and then releases it in one more frame;
			// with no time given it is still held for one frame.
			Frames(seconds);
			Host.SetKey(key, false);
			Host.Step();
			break;
		case "tilt":
			Host.SetAcceleration(new Vector3(F(w[1]), F(w[2]), F(w[3])));
			Host.Step();
			break;
		case "type":
			// The text is cut from the trimmed line after the four letters of "type", so its inner
			// spaces survive, unlike in w.
			Host.TypeText(line.Trim().Substring(4).TrimStart());
			Host.Step();
			break;
		case "wait":
			Frames(F(w[1]));
			break;
		case "show":
			Host.Print(Show());
			break;
		default:
			Host.Print("unknown command: " + line);
			break;
		}
	}

	// frames for that long, at least one
	static void Frames(float seconds) {
		// Rounding is to even at halves: 0.03 s gives 1.5, which becomes 2 frames, while 0.01 s
		// gives 0.5, which rounds to 0 and is raised to 1.
		int n = Math.Max(1, (int)Math.Round(seconds * FramesPerSecond));
		for (int i = 0; i < n; i++) Host.Step();
	}

	static float F(string s) {
		// Invariant culture keeps "1.5" valid whatever culture is set.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static Vector2 Centre(string path) {
		GameObject obj = GameObject.Find(path);
		// GameObject.Find skips inactive objects, so the fallback matches the full path over
		// Host.AllObjects.
		if (obj == null) obj = Host.AllObjects().Find(o => PathOf(o) == path);
		GUITexture texr = obj == null ? null : obj.GetComponent<GUITexture>();
		if (texr == null) throw new ArgumentException("no object with a GUITexture " + path);
		Rect r = texr.pixelInset;
		// An inset of (10, 20, 100, 40) gives the point (60, 40).
		return new Vector2(r.x + r.width / 2, r.y + r.height / 2);
	}

	static string PathOf(GameObject obj) {
		string path = obj.name;
		// Parents are prepended, so Bg under InfoPopup under GUI gives GUI/InfoPopup/Bg.
		for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	static string R(Rect r) {
		// At most one decimal: 12.34 prints as 12.3 and 5.0 prints as 5.
		return string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#}, {3:0.#})", r.x, r.y, r.width, r.height);
	}

	// what the screen shows: the scene, visible GUITexts and GUITextures, then the immediate GUI
	public static string Show() {
		StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		foreach (GameObject obj in Host.AllObjects()) {
			// Inactive objects and disabled components are left out, so only what is drawn is
			// listed.
			if (!obj.activeInHierarchy) continue;
			GUIText txt = obj.GetComponent<GUIText>();
			// Newlines are escaped so that each entry stays on one output line.
			if (txt != null && txt.enabled) sb.Append("text " + PathOf(obj) + ": " + txt.text.Replace("\n", "\\n") + "\n");
			GUITexture tex = obj.GetComponent<GUITexture>();
			if (tex != null && tex.enabled) sb.Append("texture " + PathOf(obj) + " " + R(tex.pixelInset) + "\n");
		}
		foreach (GuiCall call in Host.LastGui) {
			sb.Append("gui " + call.Kind + " " + R(call.Rect) + (call.Text != null ? ": " + call.Text.Replace("\n", "\\n") : "") + "\n");
		}
		return sb.ToString();
	}
}

public static class Program {

	public static void Main(string[] args) {
		Device.Setup();
		// "glevel 0 2" starts level 2 of group 0 through the session; one Step lets that load run.
		// Any other first argument is a scene name.
		if (args.Length == 3 && args[0] == "glevel") {
			AppSession.Instance.loadGlScene(Config.Instance.GLevelGroups[int.Parse(args[1])].GLevels[int.Parse(args[2])]);
			Host.Step();
		} else Host.LoadScene(args.Length > 0 ? args[0] : "home");
		string line;
		// The loop ends at end of input or on "quit".
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			// a mistyped command is told and skipped
			try { Commands.Run(line); } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Host.Print(e.Message); }
		}
	}
}
