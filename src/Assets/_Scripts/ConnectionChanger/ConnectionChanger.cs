/*
 * Holds host and port strings in static fields shared across the app. While on_gui_on is true,
 * OnGUI draws text fields for the two HTTP hosts only, each limited to 32 characters.
 */
using UnityEngine;
using VelteVia;

public class ConnectionChanger : VelteVia.SingletonMonoBehaviour<ConnectionChanger> {
	public static bool on_gui_on = false;

	public static string http_host = string.Empty;
	public static string https_host = string.Empty;
	public static string tcpip_host = string.Empty;
	public static string tcpip_port = string.Empty;

	void OnGUI(){
		if(ConnectionChanger.on_gui_on){
			ConnectionChanger.http_host =  GUI.TextField(new Rect(10,10,400,50), ConnectionChanger.http_host, 32);
			ConnectionChanger.https_host =  GUI.TextField(new Rect(10,70,400,50), ConnectionChanger.https_host, 32);
		}
	}
}
