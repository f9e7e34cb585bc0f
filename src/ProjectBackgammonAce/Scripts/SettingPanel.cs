/*
 * Backs the settings popup, which is created from a resource prefab and shown modally. Start links
 * the music and sound-effect switches to this component's toggle handlers, prefills the email and
 * password fields from the server config, and caches the personal web page URL. The buttons then
 * call the password-registration, logout, share and copy handlers. All of these work through
 * callbacks from HTTP requests or alerts, so their effects occur later than the click itself.
 */
using UnityEngine;
using System;
using VelteVia;

/// <summary>
/// 設定パネル
/// </summary>
public class SettingPanel : MonoBehaviour
{
		#region member variables

	[SerializeField]
	private GameObject Panel;

	// 環境設定
	[SerializeField]
	private SwitchButton MusicSwitchButton;
	[SerializeField]
	private SwitchButton SESwitchButton;

	// ボタン
	[SerializeField]
	private UILabel FBLabel;
	[SerializeField]
	private UILabel TWLabel;

	[SerializeField]
	private UIInput EmailInput;
	[SerializeField]
	private UIInput PasswordInput;
	[SerializeField]
	private UIInput PasswordConfirmInput;
	[SerializeField]
	private UIInput PersonalWebUrlInput;

	/// <summary>
	/// Cached once in Start; the share, copy and submit handlers all read this value, so they
	/// depend on Start having run.
	/// </summary>
	private string PersonalWebUrl;
		
		#endregion member variables

		#region Static Methods

	public static void ShowPopup(UIAnchor anchor)
	{
		// Instantiated under the anchor before ModalPopup.Show receives it.
		GameObject obj = GameObject.Instantiate(Resources.Load("SettingPopupContents")) as GameObject;
		obj.transform.parent = anchor.gameObject.transform;

		ModalPopup.Show(anchor, obj);
	}

		#endregion Static Methods

		#region UnityDelegate

	/// <summary>
	///  Use this for initialization 
	/// </summary>
	void Start()
	{
		SESwitchButton.SetOn (GameSoundEffect.SoundOn);
		// SwitchButton delivers state changes by SendMessage using this receiver and method name,
		// so the names must match SEToggle and MusicToggle below.
		SESwitchButton.eventReceiver = gameObject;
		SESwitchButton.functionName = "SEToggle";

		MusicSwitchButton.SetOn (GameBGM.SoundOn);
		MusicSwitchButton.eventReceiver = gameObject;
		MusicSwitchButton.functionName = "MusicToggle";

		new HTTPWWW ().SimpleGetURL(WebServerEnvironment.API.Config (), (www) => {
			JSONObject json = new JSONObject(www.text);
			if(json.HasField("email")){
				EmailInput.text = json["email"].str;
			}
			// The stored password is filled in only when the config reports default_password and
			// that value is false.
			if (json.HasField ("default_password") && !json["default_password"].b) {
				PasswordInput.text = LoginInfo.Instance.password;
				PasswordConfirmInput.text = LoginInfo.Instance.password;
			}
		});

		this.PersonalWebUrl = WebServerEnvironment.Page.MyGameList();
		PersonalWebUrlInput.text = this.PersonalWebUrl;

	}

	/// <summary>
	/// 音楽オンオフ
	/// </summary>
	public void MusicToggle(bool on)
	{
		// フラグ記録
		GameBGM.SoundOn = on;
		// Both the flag and the saved preference are updated, so the choice survives a restart.
		GameBGM.SetPlayerPrefs(on);

		// 音楽オンオフ
		if(on){
			SingletonMonoBehaviour<GameBGM>.Instance.PlayCurrentMusic(true);
		}else{
			SingletonMonoBehaviour<GameBGM>.Instance.StopMusic();
		}
	}

	/// <summary>
	/// SE音オン/オフ
	/// </summary>
	public void SEToggle(bool on)
	{
		// フラグ記録
		GameSoundEffect.SoundOn = on;
		// Only the flag is changed here; unlike the music toggle, nothing plays or stops.
		GameSoundEffect.SetPlayerPrefs(on);
	}

	public void LogoutButton()
	{
		new Alert().Show("Confirm", "Are you sure you want to log out?", new string[]{"Logout", "Cancel"}, (_i)=>{
			// Index 0 is the "Logout" button of the confirmation alert; Cancel does nothing.
			if(_i == 0){
				// Logout takes two steps: the server must first report that logout is allowed, and
				// only then is the logout request made. A false result at either step shows the
				// server's reason instead.
				new HTTPWWW().SimpleGetURL(WebServerEnvironment.API.CanLogout(), (www) => {
					JSONObject json = new JSONObject(www.text);
					if(json["result"].b){
						new HTTPWWW().SimpleGetURL(WebServerEnvironment.API.Logout(), (_www) => {
							JSONObject _json = new JSONObject(_www.text);
							if(_json["result"].b){
								// Local login data and both social sessions are cleared before the
								// sign-up scene is loaded.
								LoginInfo.Instance.DeleteLoginInfo();
							
								SingletonMonoBehaviour<FacebookPlugin>.Instance.Logout();
								SingletonMonoBehaviour<TwitterPlugin>.Instance.Logout();
							
								SingletonMonoBehaviour<SceneManager>.Instance.LoadNewScene(BackgammonSceneID.SignUpSceneID(SingletonMonoBehaviour<SceneManager>.Instance));
							}else{
								new Alert().Show("Logout", _json["reason"].str, new string[]{"OK"}, (i)=>{});
							}
						});
					}else{
						new Alert().Show("Logout", json["reason"].str, new string[]{"OK"}, (i)=>{});
					}
				});
			}
		});
	}

	public void RegisterButton()
	{
		String password = PasswordInput.text;
		String pwConfirm = PasswordConfirmInput.text;
		String email = EmailInput.text;
		
		// Fields that do not match stop the method before any request is sent.
		if(password != pwConfirm){
			new Alert().Show("Password Settings", "'Confirm password' and 'Password' do not match.", new string[]{"OK"}, (i)=>{});
			return;
		}

		WWWForm form = new WWWForm();
		form.AddField("password", password);
		new HTTPWWW().PostURL(WebServerEnvironment.API.LoginConfig(email), form.data, (www) => {
			JSONObject json = new JSONObject(www.text);
			if(json["result"].b){
				// The local copy is saved only after the server reports success, so a failed
				// request leaves the stored password unchanged.
				LoginInfo.Instance.SavePassword(password);
				new Alert().Show("Password Settings", "Success", new string[]{"OK"}, (i)=>{});
			}else{
				new Alert().Show("Password Settings", json["reason"].str, new string[]{"OK"}, (i)=>{});
			}
		});
	}

	public void FBClick()
	{

	}

	public void TWClick()
	{

	}

	public void MyPageUrlSubmit()
	{
		// Restores the field to the cached URL, so edits typed into the input are discarded on
		// submit.
		PersonalWebUrlInput.text = this.PersonalWebUrl;
	}

	public void SharePersonalUrlFacebook()
	{
		GameBGM.SoundEffect().PlayOK();
		
		string message = SingletonMonoBehaviour<CurrentUser>.Instance.Name + "' BackgammonAce website: " + this.PersonalWebUrl + "\nMy record of game is here! Let's play and enjoy BackgammonAce together!";
		// The URL appears only inside the message text, while the Twitter version also passes it
		// as a separate argument and adds a hashtag.
		SingletonMonoBehaviour<FacebookPlugin>.Instance.PresentTweetView(message, string.Empty, string.Empty);
	}
	
	public void SharePersonalUrlTwitter()
	{
		GameBGM.SoundEffect().PlayOK();
		
		string message = SingletonMonoBehaviour<CurrentUser>.Instance.Name + "' BackgammonAce website: " + this.PersonalWebUrl + "\nMy record of game is here! Let's play and enjoy BackgammonAce together! #BGAce";
		SingletonMonoBehaviour<TwitterPlugin>.Instance.PresentTweetView(message, this.PersonalWebUrl, string.Empty);
	}

	
	public void SharePersonalUrlMail()
	{
		string subject = "BackgammonAce";
		string body = SingletonMonoBehaviour<CurrentUser>.Instance.Name + "' BackgammonAce website: " + this.PersonalWebUrl + "\nMy record of game is here! Let's play and enjoy BackgammonAce together!";

		// Unlike the two social shares, this plays no sound effect.
		WebServerEnvironment.Mail.SetMessage(subject, body);
	}

	public void ClickPersonalUrlCopy()
	{
		ClipBoardPlugin.Copy(this.PersonalWebUrl);
	}

		#endregion UnityDelegate
}
