// Stand-in for the Umeng analytics SDK's Analytics class: nothing is sent anywhere; every call
// is written as a readable entry to Events and through Debug.Log ("Umeng: entry"), so the host,
// its user and tests can see what the game reported.
using System.Collections.Generic;
using System.Globalization;

namespace Umeng
{
	public class Analytics
	{
		// Every call in order, e.g. "StartWithAppKeyAndChannelId(key, channel)".
		public static List<string> Events = new List<string>();

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			Record("StartWithAppKeyAndChannelId", appKey, channelId);
		}

		public static void SetLogEnabled(bool value)
		{
			Record("SetLogEnabled", value);
		}

		internal static void Record(string name, params object[] args)
		{
			string[] parts = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				parts[i] = System.Convert.ToString(args[i], CultureInfo.InvariantCulture);
			}
			string entry = name + "(" + string.Join(", ", parts) + ")";
			Events.Add(entry);
			UnityEngine.Debug.Log("Umeng: " + entry);
		}
	}
}
