/*
 * Builds a material for this object that layers an effect texture and a background texture with
 * the UITexture's icon, then gives that material to the UITexture. Start picks the shader from
 * blendType and fills its properties from the public fields. OnDestroy destroys the material that
 * Start made.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddSpecialAvatarBGEffect : MonoBehaviour {
	private const string bgColorPName = "_BGColor";
	private const string mainTexPName = "_MainTex";
	private const string effectTexPName = "_EffectTex";
	private const string backTexPName = "_BackTex";
	private const string scrollXPName = "_Scroll2X";
	private const string scrollYPName = "_Scroll2Y";

	public string effectTexPath = "Textures/icon_yellow_line";
	public string backTexPath = "Textures/icon_diamond3";
	public BlendType blendType = BlendType.Mul;
	public Color bgColor = new Color32(49, 49, 49, 255);
	public float scrollX = -8f;
	public float scrollY;
	public Vector2 tiling = new Vector2(0.1f, 0.1f);
	public Vector2 offset = new Vector2(0.45f, 0.45f);
	public Texture effectTexture;
	public Texture backTexture;

	/// <summary>
	/// Maps each BlendType to the shader name passed to Shader.Find in Start; both enum values have
	/// an entry.
	/// </summary>
	private Dictionary<BlendType, string> shaderNames = new Dictionary<BlendType, string>() {
		{ BlendType.Add, "Custom/Avatar(add)" },
		{ BlendType.Mul, "Custom/Avatar(mul)" }
	};
	private Material material;

	#region monobehaviour

	// Use this for initialization 
	void Start() {
		UITexture iconTexture = gameObject.GetComponent<UITexture>();
		// This component creates the material, which is why OnDestroy is the one that destroys it.
		material = new Material(Shader.Find(shaderNames[blendType]));
		
		// A texture assigned in the inspector is kept; the Resources path is loaded only when the
		// field is empty.
		if(!effectTexture) {
			effectTexture = Resources.Load(effectTexPath) as Texture2D;
		}

		if(!backTexture) {
			backTexture = Resources.Load(backTexPath) as Texture2D;
		}
		
		material.SetColor(bgColorPName, bgColor);
		// The icon's mainTexture is read once here, so the shader gets whatever texture the
		// UITexture holds when Start runs.
		material.SetTexture(mainTexPName, iconTexture.mainTexture);
		material.SetTexture(effectTexPName, effectTexture);
		material.SetTexture(backTexPName, backTexture);
		material.SetTextureScale(effectTexPName, tiling);
		material.SetTextureOffset(effectTexPName, offset);
		material.SetFloat(scrollXPName, scrollX);
		material.SetFloat(scrollYPName, scrollY);
		
		iconTexture.material = material;
	}

	void OnDestroy() {
		if(material) {
			Destroy(material);
		}
	}
	#endregion

	#region enum
	public enum BlendType {
		Add,
		Mul
	}
	#endregion
}
