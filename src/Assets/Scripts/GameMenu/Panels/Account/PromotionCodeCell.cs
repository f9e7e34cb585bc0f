/*
 * Shows one promotion-code entry with an input for the code, or an entered state once it has been
 * used. SetData fills it from JSON, and OnInputSubmit sends the typed code under the entry's sid.
 */
using UnityEngine;

public class PromotionCodeCell : MonoBehaviour {

	[SerializeField] UILabel TitleLabel;
	[SerializeField] UILabel DescriptionLabel;
	[SerializeField] GameObject InputObjects;
	[SerializeField] GameObject EnteredObjects;
	[SerializeField] UIInput Input;

	string id;

	/// <summary>
	/// The input and entered views are mutually exclusive.
	/// </summary>
	void SetCanEnter( bool enter ) {
		InputObjects.SetActive( enter );
		EnteredObjects.SetActive( !enter );
	}

	public void SetData( JSONObject json ) {
		TitleLabel.text = json [ "title" ].str;
		id = json [ "sid" ].str;
		DescriptionLabel.text = json [ "description" ].str;
		// Codes already marked entered open in the entered view.
		SetCanEnter( ! json [ "entered" ].b );
	}

	public void OnInputSubmit() {
		string text = Input.text;
		new HTTPWWW().SimpleGetURL ( WebServerEnvironment.API.UseBonusCode( id, text ), delegate(WWW www ) {
			JSONObject json = new JSONObject( www.text );
			if ( json [ "result" ].b ) {
				new Alert().Show( "Success", json [ "info" ][ "message" ].str, new[]{"OK"}, null);
				// Only a successful reply locks the cell; on an error the input stays open for
				// another try.
				SetCanEnter( false );
			} else {
				new Alert().Show ( "Error", json [ "errors" ].list[0].str, new[]{"OK"}, null);
			}
		});
	}
}
