// Engine stand-in: AndroidJavaClass/AndroidJavaObject, the device's Java side with only the calls the game makes.
using System;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private string _class;
		private object _value;

		public AndroidJavaObject(string className, params object[] args)
		{
			_class = className;
			// Only the first constructor argument is kept; Unity passes every argument to the Java
			// constructor.
			_value = args.Length > 0 ? args[0] : null;
		}

		private AndroidJavaObject()
		{
		}

		private static AndroidJavaObject Of(string className, object value)
		{
			return new AndroidJavaObject { _class = className, _value = value };
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return (T)Answer(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return (T)Answer(methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			return (T)Answer(fieldName, null);
		}

		public T Get<T>(string fieldName)
		{
			if (_class == "android.content.res.Configuration")
			{
				// With the slide-out gamepad: navigation has the dpad bit, navigationHidden says "open" (1).
				int value = !EngineSettings.DeviceGamepad ? 0 : fieldName == "navigation" ? 2 : fieldName == "navigationHidden" ? 1 : 0;
				return (T)Convert.ChangeType(value, typeof(T));
			}
			throw Unknown(fieldName);
		}

		private object Answer(string name, object[] args)
		{
			switch (_class + "." + name)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity":
					return Of("android.app.Activity", null);
				case "android.app.Activity.getDir":
					string dir = Path.Combine(EngineSettings.PlayerData, "app_" + args[0]);
					Directory.CreateDirectory(dir);
					return Of("java.io.File", dir);
				case "java.io.File.getPath":
					return _value;
				case "android.os.StatFs.getBlockSize":
					// A fixed 4096-byte block size, where a real StatFs reports the device's own;
					// the free block count is then EngineSettings.DeviceFreeSpace divided by it.
					return 4096;
				case "android.os.StatFs.getAvailableBlocks":
					return (int)Math.Min(int.MaxValue, EngineSettings.DeviceFreeSpace / 4096);
				case "android.app.Activity.getResources":
					return Of("android.content.res.Resources", null);
				case "android.content.res.Resources.getConfiguration":
					return Of("android.content.res.Configuration", null);
				case "com.zenmetor.android.ZenmetorEmbeddedPush.getUserAPID":
					return null;
			}
			throw Unknown(name);
		}

		private Exception Unknown(string name)
		{
			return new InvalidOperationException("AndroidJavaObject: " + _class + "." + name + " is not on this device");
		}

		/// <summary>
		/// Empty in this stub; Unity's Dispose releases the Java-side reference.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
