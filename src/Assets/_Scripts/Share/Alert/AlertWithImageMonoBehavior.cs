// The "AlertWithImage" prefab's alert: an Alert with a picture (a player's avatar).
using UnityEngine;

public class AlertWithImageMonoBehavior : AlertMonoBehavior {
	public UITexture texture;

	public void SetTexture(Texture texture) {
		this.texture.mainTexture = texture;
	}
}
