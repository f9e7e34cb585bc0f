/*
 * Built-in skin with ID "0". GetAtlas instantiates the "game_arabian" prefab on each call and
 * hands its UIAtlas to the callback right away, with no download.
 */
using System;
using UnityEngine;

public class DefaultSkin : Skin {
	public static string SkinName = "Default";

	public DefaultSkin() : base ("no_url", "0", SkinName) {}
	
	override public void GetAtlas(System.Action<UIAtlas> getAtlas) {
		var loadedGo = Resources.Load("game_arabian") as GameObject;
		var go = UnityEngine.Object.Instantiate(loadedGo) as GameObject;
		var atlas = go.GetComponent<UIAtlas>();
		getAtlas(atlas);
	}
}
