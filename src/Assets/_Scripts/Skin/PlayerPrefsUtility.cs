/*
 * Serializes dictionaries to delimited text and back, and DateTimes as tick counts, for storage in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class PlayerPrefsUtility {
	/// <summary>
	/// Values have the item delimiter doubled to escape it, but keys do not. For example, {a:
	/// "x,y"} becomes "a=x,,y,". Trim removes only whitespace, so the trailing comma stays.
	/// </summary>
	public static string DictToString<T, V>(IEnumerable<KeyValuePair<T, V>> items, string format = null, char itemDelemiter = ',') {
		format = String.IsNullOrEmpty(format) ? "{0}={1}" + itemDelemiter : format;
		var sb = new StringBuilder();
		foreach (var item in items) {
			sb.AppendFormat(format, item.Key, (string.Empty + item.Value).Replace(itemDelemiter.ToString(), new string(itemDelemiter, 2)));
		}
		return sb.ToString().Trim();
	}
	
	/// <summary>
	/// The regex takes runs of non-delimiters or doubled delimiters, so "a=x,,y,b=2" yields
	/// "a=x,,y" and "b=2". Each run splits at its first '=' and is then unescaped. Runs without '='
	/// are skipped, and a repeated key makes Add throw.
	/// </summary>
	public static Dictionary<string, string> StringToDict(string str, char itemDelimiter = ',', char pairDelimiter = '=') {
		var dict = new Dictionary<string, string>();
		var items = Regex.Matches(str, "(?:[^" + itemDelimiter + "]|" + itemDelimiter + itemDelimiter + ")+");
		foreach (Match item in items) {
			var pair = item.Value.Split(new[] { pairDelimiter }, 2);
			if (pair.Length == 2) {
				var key = pair[0];
				var val = pair[1].Replace(new string(itemDelimiter, 2), itemDelimiter.ToString());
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
