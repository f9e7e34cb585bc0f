/*
 * Loads a user's avatar with up to two web requests and applies the result to a UITexture. The
 * icon info comes first, and its special_background flag decides the backdrop effect; the icon
 * image is requested only inside that callback. Instance methods update one avatar, while the
 * static LoadUserIcons methods fetch once and apply the same result to every AvatarTexture in an
 * array.
 */
using UnityEngine;

public class AvatarTexture : MonoBehaviour
{
	#region variable
	public bool cache = true;
	public bool needLoad = true;
	public bool useSpecialBackground = true;
	[SerializeField] private UITexture uitexture;
	[SerializeField] private AddSpecialAvatarBGEffect specialAvatar;
	#endregion

	#region private
	private static void _LoadUserIconInfo(string id, System.Action<bool> action, bool cache) {
		new HTTPWWW().Cache(cache).GetURL(WebServerEnvironment.API.UserIconInfo(id), (www) => {
			bool specialBackground = false;
			// On a request error the flag stays false and the callback still runs, so the avatar
			// is still set, just without the special background.
			if (string.IsNullOrEmpty(www.error))
			{
				JSONObject json = new JSONObject(www.text);
				specialBackground = json ["special_background"].b;
			}

			action (specialBackground);
		});
	}

	private static void _LoadUserIcon(string id, System.Action<Texture> action, bool cache) {
		new HTTPWWW().Cache(cache).GetImage(WebServerEnvironment.API.UserIcon(id), (texture) => {
			action(texture);
		});

	}
	#endregion

	#region public
	
	/// <summary>
	/// The caller already has the texture, so only the icon info is fetched before every entry is
	/// updated.
	/// </summary>
	public static void LoadUserIcons(AvatarTexture[] avatarTextures, string id, Texture texture, bool cache) {
		
		_LoadUserIconInfo(id, (specialBackground) => {
			foreach(AvatarTexture avatarTexture in avatarTextures) {
				avatarTexture.SetUserIcon(texture, specialBackground);
			}
		}, cache);
	}

	public static void LoadUserIcons(AvatarTexture[] avatarTextures, string id, bool cache) {

		_LoadUserIconInfo(id, (specialBackground) => {
			_LoadUserIcon(id, (texture) => {
				foreach(AvatarTexture avatarTexture in avatarTextures) {
					avatarTexture.SetUserIcon(texture, specialBackground);
				}
			}, cache);
		}, cache);
	}

	public void SetUserIcon(Texture avatarTexture, bool specialBackground) {

		uitexture.mainTexture = avatarTexture;
		// The effect is on only when this avatar allows it and the server flag is set. Enabling
		// the component for the first time makes Unity run its Start, which builds the material.
		specialAvatar.enabled = (useSpecialBackground) && (specialBackground);
		needLoad = false;
	}
	
	//cache 유저 정보는 나중에 업데이트
	public void LoadUserIcon(string id, Texture avatarTexture) {
		
		// needLoad is cleared when the request starts, not in its callback.
		needLoad = false;

		_LoadUserIconInfo(id, (specialBackground) => {
			SetUserIcon(avatarTexture, specialBackground);
		}, cache);
		
	}

	public void LoadUserIcon(string id) {
		
		needLoad = false;
		
		//아이콘 정보를 가져온다.
		_LoadUserIconInfo(id, (specialBackground) => {
			
			//아이콘을 받아온다.
			_LoadUserIcon(id, (texture) => {
				SetUserIcon(texture, specialBackground);
			}, cache);
		}, cache);
	}
	#endregion
}
