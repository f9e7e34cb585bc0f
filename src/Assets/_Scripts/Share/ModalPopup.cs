// A modal frame over the scene: a dimming background that takes every tap below it, the contents (a scene object is shown
// in place and handed back on close; a prefab is instantiated), a close button, and the loading objects HTTPWWW.SetIndicator
// toggles. Popups stack; Current() is the top one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModalPopup : MonoBehaviour {
	static readonly List<ModalPopup> stack = new List<ModalPopup>();
	public GameObject contents;
	public GameObject LoadingObjects;
	GameObject background;
	Transform home;
	Action onClosed;

	public static ModalPopup Current() {
		return stack.Count > 0 ? stack[stack.Count - 1] : null;
	}

	public static ModalPopup Show(UIAnchor anchor, GameObject contents, Action onShown = null, Action onClosed = null) {
		var go = NGUITools.AddChild(anchor.gameObject);
		go.name = "ModalPopup";
		go.AddComponent<UIPanel>().depth = 100 + stack.Count;
		var popup = go.AddComponent<ModalPopup>();
		popup.onClosed = onClosed;
		popup.background = NGUITools.AddChild(go);
		popup.background.name = "Background";
		popup.background.AddComponent<UISprite>().color = new Color(0, 0, 0, 0.5f);
		popup.background.AddComponent<BoxCollider>().size = new Vector3(4000, 4000, 1);
		if (contents.scene.IsValid()) {
			popup.home = contents.transform.parent;
			NGUIUtility.SetParentRemainLocalScaleAndPosition(contents, go);
			contents.SetActive(true);
			popup.contents = contents;
		} else {
			popup.contents = NGUITools.AddChild(go, contents);
		}
		var close = NGUITools.AddChild(go);
		close.name = "CloseButton";
		close.AddComponent<BoxCollider>().size = new Vector3(80, 80, 1);
		close.transform.localPosition = new Vector3(500, 300, 0);
		var message = close.AddComponent<UIButtonMessage>();
		message.target = go;
		message.functionName = "Close";
		popup.LoadingObjects = NGUITools.AddChild(go);
		popup.LoadingObjects.name = "Loading";
		popup.LoadingObjects.SetActive(false);
		stack.Add(popup);
		if (onShown != null) { onShown(); }
		return popup;
	}

	public void HideBackground() {
		background.SetActive(false);
	}

	public void Close() {
		if (!stack.Remove(this)) { return; }
		if (home) {
			NGUIUtility.SetParentRemainLocalScaleAndPosition(contents, home.gameObject);
			contents.SetActive(false);
		}
		Destroy(gameObject);
		if (onClosed != null) { onClosed(); }
	}

	void OnDestroy() {
		stack.Remove(this);
	}
}
