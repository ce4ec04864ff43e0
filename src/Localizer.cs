using System.Collections.Generic;

namespace GMATools.Common
{
	public static class Localizer
	{
		private static Dictionary<string, string> english = new Dictionary<string, string>
		{
			{ "lblLap", "Lap" },
			{ "lblWrongDirection", "Wrong direction!" },
			{ "lblPlace1", "1st" },
			{ "lblPlace2", "2nd" },
			{ "lblPlace3", "3rd" },
			{ "lblPlace4", "4th" },
			{ "lblPlace5", "5th" },
			{ "lblPlace6", "6th" },
			{ "lblPlace7", "7th" },
			{ "lblPlace8", "8th" }
		};

		/// <summary>
		/// The English text of key, or the key itself when there is none.
		/// </summary>
		public static string GetString(string key)
		{
			string text;
			return english.TryGetValue(key, out text) ? text : key;
		}
	}
}

