// Stands in for the Flurry analytics SDK: each session and event is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Flurry
{
	public static class FlurryAgent
	{
		public static void StartSession(string apiKey)
		{
			Debug.Log("Flurry session start: " + apiKey);
		}

		public static void LogEvent(string eventName, bool timed)
		{
			LogEvent(eventName, null, timed);
		}

		public static void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			LogEvent(eventName, parameters, false);
		}

		public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool timed)
		{
			string line = "Flurry event: " + eventName + (timed ? " (timed)" : "");
			if (parameters != null && parameters.Count > 0)
				line += " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
			Debug.Log(line);
		}

		public static void EndTimedEvent(string eventName)
		{
			// Here only the end is logged; the Flurry SDK records how long a timed event ran and
			// reports it.
			Debug.Log("Flurry event end: " + eventName);
		}
	}
}
