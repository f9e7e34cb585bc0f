/*
 * Handles an "effect" message carrying an optional image URL and an optional audio URL,
 * downloading each with caching through HTTPWWW and passing both results to one callback.
 */
using System;
using UnityEngine;

public class TCPIPRCommonEffect : TCPIPRecv
{
	public TCPIPRCommonEffect(JSONObject j) : base(j) { }

    /// <summary>
    /// A flag starts true when its URL is absent, so with one resource the callback waits for that
    /// one only. With neither field, the callback never runs.
    /// </summary>
    public void GetEffect(System.Action<AudioClip, Texture2D> action)
    {
        bool hasTexture = json.HasField("image_url");
        var is_texture_already_download = !hasTexture;
        bool hasAudio = json.HasField("audio_url");
        var is_audio_already_download = !hasAudio;

        AudioClip audio = null;
        Texture2D texture = null;

        float start_time = Time.realtimeSinceStartup;
        float ok_span = 3f;//3秒待って音が取れなかったらゴミとみなす
        if (hasTexture)
        {
            new HTTPWWW().Cache(true).GetImage(WebServerEnvironment.Host.MakePath(json["image_url"].str), delegate (Texture2D _texture) {
                is_texture_already_download = true;
                texture = _texture;
                // Whichever download finishes second fires: image at 1 s and audio at 2.5 s calls
                // action once; audio at 3.2 s calls nothing.
                if (is_texture_already_download && is_audio_already_download && (Time.realtimeSinceStartup - start_time) < ok_span)
                {
                    action(audio, texture);
                }
            });
        }
        if (hasAudio)
        {
            new HTTPWWW().Cache(true).GetAudio(WebServerEnvironment.Host.MakePath(json["audio_url"].str), delegate (AudioClip _audio) {
                is_audio_already_download = true;
                audio = _audio;
                if (is_texture_already_download && is_audio_already_download && (Time.realtimeSinceStartup - start_time) < ok_span)
                {
                    action(audio, texture);
                }
            });
        }
    }

	public static bool IsYourJson(JSONObject json){
		return TCPIPCommand.Cmd(json) == "effect";
	}
}
