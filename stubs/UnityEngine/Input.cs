// Engine stand-in: Input, Touch, TouchPhase and KeyCode, fed by the player's commands.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13,
		Pause = 19,
		Escape = 27,
		O = 111,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Menu = 319,
		Mouse0 = 323,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		private static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

		public static bool anyKey { get { return _held.Count > 0; } }

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
		/// <summary>
		/// Only button 0 is ever down in this stub, so these three give false for buttons 1 and 2;
		/// Unity reports those buttons too.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && GetKey(KeyCode.Mouse0); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && GetKeyDown(KeyCode.Mouse0); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && GetKeyUp(KeyCode.Mouse0); }

		/// <summary>
		/// Only "Fire1" is known, read from Mouse0 or JoystickButton0. Any other name gives false
		/// here, where Unity throws for a button that is not set up.
		/// </summary>
		public static bool GetButtonUp(string buttonName)
		{
			return buttonName == "Fire1" && (GetKeyUp(KeyCode.Mouse0) || GetKeyUp(KeyCode.JoystickButton0));
		}

		// A key by KeyCode name or by key name ("escape", "joystick button 0", "up").
		public static KeyCode Key(string name)
		{
			string n = name.Replace(" ", "");
			KeyCode code;
			if (Enum.TryParse(n, true, out code) && !char.IsDigit(n[0]))
				return code;
			if (Enum.TryParse(n + "Arrow", true, out code))
				return code;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void Reset()
		{
			_held.Clear();
			Feed(new KeyCode[0], new KeyCode[0], null);
		}

		// The player's input for the next frame: keys that go down or up, and the touches.
		internal static void Feed(IEnumerable<KeyCode> down, IEnumerable<KeyCode> up, Touch[] touches)
		{
			_down.Clear();
			_up.Clear();
			foreach (KeyCode k in down)
				if (_held.Add(k))
					_down.Add(k);
			foreach (KeyCode k in up)
				if (_held.Remove(k))
					_up.Add(k);
			_touches = touches ?? new Touch[0];
			if (_touches.Length > 0)
				mousePosition = _touches[0].position;
		}
	}
}
