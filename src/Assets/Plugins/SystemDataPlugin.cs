/*
 * Reports the device's country and language codes. A code stored through SetCountryCode or
 * SetLanguageCode takes precedence; until one is set, each call asks the implementation chosen in
 * Awake. The iOS implementation's getters return empty, and instead it asks native code to call
 * those setters back on a named object.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using VelteVia;

public class SystemDataPlugin : SingletonMonoBehaviour<SystemDataPlugin> {

	public interface SystemDataPluginInterface {
		string  CountryCode();
		string LanguageCode();
	}

	SystemDataPluginInterface system;

	class SystemDataPluginOnDammy : SystemDataPluginInterface {
		public string CountryCode() {
			return string.Empty;
		}
		public string LanguageCode() {
			return string.Empty;
		}
	}

	class SystemDataPluginOnIOS : SystemDataPluginInterface {
		
		string gameObjectName;

		[DllImport ("__Internal")]
		private static extern void _get_country_code (string go, string method);
		[DllImport ("__Internal")]
		private static extern void _get_language_code (string go, string method);

		public SystemDataPluginOnIOS(string go) {
			gameObjectName = go;
		}
		/// <summary>
		/// Native code is given the object name and the method names to reply to, so results arrive
		/// later through SetCountryCode and SetLanguageCode rather than as return values.
		/// </summary>
		public void SetData () {
			_get_country_code(gameObjectName, "SetCountryCode");
			_get_language_code(gameObjectName, "SetLanguageCode");
		}

		public string CountryCode() {
			return string.Empty;
		}
		public string LanguageCode() {
			return string.Empty;
		}
	}

	class SystemDataPluginOnAndroid : SystemDataPluginInterface {

		/// <summary>
		/// Calls java.util.Locale.getDefault() and then the named method through JNI. With a ja_JP
		/// default locale, getISO3Country gives "JPN" and getISO3Language gives "jpn".
		/// </summary>
		string GetLocaleValue(string method) {
			var localeJv = new AndroidJavaClass("java.util.Locale");
			var localeJo = localeJv.CallStatic<AndroidJavaObject>("getDefault");
			return localeJo.Call<string>(method);
		}

		public string CountryCode() {
			return GetLocaleValue("getISO3Country");
		}

		public string LanguageCode() {
			return GetLocaleValue("getISO3Language");
		}
	}

	void Awake() {
		system = new SystemDataPluginOnAndroid();
	}
	
	private string country_code = string.Empty;
	public string CountryCode() {
		// The Android path never fills country_code, so each call goes back to Java.
		return !string.IsNullOrEmpty(country_code) ? country_code : system.CountryCode();
	}

	private string language_code = string.Empty;
	public string LanguageCode() {
		return !string.IsNullOrEmpty(language_code) ? language_code : system.LanguageCode();
	}

	public void SetCountryCode(string code) {
		country_code = code;
	}

	public void SetLanguageCode(string code) {
		language_code = code;
	}
}
