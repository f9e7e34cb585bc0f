// Stand-in for the Google Analytics tracker the game names: it keeps the page views it is given and sends nothing.
using System.Collections.Generic;

namespace WebServerEnvironment {
	public class GoogleAnalytics {
		static readonly GoogleAnalytics tracker = new GoogleAnalytics();
		public readonly List<string> Appviews = new List<string>();
		public bool InSession { get; private set; }

		public static GoogleAnalytics D() { return tracker; }

		public GoogleAnalytics TrackSession(bool start) {
			InSession = start;
			return this;
		}

		public GoogleAnalytics TrackAppview(string page) {
			Appviews.Add(page);
			return this;
		}
	}
}
