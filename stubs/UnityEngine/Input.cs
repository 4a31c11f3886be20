// Plain stand-in for the Unity engine: input, time, screen, device, application and log.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
	public static class Input {
		internal static Vector3 mouse, mouseLast;
		internal static bool mouseHeld, mouseWas, mouseDown, mouseUp;
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), was = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static float horizontal, vertical;

		// Presses and releases are the changes since the previous frame.
		internal static void BeginFrame() {
			mouseDown = mouseHeld && !mouseWas;
			mouseUp = !mouseHeld && mouseWas;
			down.Clear();
			foreach (KeyCode k in held) if (!was.Contains(k)) down.Add(k);
			horizontal = Axis(horizontal, Key(KeyCode.RightArrow, KeyCode.D) - Key(KeyCode.LeftArrow, KeyCode.A));
			vertical = Axis(vertical, Key(KeyCode.UpArrow, KeyCode.W) - Key(KeyCode.DownArrow, KeyCode.S));
		}
		internal static void EndFrame() {
			mouseWas = mouseHeld;
			mouseLast = mouse;
			was = new HashSet<KeyCode>(held);
		}

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Only button 0 is simulated; the right and middle buttons always read false here, unlike
		/// Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		// Arrow keys or WASD; no joystick is attached.
		public static float GetAxis(string axisName) {
			if (axisName == "Horizontal") return horizontal;
			if (axisName == "Vertical") return vertical;
			// An unknown axis name gives 0 here, while Unity throws an ArgumentException for an
			// axis that is not set up.
			return 0;
		}
		static float Key(KeyCode k, KeyCode alt) { return held.Contains(k) || held.Contains(alt) ? 1 : 0; }
		// The engine's default key axis: toward the held side at 3 a second (from 0 on a turn), back to 0 at 3 a second.
		static float Axis(float value, float target) {
			if (value * target < 0) value = 0;
			return target > value ? Math.Min(value + 3 * Time.deltaTime, target) : Math.Max(value - 3 * Time.deltaTime, target);
		}

		// On a handheld the pointer is the one touch.
		public static Touch[] touches {
			get {
				if (SystemInfo.deviceType != DeviceType.Handheld || !(mouseHeld || mouseUp)) return new Touch[0];
				TouchPhase phase = mouseDown ? TouchPhase.Began : mouseUp ? TouchPhase.Ended
					: mouse != mouseLast ? TouchPhase.Moved : TouchPhase.Stationary;
				return new Touch[] { new Touch { phase = phase, position = new Vector2(mouse.x, mouse.y) } };
			}
		}
		public static Vector3 acceleration { get; internal set; }
		public static string[] GetJoystickNames() { return new string[0]; }
	}

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode {
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281
	}

	public static class Time {
		internal static int frame;
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get { return frame * deltaTime; } }
	}

	public static class Screen {
		public static int width { get; internal set; } = 1136;
		public static int height { get; internal set; } = 640;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo {
		// A desktop, or a phone when DEVICE_TYPE is Handheld.
		public static DeviceType deviceType {
			get { return Environment.GetEnvironmentVariable("DEVICE_TYPE") == "Handheld" ? DeviceType.Handheld : DeviceType.Desktop; }
		}
		// DEVICE_ID if set, else an id made from this machine's name.
		public static string deviceUniqueIdentifier {
			get {
				string id = Environment.GetEnvironmentVariable("DEVICE_ID");
				return !string.IsNullOrEmpty(id) ? id : Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName)));
			}
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		public static string loadedLevelName { get; internal set; }
		// The scene is loaded at the end of the frame.
		public static void LoadLevel(string name) { Host.pendingLevel = name; }
		/// <summary>
		/// Only prints the address, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Host.Print("OpenURL: " + url); }
		/// <summary>
		/// A fixed value here; Unity reports the device's actual connection state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
	}

	public static class Debug {
		public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
	}
}
