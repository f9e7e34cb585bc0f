/*
 * Gathers app-wide environment settings and builds the web page URLs the app opens. App reads the
 * "current_environment" text resource once, flattens and parses it as JSON, and caches it in a
 * static field. Later lookups read from that cache: the hash tag, analytics profile, app name and
 * RSA public key. App also keeps a per-device identifier in PlayerPrefs and warms an HTTP cache
 * from a list of preload URLs. Page joins these values with the session and user id from LoginInfo
 * into paths through Host.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Collections.Generic;

namespace WebServerEnvironment {
    class App {
        /// <summary>
        /// Null until EnvironmentJSONObject first runs, then reused for the rest of the process;
        /// nothing here clears it, so resource edits need a restart.
        /// </summary>
        private static JSONObject jsonObject;

        /// <summary>
        /// Fetches the preload list and asks HTTPWWW to cache each non-null entry as a relative
        /// URL. A body that parses to JSON null is ignored, and a request with an error does
        /// nothing.
        /// </summary>
        public static void LoadSource() {
            new HTTPWWW().GetURL (API.PreloadURLs(), delegate(WWW www) {
                if (string.IsNullOrEmpty(www.error)) {
                    JSONObject json = new JSONObject(www.text);
                    if (json.type == JSONObject.Type.NULL) {
                        return;
                    }
                    foreach (JSONObject image in json.list) {
                        if (image.type != JSONObject.Type.NULL) {
                            new HTTPWWW().Relative(true).GetURLOnlyCache (image.str);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Empty means not yet resolved; uuid() fills it on its first call.
        /// </summary>
        private static string _uuid = String.Empty;
        public static string Encrypt(string str) { return Encrypt(str, EnvironmentJSONObject()["public_key"].str); }
        /// <summary>
        /// Parses publicKey as an RSA key in XML form and encrypts the UTF-8 bytes with PKCS#1 v1.5
        /// padding, since fOAEP is false. It returns Base64 text. The input must fit the key size
        /// minus 11 bytes, for example 245 bytes with a 2048-bit key; longer input makes Encrypt
        /// throw.
        /// </summary>
        public static string Encrypt(string str, string publicKey) {
            RSACryptoServiceProvider CSP = new RSACryptoServiceProvider();
            CSP.FromXmlString(publicKey);

            byte[] dataToEncrypt = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] enc = CSP.Encrypt(dataToEncrypt, false);
            return Convert.ToBase64String(enc);
        }
        /// <summary>
        /// Returns false when the environment has no "debug" field, otherwise that field's boolean.
        /// </summary>
        public static bool IsDebugEnvironment() {
            JSONObject json = EnvironmentJSONObject (); return json.HasField("debug") ? json["debug"].b : false;
        }
        /// <summary>
        /// The TextAsset is cloned with Instantiate before its text is read. Every space, \n and \r
        /// is stripped before "&amp;nbsp;" becomes a space, so a value that needs a space must
        /// write it as &amp;nbsp;. For example, "app name" turns into "appname", while
        /// "app&amp;nbsp;name" turns into "app name". Swapping the order would strip those spaces
        /// again.
        /// </summary>
        public static JSONObject EnvironmentJSONObject() {
            if (jsonObject != null) return jsonObject;
            UnityEngine.Object resource = Resources.Load ("current_environment");
            string str = ((TextAsset)(UnityEngine.Object.Instantiate(resource))).text;
            str = str.Replace (" ", string.Empty).Replace ("\n", string.Empty).Replace ("\r", string.Empty).Replace ("&nbsp;", " ");
            return jsonObject = new JSONObject (str);
        }
        public static string BundleVersion() {
            return CurrentBundleVersion.version;
        }
        /// <summary>
        /// Returns an empty string when the key is absent. Callers that append it after a newline
        /// then add only that newline.
        /// </summary>
        public static string TwitterHashTag() {
            string key = "twitter_hash_tag";
            return EnvironmentJSONObject().HasField(key) ? EnvironmentJSONObject()[key].str : string.Empty;
        }
        public static string GAProfileID() {
            return EnvironmentJSONObject () ["ga_profile_id"].str;
        }
        public static string Name() {
            return EnvironmentJSONObject () ["app_name"].str;
        }
        public static string Platform() {
            return "android";
        }

        private static string UniqueDeviceIdentifierKey = "ASDFQEREWUIOdsjhlafzkacnuuid";
        /// <summary>
        /// The first call takes the stored id from PlayerPrefs. If there is none, it builds
        /// deviceUniqueIdentifier + "_" + deviceModel and stores it. Later calls, and later runs
        /// that keep PlayerPrefs, return that first value even if the system values change.
        /// </summary>
        public static string uuid() {
            if (_uuid.Length == 0) {
                if (PlayerPrefs.HasKey(UniqueDeviceIdentifierKey)) {
                    _uuid = PlayerPrefs.GetString(UniqueDeviceIdentifierKey);
                } else {
                    _uuid = SystemInfo.deviceUniqueIdentifier + "_" + SystemInfo.deviceModel;
                    PlayerPrefs.SetString(UniqueDeviceIdentifierKey, _uuid);
                }
            }
            return _uuid;
        }
    }
    /// <summary>
    /// Each method formats its query values at call time, so the URL carries whatever session and
    /// id LoginInfo holds at that moment.
    /// </summary>
    public class Page {
        public static string Partner() {
            return Host.MakePath ("misc/partner?app_name={0}&session_id={1}", App.Name(), LoginInfo.Instance.session);
        }
        public static string PrivacyPolicy() {
            return Host.MakePath ("misc/privacy_policy?app_name={0}&session_id={1}", App.Name(), LoginInfo.Instance.session);
        }
        public static string Credit() {
            return Host.MakePath ("misc/credit?app_name={0}&session_id={1}", App.Name(), LoginInfo.Instance.session);
        }
        public static string Service() {
            return Host.MakePath ("misc/service?app_name={0}&session_id={1}", App.Name(), LoginInfo.Instance.session);
        }
        public static string ResetPassword() {
            return Host.MakePath ("misc/reset_password?app_name={0}&session_id={1}&uuid={2}", App.Name(), LoginInfo.Instance.session, App.uuid());
        }
        public static string ContactUs() {
            return Host.MakePath ("misc/contact_us?app_name={0}&session_id={1}", App.Name(), LoginInfo.Instance.session);
        }
        public static string FAQ() {
            return Host.MakePath ("misc/faq?app_name={0}&session_id={1}", App.Name(), LoginInfo.Instance.session);
        }
        public static string Help() {
            return Host.MakePath ("misc/help?app_name={0}&session_id={1}", App.Name(), LoginInfo.Instance.session);
        }
        public static string Commercial() {
            return Host.MakePath ("misc/commercial?app_name={0}&session_id={1}", App.Name(), LoginInfo.Instance.session);
        }
        public static string Signup() {
            return Host.MakeSecurePath ("signup?uuid={0}&platform={1}&app_name={2}&unity=true&close_button_hidden=true&bundle_version={3}", App.uuid(), App.Platform(), App.Name(), App.BundleVersion());
        }
        public static string MyPage() {
            return Host.MakeSecurePath ("mypage?session_id={0}&user_id={1}", LoginInfo.Instance.session, LoginInfo.Instance.id);
        }
        public static string WatchPage() {
            return Host.MakeSecurePath ("games/running_games?session_id={0}&user_id={1}", LoginInfo.Instance.session, LoginInfo.Instance.id);
        }
        /// <summary>
        /// A null dictionary gives the bare "m" path; otherwise the dictionary entries are handed
        /// to Host.MakePath.
        /// </summary>
        public static string SharedLink(Dictionary<string, string> info) {
            if (info != null) return Host.MakePath ("m", info);
            return Host.MakePath("m");
        }
        public static string NewsPage() {
            return Host.MakeSecurePath ("news/index?session_id={0}", LoginInfo.Instance.session);
        }
        /// <summary>
        /// With no event_id this asks for the most recent ranking (recent=true); with an id it asks
        /// for that event's ranking. The user_id overloads below follow the same pattern, adding
        /// user_id only when it is given.
        /// </summary>
        public static string Event(string event_id = null) {
            if (event_id != null) return Host.MakeSecurePath ("event/users/ranking.html?session_id={0}&event_id={1}", LoginInfo.Instance.session, event_id);
            return Host.MakeSecurePath ("event/users/ranking.html?session_id={0}&recent=true", LoginInfo.Instance.session);
        }
        public static string EventList(string user_id = null) {
            if (user_id != null) return Host.MakeSecurePath ("event/users/list.json?session_id={0}&user_id={1}", LoginInfo.Instance.session, user_id);
            return Host.MakeSecurePath ("event/users/list.json?session_id={0}", LoginInfo.Instance.session);
        }
        public static string BacHistory(string user_id = null) {
            if (user_id != null) return Host.MakeSecurePath ("event/tours/history?session_id={0}&user_id={1}", LoginInfo.Instance.session, user_id);
            return Host.MakeSecurePath ("event/tours/history?session_id={0}", LoginInfo.Instance.session);
        }
        public static string BacRanking(string user_id = null) {
            if (user_id != null) return Host.MakeSecurePath ("event/tours/ranking?session_id={0}&user_id={1}&around=1", LoginInfo.Instance.session, user_id);
            return Host.MakeSecurePath ("event/tours/ranking?session_id={0}&around=1", LoginInfo.Instance.session);
        }
        public static string BacSchedule() {
            return Host.MakeSecurePath ("event/tours/schedule?session_id={0}", LoginInfo.Instance.session);
        }
        public static string Index() {
            return Host.MakePath ("index.html");
        }
        public static string Config() {
            return Host.MakeSecurePath ("config?session_id={0}", LoginInfo.Instance.session);
        }
        public static string DebugPage() {
            return Host.MakeSecurePath ("debug/index?uuid={0}&id={1}&password={2}&session_id={3}&platform={4}&app_name={5}&unity=true", App.uuid(), LoginInfo.Instance.id, LoginInfo.Instance.password, LoginInfo.Instance.session, App.Platform(), App.Name());
        }
        public static string MyGameList() {
            return Host.MakePath ("games/users_game?name={0}", CurrentUser.Instance.UniqueName);
        }
    }
}
