/// <summary>
/// Singleton component that attaches a WebViewObject to its own GameObject during Awake.
/// </summary>
public class SingleWebViewObject : VelteVia.SingletonMonoBehaviour<SingleWebViewObject>
{
	public WebViewObject webViewObject;

	protected override void AfterAwake() {
		webViewObject = gameObject.AddComponent<WebViewObject>();
	}
}
