// Engine stand-in: UnityEngine.Debug, the log printed to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// This is always false here, while Unity returns true in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message + " (" + context + ")");
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception e)
		{
			string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + where);
		}
	}
}
