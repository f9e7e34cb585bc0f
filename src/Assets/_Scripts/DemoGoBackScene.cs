using UnityEngine;

public class DemoGoBackScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI(){
		if (GUI.Button(new Rect(120, 40, 80, 20), "WebView")) {
			// Loads the first scene in the build settings, at build index 0.
			Application.LoadLevel(0);
		}
	}
}
