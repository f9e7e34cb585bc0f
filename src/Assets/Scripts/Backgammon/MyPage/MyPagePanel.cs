/*
 * Base panel that shows or hides its GameObject and keeps isShow in step with that state.
 */
using UnityEngine;

public class MyPagePanel : MonoBehaviour {

	protected bool isShow = false;

	public virtual void ShowPanel ( bool animated = false ) {
		gameObject.SetActive ( true );
		isShow = true;
	}
	public virtual void DismissPanel ( bool animated = false ) {
		gameObject.SetActive ( false );
		isShow = false;
	}
	
}
