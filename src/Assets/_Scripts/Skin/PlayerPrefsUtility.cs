using System;
using System.Collections.Generic;
using System.Text;

public class PlayerPrefsUtility {
	public static string DictToString<T, V>(IEnumerable<KeyValuePair<T, V>> items, string format = null, char itemDelemiter = ',') {
		format = String.IsNullOrEmpty(format) ? "{0}={1}" + itemDelemiter : format;
		var sb = new StringBuilder();
		foreach (var item in items) {
			sb.AppendFormat(format, item.Key, item.Value);
		}
		return sb.ToString().Trim();
	}
	
	public static Dictionary<string, string> StringToDict(string str, char itemDelimiter = ',', char pairDelimiter = '=') {
		var dict = new Dictionary<string, string>();
		var items = str.Split(itemDelimiter);
		foreach (var item in items) {
			var pair = item.Split(pairDelimiter);
			if (pair.Length == 2) {
				var key = pair[0];
				var val = pair[1];
				dict.Add(key, val);
			}
		}
		return dict;
	}
	
	public static DateTime StringToDateTime(string s) {
		return new DateTime(long.Parse(s));
	}
	
	public static string DateTimeToString(DateTime dateTime) {
		return string.Empty + dateTime.Ticks;
	}
}
