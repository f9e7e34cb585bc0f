/*
 * Keeps one line-based TCP connection to the game server on a background thread and forwards
 * received lines and connection events to Delegate through coroutines scheduled on the behaviour's
 * taskFactory. ConnectAndRead covers one connection's lifetime, and ThreadWork repeats it until
 * stop is set. Send shares writer with that thread under lockobj, queues lines while no writer
 * exists, and records converted sends for ResendAll. Subclasses supply ReconnectID, which orders
 * incoming lines, and ConvertRawToSend, which numbers outgoing ones. The two-argument Initialize
 * does not start the thread, so StartProcess must also be called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SpicyPixel.Threading;
using SpicyPixel.Threading.Tasks;

public interface GameTCPIPDelegate {
	void DidReceiveLine (string s);
	void StartConnect ();
	void DidConnect ();
	void DidDisconnect ();
    void DidFailFirstConnect ();
    void WillReconnect();
    void DidReconnect();
}

public abstract class GameTCPIP : ConcurrentBehaviour {
	public GameTCPIPDelegate Delegate = null;

    /// <summary>
    /// Counts successful connections, the first included, so with a limit of 50 the failure after
    /// the 50th connection stops retrying.
    /// </summary>
    private      int ReconnectCount = 0;
    public       int ReconnectLimit = 50;
    private bool sendHellowEnable = false;
	/// <summary>
	/// Applied to both receive and send, so a ReadLine silent for 20 s throws and drops into the
	/// reconnect path.
	/// </summary>
	private int msec_timeout = 20000;
	private bool isConnect;
	/// <summary>
	/// False until the first successful connect; it chooses DidConnect or DidReconnect and whether
	/// a failure retries.
	/// </summary>
	private bool CanReconnect = false;
    protected abstract int ReconnectID(string s);
    protected abstract string ConvertRawToSend(string s, int count);

    private StreamWriter writer = null;
    private StreamReader reader = null;
    /// <summary>
    /// Holds already-converted lines sent while disconnected; it is replaced by a fresh list after
    /// every successful connect.
    /// </summary>
    private List<string> unconnectedSendList = new List<string>();
    private List<string> recvs = new List<string>();
    /// <summary>
    /// Converted form of every recorded send, indexed in order; its Count is the index passed to
    /// ConvertRawToSend.
    /// </summary>
    private List<string> sends = new List<string>();
    private Thread thread = null;
	private string ip;
    private int Port;
    /// <summary>
    /// Highest accepted line id; starting at -1 lets id 0 through, since 0 &gt; -0.5.
    /// </summary>
    private double recved_reconnect_id = -1;
	private bool stop = false;
    public List<string> UnconnectedSendList
    {
        get { return unconnectedSendList; }
    }

    /// <summary>
    /// Guards writer between Send on the caller's thread and cleanup on the socket thread.
    /// </summary>
    object lockobj = new object();
    // Use this for initialization
    void Start () {	
	}

    public void Initialize()
    {
        JSONObject json = WebServerEnvironment.App.EnvironmentJSONObject();
		ip = json["tcpip_host"].str;
		Port = (int)json["tcpip_port"].n;
        StartProcess();
        // SendHello first runs after 3 s, then every 3 s.
        InvokeRepeating("SendHello", 3, 3);
    }
   
	public virtual void Initialize(string host, int port){
		ip = host;
		Port = port;
		InvokeRepeating("SendHello", 3, 3);
	}
    
    /// <summary>
    /// Only one thread exists at a time; ThreadWork sets thread back to null when it exits.
    /// </summary>
    public void StartProcess()
    {
        stop = false;
        if (thread == null)
        {
            thread = new Thread(new ThreadStart(ThreadWork));
            thread.Start();
        }
    }

    /// <summary>
    /// Clearing CanReconnect makes the next failure report DidDisconnect or DidFailFirstConnect
    /// instead of WillReconnect.
    /// </summary>
    public void StopProcess()
    {
		CanReconnect = false;
        stop = true;
    }

    public bool IsProcessing()
    {
        return !stop;
    }
    void OnDestroy()
    {
        if (thread != null)
        {
            thread.Abort();
        }
    }

    void ThreadWork()
    {
		// Waits 1 s between connection attempts.
		taskFactory.StartNew (StartConnectOnMain ());
        try
        {
            while (true)
            {
                if (stop) break;
                ConnectAndRead();
                Thread.Sleep(1000);
            }
        }
        catch (ThreadAbortException) { }
        thread = null;
    }
    // only for logic control: to reconnect, etc.
	protected virtual string SendHelloString(){
		return "hello";
	}
    void SendHello()
    {
    	if (!sendHellowEnable) return ;
		Send(SendHelloString());
    }

    /// <summary>
    /// Hello strings and add_list false are written unchanged; anything else is converted with the
    /// current sends.Count, e.g. the third recorded message gets 2, then appended to sends. Any
    /// exception stops processing.
    /// </summary>
    protected void Send(string s, bool add_list = true)
    {
        string send_s = s;
		try
		{	
			lock(lockobj)
			{
				if (add_list && SendHelloString() != s)
				{
					send_s = ConvertRawToSend(s, sends.Count);
				}

				if (writer != null)
				{
					writer.Write(send_s + "\n");
				}
				else {
                    unconnectedSendList.Add(send_s);
                }
			}
		} catch (System.Exception)
		{
			StopProcess();
		}
		if (add_list && SendHelloString() != s)
		{
			sends.Add(send_s);
		}
    }

    /// <summary>
    /// Passing add_list false keeps replayed lines from being converted again or recorded twice.
    /// </summary>
    public void ResendAll()
    {
        for (int i = 0; i < sends.Count; i++)
        {
            Send(sends[i], false);
        }
    }
    /// <summary>
    /// Lines with an id are forwarded and kept only if newer than the last accepted one: after 4,
    /// another 4 is dropped and 5 accepted. Lines with id -1 are always forwarded.
    /// </summary>
    void recv(string recvText)
    {
        int id = ReconnectID(recvText);
        if (id > -1)
        {
            if (ReconnectID(recvText) > recved_reconnect_id+0.5)
            {
                Delegate.DidReceiveLine(recvText);
                recvs.Add(recvText);
                recved_reconnect_id = id;
            }
        }
        else {
            Delegate.DidReceiveLine(recvText);
        }
    }

    public bool IsConnect()
    {
        return isConnect;
    }

    void ConnectAndRead()
    {
		using (TcpClient client = new TcpClient())
		{
            NetworkStream stream;
			try
			{
				// Hello stays off until the socket is connected.
				sendHellowEnable = isConnect = false;

				client.ReceiveTimeout = client.SendTimeout = msec_timeout;
				client.Connect(ip, Port);
				if (!client.Connected)
				{
					throw new System.Exception();
				}
				sendHellowEnable = isConnect = true;

				stream = client.GetStream();
				reader = new StreamReader(stream);
				writer = new StreamWriter(stream);
				writer.AutoFlush = true;
				// On a reconnect, queued lines are not written here; the list is cleared below.
				if (CanReconnect) {
					taskFactory.StartNew (DidReconnectOnMain ());
				} else {
					taskFactory.StartNew (DidConnectOnMain ());
					//resent all unconnectedSendList
					for (int i = 0; i < unconnectedSendList.Count; i++) {
						// These entries are already converted, so they go out with add_list false.
						Send (unconnectedSendList [i], false);
					}
				}
                ReconnectCount++;
				CanReconnect = true;
				unconnectedSendList = new List<string>();
								
				// Each line is handed off and awaited before the next read, so delegate calls keep
				// server order.
				while (true)
				{
					lock (this)
					{
						if (!client.Connected || stop) { throw new System.Exception(); }
                        string readed = reader.ReadLine();
                        if (readed == null)
						{
                            throw new System.Exception();
						}
                        Task.WaitAll(taskFactory.StartNew(recvOnMain (readed)));
					}
				}
			}
			catch (System.Exception)
			{
				// Retries only after at least one connection and under the limit; otherwise stops
				// and reports a drop or a failed first connect.
				if (CanReconnect && ReconnectCount < ReconnectLimit) {
                    taskFactory.StartNew(WillReconnectOnMain());
				} else {
					stop = true;
					if (isConnect)
						taskFactory.StartNew(DidDisconnectOnMain());
					else
						taskFactory.StartNew(DidFailFirstConnectOnMain ());
				}
				sendHellowEnable = isConnect = false;
				// With writer null, later sends go to unconnectedSendList.
				lock(lockobj) writer = null;
				reader = null;
			}
		} // using
	}

    /// <summary>
    /// Each OnMain coroutine makes one delegate call and yields once.
    /// </summary>
    private IEnumerator DidConnectOnMain()
    {
        Delegate.DidConnect();
        yield return null;
    }

    private IEnumerator WillReconnectOnMain()
    {
        Delegate.WillReconnect();
        yield return null;
    }

    private IEnumerator DidReconnectOnMain()
    {
        Delegate.DidReconnect();
        yield return null;
    }

    private IEnumerator StartConnectOnMain()
    {
        Delegate.StartConnect();
        yield return null;
    }

    private IEnumerator DidDisconnectOnMain()
    {
        Delegate.DidDisconnect();
        yield return null;
    }

    private IEnumerator DidFailFirstConnectOnMain()
    {
        Delegate.DidFailFirstConnect();
        yield return null;
    }
	
    private IEnumerator recvOnMain(string line)
    {
        recv(line);
        yield return null;
    }

    /// <summary>
    /// Set from focus regardless of connection state; a hello sent with no writer lands in
    /// unconnectedSendList.
    /// </summary>
    private void OnApplicationFocus(bool boolean)
    {
        sendHellowEnable = boolean;
    }
}
