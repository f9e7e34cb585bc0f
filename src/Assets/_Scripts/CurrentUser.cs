/*
 * Singleton that gathers the signed-in player's state. Money, rating and level are kept in memory.
 * Name, unique name, the ace flag and the two hint counters are read from and written to
 * PlayerPrefs on every access. The user ID comes from LoginInfo, and skin, money and daily-bonus
 * helpers hang off this object.
 */
using UnityEngine;
using VelteVia;

public class CurrentUser : SingletonMonoBehaviour<CurrentUser> {
	public bool firstLogin = false;
	public SkinManager skinManager = SkinManager.GetInstance;
	
	public GameMoneyManager gameMoneyManager = new GameMoneyManager();
	public TodayBonusManager todayBonusManager = new TodayBonusManager();
	
	static string PLAYER_PREF_NAME_KEY						= "player_name";
	static string PLAYER_PREF_UNIQUE_NAME_KEY				= "player_unique_name";
	static string PLAYER_PREF_USE_ACE_KEY					= "use_ace";
	static string PLAYER_PREF_SUGGEST_HINT_KEY				= "use_ace0";
	static string PLAYER_PREF_ACTION_HINT_KEY				= "use_ace1";

	public Texture AvatorTexture { get; set; }

	/// <summary>
	/// Money and Level both start at -1 until set, so DisplayLevel reads -1 before the first
	/// assignment.
	/// </summary>
	public CurrentUser() {
		Money = -1;
		Level = -1;
	}
	
	public int Money { get; set; }
	public int Rating { get; set; }
	public double Level { get; set; }
	public int DisplayLevel {
		get {
			return (int)Level;
		}
	}
	
	/// <summary>
	/// This is the fractional part of Level as a truncated percentage, for example Level 3.5 gives
	/// DisplayLevel 3 and 50.
	/// </summary>
	public int DisplayLevelComplete {
		get {
			return (int)((Level - DisplayLevel) * 100);
		}
	}
	
	/// <summary>
	/// The teens take "th" whatever their last digit, for example 112 gives "112th" but 102 gives
	/// "102nd". A negative rank has a negative remainder and so falls to "th".
	/// </summary>
	public static string FormatRanking(int rank) {
		if (rank % 100 == 11 || rank % 100 == 12 || rank % 100 == 13) {
			return string.Empty + rank + "th";
		}
		switch (rank % 10) {
		case 1:
			return string.Empty + rank + "st";
		case 2:
			return string.Empty + rank + "nd";
		case 3:
			return string.Empty + rank + "rd";
		default:
			return string.Empty + rank + "th";
		}
	}
	
	public string UserID {
		get {
			return LoginInfo.Instance.id;
		}
	}
	
	// Current state management
	public bool CanShowActionHint() {
		return (GetActionHintCount() < 10);
	}
	
	public void IncrementActionHintCount() {
		SetActionHintCount(GetActionHintCount() + 1);
	}
	
	public void SetActionHintCount(int count) {
		PlayerPrefs.SetInt(PLAYER_PREF_ACTION_HINT_KEY, count);
	}
	
	public int GetActionHintCount() {
		return PlayerPrefs.GetInt(PLAYER_PREF_ACTION_HINT_KEY, 0);
	}
	
	public bool CanShowSuggestHint() {
		return (GetSuggestHintCount() < 10);
	}
	
	public void IncrementSuggestHintCount() {
		SetSuggestHintCount(GetSuggestHintCount() + 1);
	}
	
	public void SetSuggestHintCount(int count) {
		PlayerPrefs.SetInt(PLAYER_PREF_SUGGEST_HINT_KEY, count);
	}
	
	public int GetSuggestHintCount() {
		return PlayerPrefs.GetInt(PLAYER_PREF_SUGGEST_HINT_KEY, 0);
	}
	
	/// <summary>
	/// The setter writes the same marker whatever value is assigned. The getter only checks that
	/// the key exists.
	/// </summary>
	public bool IsAceUsed {
		set {
			PlayerPrefs.SetString(PLAYER_PREF_USE_ACE_KEY, "used");
		}
		get {
			return PlayerPrefs.HasKey(PLAYER_PREF_USE_ACE_KEY);
		}
	}

	/// <summary>
	/// With no stored value this returns "Guest", and UniqueName below does the same.
	/// </summary>
	public string Name {
		set {
			PlayerPrefs.SetString(PLAYER_PREF_NAME_KEY, value);
		}
		get {
			return PlayerPrefs.HasKey(PLAYER_PREF_NAME_KEY) ? PlayerPrefs.GetString(PLAYER_PREF_NAME_KEY) : "Guest";
		}
	}
	
	public string UniqueName {
		set {
			PlayerPrefs.SetString(PLAYER_PREF_UNIQUE_NAME_KEY, value);
		}
		get {
			return PlayerPrefs.HasKey(PLAYER_PREF_UNIQUE_NAME_KEY) ? PlayerPrefs.GetString(PLAYER_PREF_UNIQUE_NAME_KEY) : "Guest";
		}
	}
}
