/*
 * Named skin with ID and atlas URL. ToString writes it as "url=...,id=...,name=...," and the
 * string constructor parses that back. The dictionary constructor throws if any of the three keys
 * is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Skin {

	public readonly string Name;
	public readonly string ID;
	private readonly string url;
	
	public Skin(string url, string id, string name) {
		Name = name;
		ID = id;
		this.url = url;
	}
	
	public Skin(Dictionary<string, string> info) : this (info["url"], info["id"], info["name"]) {

	}
	
	public Skin(string str) : this (PlayerPrefsUtility.StringToDict(str)) {
		
	}
	/// <summary>
	/// The download is handled by HTTPWWW. getAtlas is called only when a non-null GameObject comes
	/// back.
	/// </summary>
	virtual public void GetAtlas(System.Action<UIAtlas> getAtlas) {
		var www = new HTTPWWW();
		Action<WWW, GameObject> callback = (_www, go) => {
			if (go != null) {
				getAtlas(go.GetComponent<UIAtlas>());
			}
		};
		www.DownloadAndCacheAndInstantiate(url, callback);
	}
	
	public override string ToString() {
		var dict = new Dictionary<string, string>();
		dict.Add("url", url);
		dict.Add("id", ID);
		dict.Add("name", Name);
		return PlayerPrefsUtility.DictToString<string, string> (dict);
	}
}
