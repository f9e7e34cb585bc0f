// Shares a screenshot: captures the screen and uploads it to the web server, answering the photo's URL (used as the Facebook feed picture).
using System;

public static class ImageUploader {
	public static void UpdateImage(Action<string> onSuccess, Action<string> onError) {
		// Nothing is rendered here, so there is no screenshot to upload.
		if (onError != null) onError("No screenshot can be taken: there is no renderer");
	}
}
