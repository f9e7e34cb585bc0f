/*
 * Builds server URLs for backgammon statistics images, slot pages and the running-games list. Each
 * method fills a query template through Host.MakeSecurePath with the current login session and,
 * where the template has one, a user id. Every method that takes user_id falls back to the
 * logged-in player's id when it is null. BGPage.OpenTrivialURL passes a URL to the web scene
 * through SceneManager.
 */
using VelteVia;
using WebServerEnvironment;

namespace WebServerEnvironment
{
	public static class GameModeName {
		public static string Normal() { return "bg_t600:0"; }  //通常のゲームモード名
	}
	
	public static class BGAPI {
		public static string RaderChart(int w, int h, string user_id = null) {
			// Only null means the logged-in player; an empty string is not replaced and is sent as
			// is.
			if(user_id == null) {
				user_id = LoginInfo.Instance.id;
			}
			// Values fill {0} to {3} in array order, so the array must match the template:
			// session, user id, width, height. Width and height become strings by concatenation
			// with "".
			return Host.MakeSecurePath ("backgammon/statics/rader_chart?session_id={0}&user_id={1}&width={2}&height={3}",new string[]{LoginInfo.Instance.session, user_id, "" + w, "" + h});
		}
		/*
		 * サイの出目の画像API
		 */
		public static string DiceLogInfo(string user_id = null) {
			if(user_id == null) {
				user_id = LoginInfo.Instance.id;
			}
			return Host.MakeSecurePath ("backgammon/statics/dice_info?session_id={0}&user_id={1}", new string[] {
				LoginInfo.Instance.session, user_id
			});
		}
	
		public static string DiceLog(string user_id = null) {
			if(user_id == null) {
				user_id = LoginInfo.Instance.id;
			}
			return Host.MakeSecurePath ("backgammon/statics/dice?session_id={0}&user_id={1}", new string[] {
				LoginInfo.Instance.session, user_id
			});
		}
	
		/*
		 * ダブルゲーム回数の画像API
		 */
		public static string DoubleLogInfo(string user_id = null) {
			if(user_id == null) {
				user_id = LoginInfo.Instance.id;
			}
			return Host.MakeSecurePath ("backgammon/statics/double_info?session_id={0}&user_id={1}", new string[] {
				LoginInfo.Instance.session, user_id
			});
		}
	
		public static string DoubleLog(int w, int h, string user_id = null) {
			if(user_id == null) {
				user_id = LoginInfo.Instance.id;
			}
			// Here width and height come before user_id in both the template and the array, so
			// changing only one of the two would swap the parameters.
			return Host.MakeSecurePath ("backgammon/statics/double_image?session_id={0}&width={1}&height={2}&user_id={3}", new string[] {
				LoginInfo.Instance.session, "" + w, "" + h, user_id
			});
		}
		
		/**
		 * Slot
		 */
		public static string Slot() {
			return Host.MakeSecurePath ("slot.json?session_id={0}", new string[]{LoginInfo.Instance.session});
		}
	}
	
	public static class BGPage {
		public static void OpenTrivialURL(string url) {
			// Hands the URL to the web scene as its "url" scene entry.
			SceneManager.Instance.LoadNewScene(VelteVia.BackgammonSceneID.WebSceneID(SceneManager.Instance), "url", url);
		}
		
		/**
	 * ガチャスロット
	 */
		public static string Slot() {
			return Host.MakeSecurePath ("slot?session_id={0}", new string[]{LoginInfo.Instance.session});
		}

		/**
	 * 特等スロット
	 */
		public static string PremiumSlot() {
			// The template has no placeholder, so the single empty entry is never used and no
			// session id is sent.
			return Host.MakeSecurePath ("premium_slot", new string[]{""});
		}
		
		/**
	 * Gate
	 */
		public static string Live() {
			return Host.MakeSecurePath ("games/running_games?session_id={0}", new string[] {
				LoginInfo.Instance.session
			});
		}
	}
}
