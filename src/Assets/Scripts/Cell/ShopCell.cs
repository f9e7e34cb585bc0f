/*
 * Shows one shop product row. SetData stores the product JSON, a second JSON that supplies the
 * formatted price, and a purchase callback, then fills the labels and loads up to three images.
 * Purchase plays the OK sound and passes the stored product_id to that callback, so it relies on
 * SetData having run first.
 */
using VelteVia;
using System;
using System.Text;
using UnityEngine;

public class ShopCell : MonoBehaviour
{
	[SerializeField] UITexture IconTexture;
	[SerializeField] UITexture CurtainTexture;
	[SerializeField] UITexture BonusTexture;
	[SerializeField] UILabel ValueLabel;
	[SerializeField] UILabel ValueLabel0;
	[SerializeField] UILabel PriceLabel;
	Action<string> purchaseAction;
	JSONObject json;
	JSONObject iosjson;
	
	public void Purchase()
	{
		GameBGM.SoundEffect().PlayOK();
		if (purchaseAction != null) {
			purchaseAction(json["product_id"].str);
		}
	}
	
	/// <summary>
	/// An empty or missing URL hides the texture's object. Otherwise the path is resolved against
	/// the host and loaded with caching on, and the texture is applied and resized to its pixel
	/// size only when the request reports no error.
	/// </summary>
	private void SetTexture(string url, UITexture texture) {
		if (string.IsNullOrEmpty (url)) {
			texture.gameObject.SetActive (false);
		} else {
			texture.gameObject.SetActive (true);
			url = WebServerEnvironment.Host.MakePath (url);
			new HTTPWWW().Cache(true).GetURL(url, delegate(WWW www) {
				if(string.IsNullOrEmpty(www.error)) {
					texture.mainTexture = www.texture;
					texture.MakePixelPerfect ();
				}
			});
		}
	}
	
	public void SetData (JSONObject json, JSONObject iosjson, Action<string> action)
	{
		this.json = json;
		this.iosjson = iosjson;
		string price = iosjson["formatPrice"].str;
		string curtain = json.GetString ("curtain_img_url");
		string icon = json.GetString("icon_img_url");
		string bonus = json.GetString ("bonus_img_url");
		string name = json["title"].str;
		
		PriceLabel.text = price;
		ValueLabel.text = name;
		ValueLabel0.text = name;
		
		// Both labels get the title, but only ValueLabel0 stays visible.
		ValueLabel.gameObject.SetActive (false);
		
		SetTexture (curtain, CurtainTexture);
		SetTexture (icon, IconTexture);
		SetTexture (bonus, BonusTexture);
		purchaseAction = action;
	}
	
	
}
