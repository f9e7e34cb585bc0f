/*
 * Singleton list of downloaded skins, loaded once from "user_skins", where records are separated
 * by ";". It also tracks the chosen skin name in "user_current_skin", which defaults to Default.
 * Removals change only memory until Save writes the list back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkinManager {

	public List<string> ValidIDs = new List<string>();
	
	private string defaultSkinName = DefaultSkin.SkinName;
	private string skinsPlayerPrefsKey = "user_skins";
	private string currentSkinPlayerPrefsKey = "user_current_skin";
	private string skinsDelimiter = ";";


	private List<Skin> _Skins = new List<Skin>();
	private SkinManager() {
		_Skins = new List<Skin>(LoadSkinsFromUserPrefs(skinsDelimiter, skinsPlayerPrefsKey));
	}

	private static SkinManager _skinManager = new SkinManager();
	public static SkinManager GetInstance {
		get {
			return _skinManager;
		}
	}
	
	public List<Skin> Skins {
		get {
			return _Skins;
		}
	}
	
	/// <summary>
	/// An empty ValidIDs list accepts every ID.
	/// </summary>
	public bool IsValidSkinID (string id) {
		if (ValidIDs.Count == 0) {
			return true;
		}
		foreach(var validID in ValidIDs) {
			if (id == validID) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// This returns null if the stored name matches no built-in or listed skin.
	/// </summary>
	public Skin CurrentSkin {
		get {
			return SkinFromName(CurrentSkinName);
		}
	}
	public string CurrentSkinName {
		get {
			return PlayerPrefs.HasKey(currentSkinPlayerPrefsKey) ? 
				PlayerPrefs.GetString(currentSkinPlayerPrefsKey) :
				defaultSkinName;
		}
		set {
			PlayerPrefs.SetString(currentSkinPlayerPrefsKey, value);
		}
	}

	public void DownloadSkin(string skin_id, Action<Skin> dlaction) {
	}
	
	/// <summary>
	/// Removes only the first skin with the given ID.
	/// </summary>
	public bool DeleteSkinByID(string id) {
		for (int i = 0; i < Skins.Count; i++) {
			if (Skins[i].ID == id) {
				Skins.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public void Save() {
		SaveSkinToUserPrefs(_Skins, skinsDelimiter, skinsPlayerPrefsKey);
	}

	/// <summary>
	/// Random and Default always come first, followed by downloaded skins in stored order.
	/// </summary>
	public List<string> SkinNames() {
		var skinNames = new List<string>();
		skinNames.Add(RandomSkin.SkinName);
		skinNames.Add(defaultSkinName);
		for (int i = 0; i < Skins.Count; i++) {
			skinNames.Add(Skins[i].Name);
		}
		return skinNames;
	}
	
	/// <summary>
	/// Default and Random return new objects each time. The random pool is every listed skin plus a
	/// new DefaultSkin.
	/// </summary>
	public Skin SkinFromName(string name) {
		if (DefaultSkin.SkinName == name) {
			return new DefaultSkin();
		}
		if (RandomSkin.SkinName == name) {
			var allSkin = new List<Skin>(Skins);
			allSkin.Add(new DefaultSkin());
			return new RandomSkin(allSkin);
		}
		for (int i = 0; i < Skins.Count; i++) {
			if (Skins[i].Name == name) {
				return Skins[i];
			}
		}
		return null;
	}

	private static List<Skin> LoadSkinsFromUserPrefs(string delemeter, string playerPrefsKey) {
		var skins = new List<Skin>();
		
		var str = PlayerPrefs.GetString(playerPrefsKey);
		var splitted = str.Split(new string[] { delemeter }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < splitted.Length; i++) {
			var skin = new Skin(splitted[i]);
			skins.Add(skin);
		}

		return skins;
	}

	private static void SaveSkinToUserPrefs(List<Skin> skins, string delemeter, string playerPrefsKey) {
		PlayerPrefs.SetString(playerPrefsKey, 
			SkinsToString(skins, delemeter));
	}

	/// <summary>
	/// Separators go only between records, so an empty list saves "".
	/// </summary>
	private static string SkinsToString(List<Skin> skins, string delemeter) {
		var str = "";
		for (int i = 0; i < skins.Count; i++) {
			str += skins[i].ToString();
			if (i != skins.Count - 1) {
				str += delemeter;
			}
		}
		return str;
	}

	public override string ToString() {
		return SkinsToString(Skins, skinsDelimiter);
	}
}
