// The home status the web server is polled for: the news line and the number of players online.
using UnityEngine;
using VelteVia;

public class PollingInformation : SingletonMonoBehaviour<PollingInformation> {
	public string Message = string.Empty;
	public int Visitors;
}
