/*
 * Drives the profile-settings popup: avatar icon, icon frame, country flag and comment. ShowPopup
 * instantiates the prefab, and ModalPopup calls ShowModalView, which starts independent web
 * requests to fill each section. Selecting an avatar or frame sends the choice at once and
 * highlights the cell without waiting for the reply. A country pick is held in iso3166 until
 * CountryOK sends it. The comment is sent by CommentOK.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelteVia;

public class MyInfoSettingPanel : MonoBehaviour {

	[SerializeField] private UILabel CountryLabel;
	[SerializeField] private UITexture CountryTexture;
	[SerializeField] private UIInput CommentInput;

	[SerializeField] private UIDraggablePanel CountryDrragablePanel;
	[SerializeField] private UIGrid CountryGrid;
	[SerializeField] private GameObject CountryCellPrefab;

	[SerializeField] private UIDraggablePanel AvatarDrragablePanel;
	[SerializeField] private UIGrid AvatarGrid;
	[SerializeField] private GameObject AvatarCellPrefab;

	[SerializeField] private GameObject IconFrameLabel;
	[SerializeField] private UIGrid IconFrameGrid;
	[SerializeField] private GameObject IconFrameCellPrefab;

	/// <summary>
	/// True while the country list is open; EditCountry uses it to toggle the list closed.
	/// </summary>
	bool ShowCountrySelect = false;

	/// <summary>
	/// Country code picked in the list but not yet sent; stays null until a country is picked.
	/// </summary>
	string iso3166;
	/// <summary>
	/// Flag info from LoadCountryInfo; EditCountry refuses to open the list until this has arrived.
	/// </summary>
	JSONObject countryJSON;
	List< AvatarCell > avatarCells = new List< AvatarCell >();
	List< AvatarCell > iconFrameCells = new List< AvatarCell >();

	void Start () {
		// Icon frames are built from the avatar cell prefab, so frame cells are AvatarCell
		// instances too.
		IconFrameCellPrefab = AvatarCellPrefab;
	}

	public void ShowModalView(string message){
		LoadFlag ();
		LoadCountryInfo ();
		LoadAvailableIconList ();
		LoadAvailableIconFrameList ();
		CommentInput.text = message;
	}

	public void LoadAvailableIconFrameList (){
		// Old cells and the old list are cleared before the request, so a second load does not
		// keep stale cells.
		NGUIUtility.DestroyAllChildren( IconFrameGrid.gameObject );
		iconFrameCells = new List< AvatarCell > ();
		new HTTPWWW().GetURL( WebServerEnvironment.API.UserAvailableIconFrameList (), delegate( WWW www ) {
			if(string.IsNullOrEmpty ( www.error )){
				JSONObject userIconFrameListJson = new JSONObject( www.text );	
				int index = 0;
				foreach(JSONObject IconFrameJson in userIconFrameListJson.list){
					GameObject IconFrameObj = NGUIUtility.GetCell( IconFrameCellPrefab, IconFrameGrid.gameObject, index);
					IconFrameObj.GetComponent<AvatarCell>().url = WebServerEnvironment.API.UserAvailableIconFrame( IconFrameJson["id"].str );
					IconFrameObj.GetComponent<AvatarCell>().SetData( IconFrameJson, SelectIconFrame );
					iconFrameCells.Add( IconFrameObj.GetComponent<AvatarCell>() );
					index++;
				}
				IconFrameGrid.Reposition();
				// The "none" label shows when no frame has enabled set, which includes an empty
				// list.
				bool empty = true;
				foreach(JSONObject IconFrameJson in userIconFrameListJson.list){
					empty = empty && !IconFrameJson["enabled"].b;
				}
				IconFrameLabel.gameObject.SetActive( empty );			
			}
		});	
	}

	void SelectIconFrame( JSONObject js, AvatarCell cell ) {
		new HTTPWWW ().SimpleGetURL (WebServerEnvironment.API.SettingIconFrame (js ["id"].str), delegate( WWW www ) {
			JSONObject setJson = new JSONObject (www.text);
			if (setJson ["result"].b) {
				new Alert ().Show ("Update", "Success", new string[] { "OK" }, null);
			}
		});
		// The highlight moves right away, whatever the server later replies.
		SetBGOnCell (cell, iconFrameCells);
	}

	public void LoadAvailableIconList(){
		NGUIUtility.DestroyAllChildren( AvatarGrid.gameObject );
		avatarCells = new List< AvatarCell > ();
		new HTTPWWW().GetURL( WebServerEnvironment.API.UserAvailableIconList (), delegate( WWW www ) {
			if(string.IsNullOrEmpty ( www.error )){
				JSONObject userIconListJson = new JSONObject( www.text );	
				// Uses the reordered list, so the facebook entry is always the last cell.
				List<JSONObject> avatarJsons = DisplayAvatarJsons( userIconListJson );
				int index = 0;
				foreach( JSONObject avatarJson in avatarJsons ){
					GameObject AvatarObj = NGUIUtility.GetCell( AvatarCellPrefab, AvatarGrid.gameObject, index);
					avatarCells.Add( AvatarObj.GetComponent<AvatarCell>() );
					AvatarObj.GetComponent<AvatarCell>().url = WebServerEnvironment.API.UserAvailableIcon( avatarJson["id"].str );
					AvatarObj.GetComponent<AvatarCell>().SetData( avatarJson, SelectAvatar );
					index++;
				}
				AvatarGrid.Reposition();
				AvatarDrragablePanel.ResetPosition();
			}
		});	
	}

	/// <summary>
	/// Moves the entry with id "facebook" to the end, or appends a placeholder with selected false
	/// if the server sent none. For example, ids [a, facebook, b] become [a, b, facebook], and [a,
	/// b] become [a, b, placeholder].
	/// </summary>
	List<JSONObject> DisplayAvatarJsons( JSONObject avatarJsons ) {
		List<JSONObject> jsons = new List< JSONObject > ();
		JSONObject facebookJson = new JSONObject ("{\"id\":\"facebook\",\"icon_id\":\"facebook\",\"selected\":false}");
		foreach(JSONObject avatarJson in avatarJsons.list) {
			string icon_id = avatarJson ["id"].str;
			if(icon_id != "facebook") {
				jsons.Add ( avatarJson );
			} else {
				facebookJson = avatarJson;
			}
		}
		jsons.Add ( facebookJson );
		return jsons;
	}

	void SelectAvatar( JSONObject js, AvatarCell avatarCell ) {
		string icon_id = js["id"].str;
		// Sends the icon choice; for facebook it runs only after the SNS data has been stored.
		Action activateIcon = delegate() {
			new HTTPWWW().SimpleGetURL( WebServerEnvironment.API.SettingIcon( icon_id ), delegate( WWW www ) {
				JSONObject settingIconJson = new JSONObject( www.text );	
				if(settingIconJson["result"].b){
					new Alert().Show( "Choose Your Avatar", "Success", new[]{"OK"}, null);
				}
			});
		};
		// For the facebook icon, the user's SNS id and icon URL are stored on the server first.
		// Then the matching cells reload their image and the icon is activated.
		if(icon_id == "facebook") {
			SNSPlugin sns = SingletonMonoBehaviour< FacebookPlugin >.Instance;
			new BackgammonToUnityURLNavigator().GetSNSUserInfo ( sns , delegate(SNSUserData userData) {
				string iconUrl = userData.GetIconURL ();
				string snsId = userData.GetID ();
				string api = WebServerEnvironment.API.SettingSnsSetting (icon_id, snsId, iconUrl);
				new HTTPWWW().SimpleJSONGetURL ( api, delegate( JSONObject json ) {
					ReloadCellIcon ( icon_id, avatarCells );
					activateIcon();
				});
			} );
		} else {
			activateIcon();
		}
		// Highlights the chosen cell at once, before any reply arrives.
		SetBGOnCell ( avatarCell, avatarCells );
	}

	/// <summary>
	/// Compares by reference, so exactly the given cell is lit if it is in the list, and none
	/// otherwise.
	/// </summary>
	void SetBGOnCell( AvatarCell cell, List< AvatarCell > cells ) {
		foreach(AvatarCell avatarCell in cells){
			avatarCell.SetBGOn( cell == avatarCell );
		}
	}
	void ReloadCellIcon( string id, List< AvatarCell > cells ) {
		foreach(AvatarCell avatarCell in cells){
			if(avatarCell.GetIconId () == id){
				avatarCell.ReloadIcon ();
			}
		}
	}

	/// <summary>
	/// With no code given, it requests Flag(null) and shows whatever image comes back; a failed
	/// request leaves the current texture.
	/// </summary>
	void LoadFlag(string iso3166 = null){
		new HTTPWWW().GetURL (WebServerEnvironment.API.Flag ( iso3166 ), delegate( WWW www ) {
			if(string.IsNullOrEmpty ( www.error )){
				CountryTexture.mainTexture = www.texture;
			}
		});	
	}

	public void EditCountryDismiss(){
		NGUIUtility.DestroyAllChildren( CountryGrid.gameObject );
		ShowCountrySelect = false;
	}

	public void LoadCountryInfo(){	
		new HTTPWWW().SimpleGetURL (WebServerEnvironment.API.FlagInfo (), delegate( WWW www ) {
			if(string.IsNullOrEmpty ( www.error )){
				countryJSON = new JSONObject( www.text );
				// A user with no stored country gets an empty label.
				if ( countryJSON.HasField( "user_country" ) ) {
					CountryLabel.text = countryJSON["user_country"]["name"].str;
				} else {
					CountryLabel.text = string.Empty;
				}
			}
		});	
	}

	public void EditCountry(){
		// A second press closes the list, and it also closes if the country data has not loaded
		// yet.
		if(ShowCountrySelect || countryJSON == null){
			GameBGM.SoundEffect().PlayCancel();
			EditCountryDismiss();
			return;
		}
		GameBGM.SoundEffect().PlayOK();
		NGUIUtility.DestroyAllChildren( CountryGrid.gameObject );
		int index = 0;
		foreach(JSONObject countryJson in countryJSON["all_countries"].list) {
			// index++ gives each cell the next position in the grid.
			GameObject CountryCellObj = NGUIUtility.GetCell( CountryCellPrefab, CountryGrid.gameObject, index++);
			CountryCellObj.GetComponent<CountryCell>().SetData( countryJson, delegate( JSONObject flag_json ) {
				// The local iso3166 shadows the field, so the field is set through this.
				string iso3166 = flag_json["alpha-3"].str;
				string name = flag_json["name"].str;
				// Label and flag update locally only; nothing is saved until CountryOK.
				CountryLabel.text = name;
				LoadFlag ( iso3166 );
                this.iso3166 = iso3166;
			});
		}
		ShowCountrySelect = true;
		CountryGrid.Reposition ();
		CountryDrragablePanel.ResetPosition ();
	}

	public void CountryOK(){
		GameBGM.SoundEffect().PlayOK();
		// Nothing is sent if no country was picked in the list.
		if ( iso3166 == null ) {
			return;
		}
		new HTTPWWW().SimpleGetURL ( WebServerEnvironment.API.SettingFlag ( iso3166 ), delegate(WWW www ) {
			// The success alert and dismissal follow any reply; the response body is not checked.
			new Alert ().Show ("Edit Flag", "Success", new string[]{"OK"}, null);
			EditCountryDismiss ();
		});	
	}

	public void CommentOK(){
		GameBGM.SoundEffect().PlayOK();
		new HTTPWWW().SimpleGetURL ( WebServerEnvironment.API.SettingComment ( CommentInput.text ), delegate(WWW www ) {
			JSONObject json = new JSONObject( www.text );
			if( json ["result"].b ){
				new Alert ().Show ("Edit Comment", "Success", new string[]{"OK"}, null);
			} else {
				// Shows only the first error message from the server.
				new Alert ().Show ("Edit Comment", json ["errors"].list[0].str, new string[]{"OK"}, null);
			}
		});	
	}

	public static void ShowPopup( UIAnchor anchor, string message, Action closeAction ) {
		// The prefab is loaded from Resources by name and parented under the anchor before the
		// modal opens.
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load("MyInfoSetting")) as GameObject;
		go.transform.parent = anchor.gameObject.transform;
		ModalPopup.Show( anchor, go, delegate() {
			// Filling the view is deferred to ModalPopup's open callback.
			go.GetComponent< MyInfoSettingPanel >().ShowModalView( message );
		}, closeAction );
	}
}
