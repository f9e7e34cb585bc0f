/*
 * Skin with ID "-1" that picks one of the given skins at random on each GetAtlas call. The list
 * must not be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RandomSkin : Skin {
	private List<Skin> skins;
	public static string SkinName = "Random";
	
	public RandomSkin(List<Skin> skins) : base ("no_url", "-1", SkinName) {
		this.skins = skins;
	}
	
	override public void GetAtlas(System.Action<UIAtlas> getAtlas) {
		skins[UnityEngine.Random.Range(0, skins.Count)].GetAtlas(getAtlas);
	}
}
