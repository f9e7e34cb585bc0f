/*
 * Swaps the board's UI atlas by pointing the reference atlas's replacement at the new atlas, then
 * fits the four delta sprites to pixel size again. Each swap destroys the game object of the atlas
 * shown before it, and unused assets are unloaded when this switcher is destroyed.
 */
using UnityEngine;

public class BoardAtlasSwitcher : MonoBehaviour
{
	UIAtlas CurrentAtlas;

	public UIAtlas RefAtlas;

	public UISprite Board;

	public UISprite UpperBlackDelta;
	public UISprite UpperWhiteDelta;
	public UISprite LowerBlackDelta;
	public UISprite LowerWhiteDelta;

	public UISprite AceButton;
	public UISprite ResignButton;

	/// <summary>
	/// Builds a new array on each access; it holds only the four delta sprites, so Board and the
	/// buttons are not refitted.
	/// </summary>
	public UISprite[] Sprites
	{
		get { return new UISprite[]{UpperBlackDelta,UpperWhiteDelta, LowerBlackDelta, LowerWhiteDelta}; }
	}

	UIAtlas currentDisplayAtlas;

	public UIPopupList SkinsPopupList;

	SkinManager skinManager{
		get{ return CurrentUser.Instance.skinManager; }
	}

	void Start()
	{
		MakePixelPerfect ();
	}

	void OnBoardSkinSelectionChange(string val)
	{
	}

	public void SetAtlas( UIAtlas atlas )
	{
		if( currentDisplayAtlas != null ) Object.DestroyObject(currentDisplayAtlas.gameObject);
		RefAtlas.replacement = atlas;
		MakePixelPerfect();

		currentDisplayAtlas = atlas;
	}

	void MakePixelPerfect()
	{
		for(int i = 0; i < Sprites.Length; i++)
		{
			Sprites[ i ].MakePixelPerfect();
		}
	}

	void Update()
	{
	}

	void OnDestroy()
	{
		Resources.UnloadUnusedAssets();	
	}
}
