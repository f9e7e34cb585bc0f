/*
 * Stores a UTC timestamp in PlayerPrefs as ticks and checks whether a span has passed since it. A
 * missing key counts as elapsed, and the check is inclusive. For example, a stamp at 09:00 with a
 * one-day span is out of span from 09:00 the next day.
 */
using System;
using UnityEngine;

public class TodayBonusManager {
	private static void SetDateInPlayerPrefs(string key) {
		SetDateInPlayerPrefs(key, DateTime.UtcNow);
	}
	
	private static void SetDateInPlayerPrefs(string key, DateTime date) {
		PlayerPrefs.SetString(key, PlayerPrefsUtility.DateTimeToString(date));
	}
	
	private static bool IsOutOfTimeSpanInPlayerPrefs(string key, TimeSpan span) {
		if (!PlayerPrefs.HasKey(key)) {
			return true;
		}
		var prev = PlayerPrefsUtility.StringToDateTime(PlayerPrefs.GetString(key));
		var next = prev.Add(span);
		return (next.CompareTo(DateTime.UtcNow) <= 0);
	}
	
	public bool IsAlreadyRecommendTodayGame() {
		return false;
	}
	
	public bool CanGame() {
		return false;
	}
	
	public void GetTodayBonus() {
		
	}
}
