/*
 * Helpers: a JSON string lookup that returns null when the field is missing, and an array slice
 * copy.
 */
using System;

public static class BackgammonJSONObject {
	public static string GetString(this JSONObject json, string s) {

		return json.HasField(s) ? json[s].str : null;
	}

	public static T[] SubArray<T>(this T[] data, int index, int length)
	{
		T[] result = new T[length];
		// Example: SubArray of {1,2,3,4} at index 1 with length 2 gives {2,3}.
		Array.Copy(data, index, result, 0, length);
		return result;
	}
}
