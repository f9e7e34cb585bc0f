// The today bonus on the title: shown once the polled information has come; when the bonus is due the bonus slot
// (the web server's slot page) is opened in the web scene.
using UnityEngine;

public class TodayBonusSceneManager : MonoBehaviour {
	public static void GoTodayBonusSlotIfEnable() {
		var info = PollingInformation.Instance.currentJSON;
		if (info != null && info["next_today_bonus"].n <= 0) {
			WebServerEnvironment.BGPage.OpenTrivialURL(WebServerEnvironment.BGPage.Slot());
		}
	}
}
