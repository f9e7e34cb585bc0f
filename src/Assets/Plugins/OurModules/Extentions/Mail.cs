/*
 * Opens the mail composer through a mailto link, with no recipient.
 */
using UnityEngine;

namespace WebServerEnvironment {
	public static class Mail {
	
		
		public static void SetMessage(string subject, string body) {
			// "+" is replaced with %20 so that spaces are not shown as plus signs.
			UnityEngine.Application.OpenURL("mailto:?subject=" + WWW.EscapeURL(subject).Replace("+","%20") + "&body=" + WWW.EscapeURL(body).Replace("+","%20"));
		}

		public static void SetMessage(string subject, string body, string url) {
			SetMessage(subject, body + "\n\n" + url);
		}

	}
}
