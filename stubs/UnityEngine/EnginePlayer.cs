// Engine stand-in: the player (not part of the real engine): loads the boot scene, runs frames and reads the user's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EnginePlayer
	{
		private static readonly List<KeyCode> _down = new List<KeyCode>();
		private static readonly List<KeyCode> _up = new List<KeyCode>();
		private static Touch[] _touches;

		// Runs the game from its first scene (data/scenes/scenes.txt) with commands one a line; returns at `quit` or end of input.
		public static void Run(TextReader commands)
		{
			Begin(null);
			string line;
			while ((line = commands.ReadLine()) != null && Do(line))
			{
			}
			End();
		}

		// Starts a fresh world from the named scene, or from the first scene when null (tests start screens this way).
		public static void Begin(string scene)
		{
			Engine.Reset();
			if (scene == null)
				Application.LoadLevel(0);
			else
				Application.LoadLevel(scene);
			Scenes.LoadPending();
		}

		// Runs one command line; false at `quit` or once the application has quit.
		public static bool Do(string line)
		{
			line = line.Trim();
			if (Application._quit)
				return false;
			if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
				return true;
			Console.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
			if (verb == "quit")
				return false;
			try
			{
				Execute(verb, arg);
			}
			catch (PlayerError e)
			{
				Console.WriteLine("player: " + e.Message);
			}
			catch (FormatException e)
			{
				Console.WriteLine("player: " + e.Message);
			}
			catch (Exception e)
			{
				// A script's exception in a handler the command reached (a tap's input delegate): logged, and the run goes on.
				Debug.LogException(e);
			}
			return !Application._quit;
		}

		// Ends the run as the app's exit does.
		public static void End()
		{
			Engine.SendAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		private static void Execute(string verb, string arg)
		{
			switch (verb)
			{
				case "wait":
					for (int n = Math.Max(1, (int)Math.Round(Seconds(arg) / Time.Step)); n > 0 && !Application._quit; n--)
						Frame();
					break;
				case "tap":
					IPlayerControl tapped = arg.Length == 0 ? null : Control(arg);
					if (tapped != null)
						tapped.Press();
					Finger(TouchPhase.Began, Vector2.zero);
					if (tapped != null)
						tapped.Release();
					Finger(TouchPhase.Ended, Vector2.zero);
					break;
				case "press":
					Control(arg).Press();
					Finger(TouchPhase.Began, Vector2.zero);
					break;
				case "release":
					Control(arg, true).Release();
					Finger(TouchPhase.Ended, Vector2.zero);
					break;
				case "swipe":
					Vector2 step = Direction(arg) * 60f;
					Finger(TouchPhase.Began, Vector2.zero);
					for (int i = 0; i < 3; i++)
						Finger(TouchPhase.Moved, step);
					Finger(TouchPhase.Ended, Vector2.zero);
					break;
				case "key":
					KeyCode key;
					try
					{
						key = Input.Key(arg);
					}
					catch (ArgumentException e)
					{
						throw new PlayerError(e.Message);
					}
					_down.Add(key);
					Frame();
					_up.Add(key);
					Frame();
					break;
				case "background":
					Engine.SendAll("OnApplicationPause", new object[] { true });
					Time.PassReal(Seconds(arg));
					Engine.SendAll("OnApplicationPause", new object[] { false });
					Frame();
					break;
				case "look":
					Look();
					break;
				default:
					throw new PlayerError("unknown command " + verb);
			}
		}

		private static float Seconds(string arg)
		{
			return float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static void Frame()
		{
			if (_touches == null && Input.GetKey(KeyCode.Mouse0))
				_touches = new[] { new Touch { position = Input.mousePosition, phase = TouchPhase.Stationary } };
			Input.Feed(_down, _up, _touches);
			_down.Clear();
			_up.Clear();
			_touches = null;
			Engine.Frame();
		}

		// One frame of a finger on the screen (starting at its middle), with the mouse button it emulates.
		private static void Finger(TouchPhase phase, Vector2 delta)
		{
			Vector2 at = (phase == TouchPhase.Began ? new Vector2(Screen.width / 2f, Screen.height / 2f) : (Vector2)Input.mousePosition) + delta;
			_touches = new[] { new Touch { position = at, deltaPosition = delta, phase = phase } };
			if (phase == TouchPhase.Began)
				_down.Add(KeyCode.Mouse0);
			if (phase == TouchPhase.Ended)
				_up.Add(KeyCode.Mouse0);
			Frame();
		}

		private static Vector2 Direction(string name)
		{
			switch (name)
			{
				case "left": return new Vector2(-1, 0);
				case "right": return new Vector2(1, 0);
				case "up": return new Vector2(0, 1);
				case "down": return new Vector2(0, -1);
				case "upleft": return new Vector2(-1, 1).normalized;
				case "upright": return new Vector2(1, 1).normalized;
				case "downleft": return new Vector2(-1, -1).normalized;
				case "downright": return new Vector2(1, -1).normalized;
			}
			throw new PlayerError("no swipe direction " + name);
		}

		private static IEnumerable<KeyValuePair<string, Component>> Shown()
		{
			foreach (GameObject go in Engine.Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go._components)
						if (!(c is Behaviour) || ((Behaviour)c)._enabled)
							yield return new KeyValuePair<string, Component>(go._transform.Path, c);
		}

		// A control by path, by the end of its path, by name, then by its shown text; a tappable one first (a finger lifting finds it even when it no longer takes input).
		private static IPlayerControl Control(string name, bool lifting = false)
		{
			List<KeyValuePair<string, Component>> all = Shown().Where(p => p.Value is IPlayerControl).ToList();
			Func<KeyValuePair<string, Component>, bool>[] tests =
			{
				p => p.Key == name,
				p => p.Key.EndsWith("/" + name, StringComparison.Ordinal),
				p => ((IPlayerControl)p.Value).ShownText == name,
				p => string.Equals(((IPlayerControl)p.Value).ShownText, name, StringComparison.OrdinalIgnoreCase)
			};
			foreach (Func<KeyValuePair<string, Component>, bool> test in tests)
			{
				IPlayerControl[] found = all.Where(test).Select(p => (IPlayerControl)p.Value).OrderBy(c => c.Tappable ? 0 : 1).ToArray();
				if (found.Length == 0)
					continue;
				if (found[0].Tappable || lifting)
					return found[0];
				throw new PlayerError("control '" + name + "' cannot be tapped now");
			}
			throw new PlayerError("no control '" + name + "' on screen");
		}

		private static void Look()
		{
			Console.WriteLine("screen:");
			foreach (KeyValuePair<string, Component> p in Shown())
			{
				IPlayerControl control = p.Value as IPlayerControl;
				IPlayerText text = p.Value as IPlayerText;
				if (control != null)
				{
					if (control.Tappable)
						Console.WriteLine("  [" + control.ShownText + "] " + p.Key);
				}
				else if (text != null && !string.IsNullOrEmpty(text.ShownText))
					Console.WriteLine("  \"" + text.ShownText + "\" " + p.Key);
			}
		}
	}

	// A command the player can't carry out (unknown command, no such control).
	internal class PlayerError : Exception
	{
		internal PlayerError(string message) : base(message)
		{
		}
	}
}
