/*
 * Highlights one tab out of a set by rewriting each sprite name, swapping the on and off name
 * fragments. Start applies activeTab if it is set, and SwitchTabs can later select a tab by sprite
 * or by index.
 */
using UnityEngine;

/// <summary>
/// タブ切り替え用のスクリプト
/// 元からNGUIが持っているUIToggledObjectsと言ったほうがわかりやすい
/// </summary>
public class TabSprites : MonoBehaviour
{
		#region member variables

	[SerializeField]
	private UISprite[] tabs;
	[SerializeField]
	private UISprite activeTab;
		
		#endregion member variables

		#region properties

	public string onName = "on";
	public string offName = "off";

		#endregion properties

		#region UnityDelegate

	/// <summary>
	/// Use this for initialization.
	/// </summary>
	void Start()
	{
		if (this.activeTab != null)
		{
			SwitchTabs(this.activeTab);
		}
	}
		#endregion UnityDelegate

		#region Public Methods

	public int CountTab()
	{
		return this.tabs.Length;
	}

	public UISprite GetTab(int index)
	{
		return this.tabs [index];
	}

	/// <summary>
	/// Switches the tabs.
	/// </summary>
	/// <param name='sprite'>
	/// Sprite.
	/// </param>
	public void SwitchTabs(UISprite sprite)
	{
		foreach (UISprite t in tabs)
		{
			if (sprite == t)
			{
				// Substring replacement on the name: with the defaults, "tab_off" becomes "tab_on"
				// for the chosen tab, and every other tab is changed the opposite way. A sprite
				// that is not in tabs turns all tabs off.
				t.spriteName = t.spriteName.Replace(this.offName, this.onName);
			}
			else
			{
				t.spriteName = t.spriteName.Replace(this.onName, this.offName);
			}
		}
	}

	/// <summary>
	/// index指定でスイッチ
	/// </summary>
	public void SwitchTabs (int index)
	{
		// An index outside 0..CountTab()-1 throws an IndexOutOfRangeException, as GetTab does.
		this.SwitchTabs (tabs [index]);
	}	
		#endregion Public Methods
}
