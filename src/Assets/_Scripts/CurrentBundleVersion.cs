/// <summary>
/// Holds the app's bundle version string as one read-only value.
/// </summary>
public static class CurrentBundleVersion {
	public static readonly string version = "4.3.5";
}
