// Stand-in for the AdColony Unity plug-in: the kind of video zone its sample ADCAdManager keeps (no ads are shown here).
public enum ADCVideoZoneType { None, Interstitial, V4VC }
