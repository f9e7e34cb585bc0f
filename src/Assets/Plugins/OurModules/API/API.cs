/*
 * Builds the URLs and requests the app sends to its game server. Most methods fill a format string
 * with the current session and user id from LoginInfo.Instance, plus their own arguments, and hand
 * it to Host, which escapes each value and puts it on the HTTPS host. UserIconInfo and the sized
 * UserIcon use the plain HTTP host and send no session. The signup and SNS methods instead
 * serialize a JSON body, using SNSUnit for each linked account, and return a WWW that posts it.
 * LoginInfo is read at call time, so a URL built before login carries whatever session was set
 * then.
 */
using UnityEngine;
using System.Collections.Generic;
using WebServerEnvironment;
using VelteVia;
using SpicyPixel.Threading;
namespace WebServerEnvironment{
	public class API {


		/// <summary>
		/// One linked SNS account as sent to the server. It is built either from a live plugin,
		/// which may supply an access token, or from plain values, which never carry a token.
		/// </summary>
		public struct SNSUnit {
			string sns_name;
			string icon_url;
			string sns_id;
			string access_token;


			public SNSUnit(SNSPlugin sns, SNSUserData userData){
				this.sns_name = userData.GetSNSName();
				this.sns_id = userData.GetID();
				this.icon_url = userData.GetIconURL();
				// When the plugin cannot supply a token, access_token is left empty so that ToJson
				// leaves the key out.
				if(sns.CanGetAccessToken())
					this.access_token = sns.GetAccessToken();
				else
					this.access_token = string.Empty;
			}

			public SNSUnit(string sns_id, string sns_name, string icon_url){
				this.sns_name = sns_name;
				this.sns_id = sns_id;
				this.icon_url = icon_url;
				this.access_token = string.Empty;
			}

			/// <summary>
			/// The sns_id field is written under the key "id", not "sns_id". access_token is added
			/// only when it is non-empty, so units from the three-string constructor never send it.
			/// </summary>
			public JSONObject ToJson(){
				JSONObject j = JSONObject.obj;
				j.AddField("sns_name", this.sns_name);
				j.AddField("id", this.sns_id);
				j.AddField("icon_url", icon_url);
				if(!string.IsNullOrEmpty(access_token))
					j.AddField("access_token", access_token);
				return j;

			}
		}
		/// <summary>
		/// Any platform other than Android, including the editor, gets the iOS product list.
		/// </summary>
		public static string ProductInfos(string type)
		{
			string path = string.Empty;
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				path = "api/available_ios_product_infos";
			} else if (Application.platform == RuntimePlatform.Android) {
				path = "api/available_android_product_infos";
			} else {
				path = "api/available_ios_product_infos";
			}

			// path fills index {0}, which the format string never uses, so the session lands at
			// {1} and type at {2}. path is also the unformatted prefix, so it is not written into
			// the URL twice.
			return
				Host.MakeSecurePath(path+"?session_id={1}&type={2}", new string[]{path, LoginInfo.Instance.session, type});
		}
		public static string News() {
			return Host.MakeSecurePath("news/index.json?session_id={0}", new string[] {LoginInfo.Instance.session});
		}
		public static string SettingComment(string comment){
			return Host.MakeSecurePath("users_app_modes/setting.json?session_id={0}&greeting_message={1}", new string[]{LoginInfo.Instance.session, comment});
		}
		public static string GooglePlayGames() {
			return Host.MakeSecurePath("users/google_play_games?session_id={0}", new string[] {LoginInfo.Instance.session});
		}
		public static string GameCenter() {
			return Host.MakeSecurePath("users/game_center?session_id={0}", new string[] {LoginInfo.Instance.session});
		}

		/// <summary>
		/// A null code leaves the iso3166 parameter out entirely rather than sending it empty.
		/// </summary>
		public static string Flag(string iso3166 = null) {
			if (iso3166 == null) {
				return Host.MakeSecurePath("flag?session_id={0}", new string[] {LoginInfo.Instance.session});
			} else {
				return Host.MakeSecurePath("flag?session_id={0}&iso3166={1}", new string[] {LoginInfo.Instance.session, iso3166});
			}
		}
		public static string FlagInfo() {
			return Host.MakeSecurePath("flag_info?session_id={0}", new string[] {LoginInfo.Instance.session});
		}
		public static string SettingFlag(string iso3166) {
			return Host.MakeSecurePath("setting_flag?session_id={0}&iso3166={1}", new string[] {LoginInfo.Instance.session, iso3166});
		}

		/// <summary>
		/// The only difference from NameSearchFromFriend is the fixed friend=1 flag that the other
		/// adds.
		/// </summary>
		public static string NameSearch(string name) {
			return Host.MakeSecurePath("name_search?session_id={0}&name={1}", new string[] {LoginInfo.Instance.session, name});
		}
		public static string NameSearchFromFriend(string name) {
			return Host.MakeSecurePath("name_search?session_id={0}&name={1}&friend=1", new string[] {LoginInfo.Instance.session, name});
		}
		public static string Live() {
			return Host.MakeSecurePath("games/live_game?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		/// <summary>
		/// The overload with a page adds verbose=true, which the overload without a page does not
		/// send.
		/// </summary>
		public static string Live(int page) {
			return Host.MakeSecurePath("games/live_game?session_id={0}&verbose=true&page={1}", new string[]{LoginInfo.Instance.session, "" + page});
		}
		public static string AvatarList() {
			return Host.MakeSecurePath("avatar_list?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		/// <summary>
		/// LoginInfo.Instance.id is a string, so this call resolves to the target_id overload and
		/// not the page overload. The current user is sent as target_id.
		/// </summary>
		public static string Ranking(string category, string timeMode)
		{
			return Ranking(category, timeMode, LoginInfo.Instance.id);
		}

		/// <summary>
		/// The int page is turned into text with "" + page, so page 3 is sent as "3".
		/// </summary>
		public static string Ranking(string category, string timeMode, int page) {
			return Host.MakeSecurePath("ranking/ranking?session_id={0}&category={1}&page={2}&time_mode={3}", new string[]{LoginInfo.Instance.session, category, "" + page, timeMode});
		}

		public static string Ranking(string category, string timeMode, string target_id) {
			return Host.MakeSecurePath("ranking/ranking?session_id={0}&category={1}&target_id={2}&time_mode={3}", new string[]{LoginInfo.Instance.session, category, target_id, timeMode});
		}
		public static string Achievement() {
			return Host.MakeSecurePath("achievement_list?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		public static string AchievementRead()
		{
			return Host.MakeSecurePath("achievement_read?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		/// <summary>
		/// Passes null for time_mode, so the three-argument overload fills in its default.
		/// </summary>
		public static string UserGameList(int page)
		{
			return UserGameList(page, LoginInfo.Instance.id, null);
		}
		/// <summary>
		/// A null user_id means the logged-in user. A null time_mode becomes "t600:0". A call with
		/// page 2 and both null therefore asks for page 2 of the current user's games under that
		/// default.
		/// </summary>
		public static string UserGameList(int page, string user_id, string time_mode) {
			if(user_id == null)
				user_id = LoginInfo.Instance.id;
			if(time_mode == null)
				time_mode = "t600:0";
			return Host.MakeSecurePath("games/users_game.json?session_id={0}&page={1}&user_id={2}&time_mode={3}", new string[]{LoginInfo.Instance.session, "" + page, user_id, time_mode});
		}
		public static string InvitationCode()
		{
			return Host.MakeSecurePath("invitation_code_info?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		public static string UseInvitationCode(string code)
		{
			return Host.MakeSecurePath("use_invitation_code?session_id={0}&code={1}", new string[]{LoginInfo.Instance.session, code});
		}
		public static string UseInvitationOrPromotionCode(string code) {
			return Host.MakeSecurePath("use_invitation_or_promotion_code?session_id={0}&code={1}", new string[]{LoginInfo.Instance.session, code});
		}
		public static string BonusCodes() {
			return Host.MakeSecurePath("bonus_code_list?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		public static string UseBonusCode(string id, string code) {
			return Host.MakeSecurePath("use_bonus_code?session_id={0}&code={1}&id={2}", new string[]{LoginInfo.Instance.session, code, id});
		}
		/// <summary>
		/// A null user_id falls back to the logged-in user. The same rule holds in UserEffectList.
		/// </summary>
		public static string UserAppSummary(string user_id = null)
		{
			if(user_id == null)
				user_id = LoginInfo.Instance.id;
			return Host.MakeSecurePath("app_summary?session_id={0}&user_id={1}", new string[]{LoginInfo.Instance.session, user_id});
		}
		public static string UserEffectList(string user_id = null)
		{
			if(user_id == null)
				user_id = LoginInfo.Instance.id;
			return Host.MakeSecurePath("effect_list?session_id={0}&user_id={1}", new string[]{LoginInfo.Instance.session, user_id});
		}
		public static string PreloadURLs() {
			return Host.MakeSecurePath("preload_urls?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		public static string Telop() {
			return Host.MakeSecurePath("users/telop?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		public static string UserInfo() {
			return UserInfo(false);
		}
		/// <summary>
		/// Sends the user id first and the session fifth, along with app name, bundle version,
		/// platform and the device country code as locale. onLaunch is written as "true" or
		/// "false"; the parameterless overload always sends false.
		/// </summary>
		public static string UserInfo(bool onLaunch)
		{
			string id = LoginInfo.Instance.id;
			return Host.MakeSecurePath("user_info?id={0}&app_name={1}&bundle_version={2}&platform={3}&session_id={4}&unity=true&locale={5}&on_launch={6}&can_banner=true", new string[]{id, App.Name(), App.BundleVersion(), App.Platform(), LoginInfo.Instance.session, SingletonMonoBehaviour<SystemDataPlugin>.Instance.CountryCode(), onLaunch ? "true" : "false"});
		}
		public static string SettingIconFrame(string icon_frame_id)
		{
			return Host.MakeSecurePath("users/update_icon_frame?session_id={0}&icon_frame_id={1}", new string[]{LoginInfo.Instance.session, icon_frame_id});
		}
		public static string UserAvailableIconFrame(string icon_id)
		{
			return Host.MakeSecurePath("users/available_icon_frame?session_id={0}&icon_frame_id={1}", new string[]{LoginInfo.Instance.session, icon_id});
		}
		public static string UserAvailableIconFrameList()
		{
			return Host.MakeSecurePath("users/available_icon_frame_list?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		public static string SettingIcon(string icon_url) {
			return Host.MakeSecurePath("users/update_icon?session_id={0}&icon_url={1}", new string[]{LoginInfo.Instance.session, icon_url});
		}
		/// <summary>
		/// The {4} placeholder is appended only when sns_name is given. The array always holds five
		/// entries, and string.Format ignores the unused fifth one when there is no {4}.
		/// </summary>
		public static string SettingSnsSetting(string sns, string sns_id, string icon_url, string sns_name = null) {
			string path = "users/update_sns_setting?session_id={0}&sns={1}&sns_id={2}&icon_url={3}";
			if(sns_name != null) {
				path += "&sns_name={4}";
			}
			return Host.MakeSecurePath(path, new string[]{LoginInfo.Instance.session, sns, sns_id, icon_url, sns_name});
		}
		public static string UserAvailableIcon(string icon_id) {
			return Host.MakeSecurePath ("users/available_icon?session_id={0}&icon_id={1}", new string[]{ LoginInfo.Instance.session, icon_id });
		}
		public static string UserAvailableIconList() {
			return Host.MakeSecurePath ("users/available_icon_list?session_id={0}", new string[]{ LoginInfo.Instance.session });
		}
		public static string UserIconInfo() {
			return UserIconInfo(LoginInfo.Instance.id);
		}
		/// <summary>
		/// Goes through MakePath, so this request uses the HTTP host and sends no session id.
		/// </summary>
		public static string UserIconInfo(string user_id) {
			return Host.MakePath("users/icon_info?user_id={0}", new string[]{ user_id });
		}
		public static string UserIcon() {
			return UserIcon(LoginInfo.Instance.id, LoginInfo.Instance.session);
		}
		public static string UserIcon(string user_id) {
			return UserIcon(user_id, LoginInfo.Instance.session);
		}
		/// <summary>
		/// A null user_id falls back to the logged-in user, and the device uuid from App is always
		/// added. The one-argument and parameterless overloads fill in the current session.
		/// </summary>
		public static string UserIcon(string user_id, string session) {
			if(user_id == null)
				user_id = LoginInfo.Instance.id;
			return Host.MakeSecurePath("users/icon?user_id={0}&uuid={1}&session_id={2}", new string[]{user_id, App.uuid(), session});
		}
		/// <summary>
		/// The sized variant also uses the HTTP host and sends no session, only user id, uuid and
		/// size.
		/// </summary>
		public static string UserIcon(string user_id, int size) {
			return Host.MakePath("users/icon?user_id={0}&uuid={1}&size={2}", new string[]{user_id, App.uuid(), size.ToString()});
		}
			

		public static string Config()
		{
			return Host.MakeSecurePath("users/config?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		public static string LoginConfig(string email)
		{
			return Host.MakeSecurePath("users/login_config?session_id={0}&email={1}", new string[]{LoginInfo.Instance.session, email});
		}
		/// <summary>
		/// Takes only the email and no session, because it is used before a session exists.
		/// </summary>
		public static string Login(string email) {
			return Host.MakeSecurePath("users/try_login_with_email_and_password.json?email={0}", new string[]{email});
		}
		public static string CanLogout() {
			return Host.MakeSecurePath("users/can_logout?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		public static string Logout() {
			return Host.MakeSecurePath("users/logout?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
		/// <summary>
		/// Copies the caller's dictionary so that adding session_id does not change it. A caller
		/// entry named session_id is overwritten. Host escapes both the keys and the values.
		/// </summary>
		public static string UpdateConfig (Dictionary<string, string> info)
		{
			Dictionary<string, string> info2 = new Dictionary<string, string>(info);
			info2["session_id"] = LoginInfo.Instance.session;
			return Host.MakeSecurePath("users/update_config", info2);
		}
		/// <summary>
		/// With a single argument this binds to Host's overload without formatting, so the path
		/// gets no query string.
		/// </summary>
		public static string SimpleCreateWithSNS(){
			return Host.MakeSecurePath("users/simple_create_with_sns.json");
		}
		public static string SimpleCreate(){
			return Host.MakeSecurePath("users/simple_create.json");
		}
		/// <summary>
		/// Posts a JSON body of the form {"session_id": ..., "sns": {...}} to url. Here sns is a
		/// single object, while the SignUPWithSNSWWW bodies use an array. Passing a body to WWW
		/// makes it a POST.
		/// </summary>
		public static WWW UserInfoWithSNSWWW(string url, string session_id, SNSUnit sns){
			JSONObject j = JSONObject.obj;
			j.AddField("session_id", session_id);
			j.AddField("sns", sns.ToJson());
			
			
			var bodyRaw = System.Text.Encoding.UTF8.GetBytes(j.ToString());
			Dictionary<string,string> headers = new Dictionary<string,string>();
			headers["Content-type"] = "application/json";
			return new WWW(url, bodyRaw, headers);
		}

		/// <summary>
		/// callback is the URL that the JSON body is posted to. The body carries the name, password
		/// and uuid together with the platform, app name and unity flag from App.
		/// </summary>
		public static WWW SignUp(string callback, string name, string uuid, string password){
			JSONObject j = JSONObject.obj;
			j.AddField("name", name);
			j.AddField("platform", App.Platform());
			j.AddField("password", password);
			j.AddField("uuid", uuid);
			j.AddField("app_name", App.Name());
			j.AddField("unity", true);
			
			var bodyRaw = System.Text.Encoding.UTF8.GetBytes(j.ToString());
			Dictionary<string,string> headers = new Dictionary<string,string>();
			headers["Content-type"] = "application/json";
			return new WWW(callback, bodyRaw, headers);
		}

		/// <summary>
		/// Wraps the single unit in an array, so the server always receives "sns" as a list, here
		/// with one element.
		/// </summary>
		public static WWW SignUPWithSNSWWW(string callback, string id, string name, string icon, string password, SNSUnit sns)
		{
			return SignUPWithSNSWWW(callback, id, name, icon, password, new SNSUnit[]{sns});
		}

		/// <summary>
		/// Units are added to the "sns" array in the order given. An empty array still sends "sns":
		/// [].
		/// </summary>
		public static WWW SignUPWithSNSWWW(string callback, string id, string name, string icon, string password, SNSUnit[] snss)
		{
			JSONObject j = JSONObject.obj;
			j.AddField("name", name);
			j.AddField("icon_url", icon);
			j.AddField("password", password);
			j.AddField("app_name", App.Name());
			j.AddField("platform", App.Platform());
			j.AddField("app_name", App.Name());
			j.AddField("unity", true);
			j.AddField("uuid", id);
			JSONObject j2 = JSONObject.arr;
			foreach(SNSUnit sns in snss) {
				j2.Add(sns.ToJson());
			}
			j.AddField("sns", j2);

			var bodyRaw = System.Text.Encoding.UTF8.GetBytes(j.ToString());
			Dictionary<string,string> headers = new Dictionary<string,string>();
			headers["Content-type"] = "application/json";
			return new WWW(callback, bodyRaw, headers);
		}
		/// <summary>
		/// A fixed path with no session or query values.
		/// </summary>
		public static string PurchaseCallbackURL() {
			return Host.MakeSecurePath("api/android_receipt");
		}
		/// <summary>
		/// Sends both the session and the current user id. WatchVideo builds the same query.
		/// </summary>
		public static string ShowVideo() {
			return Host.MakeSecurePath("users/show_video?session_id={0}&user_id={1}", new string[]{LoginInfo.Instance.session, LoginInfo.Instance.id});			
		}
		public static string WatchVideo() {
			return Host.MakeSecurePath("users/watch_video?session_id={0}&user_id={1}", new string[]{LoginInfo.Instance.session, LoginInfo.Instance.id});			
		}

		/// <summary>
		/// With a null userId the user_id parameter is left out. Follower uses the same rule.
		/// </summary>
		internal static string Following(string userId = null)
		{
			if(userId != null)
				return Host.MakeSecurePath("users/following?session_id={0}&user_id={1}", new string[]{LoginInfo.Instance.session, userId});			
			return
				Host.MakeSecurePath("users/following?session_id={0}", new string[]{LoginInfo.Instance.session});			
		}

		internal static string Follower(string userId = null)
		{
			if(userId != null)
				return Host.MakeSecurePath("users/follower?session_id={0}&user_id={1}", new string[]{LoginInfo.Instance.session, userId});			
			return
				Host.MakeSecurePath("users/follower?session_id={0}", new string[]{LoginInfo.Instance.session});		
		}

		public static string Follow(string user_id)
		{
			return Host.MakeSecurePath("users/follow?session_id={0}&user_id={1}", new string[]{LoginInfo.Instance.session, user_id});			
		}
		
		/// <summary>
		/// param becomes the query key itself and is escaped like the values. b true sends
		/// "everyone" and false sends "restrict"; for example ("x", false) yields x=restrict.
		/// </summary>
		public static string PutFollowSetting(string param, bool b) {
			string limit = "restrict";
			if(b)
				limit = "everyone";
			return Host.MakeSecurePath("users/put_follow_setting?session_id={0}&{1}={2}", new string[]{LoginInfo.Instance.session, param, limit});			
		}	
		
		public static string FollowSetting() {
			return Host.MakeSecurePath("users/follow_setting?session_id={0}", new string[]{LoginInfo.Instance.session});			
		}	
		
	}

}
