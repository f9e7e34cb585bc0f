// The game and notice servers' transport: TCP on 127.0.0.1, one UTF-8 line per message each way. Every line is handled
// under the store's lock, in the order it came.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BackgammonServer {
	public class Connection {
		readonly TcpClient client;
		readonly StreamWriter writer;
		public object State; // what the part keeps about this client

		public Connection(TcpClient client) {
			this.client = client;
			writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
		}

		public void Send(string line) {
			try { lock (writer) { writer.WriteLine(line); } } catch (Exception) { Close(); }
		}

		public void Close() { client.Close(); }

		internal Stream Stream { get { return client.GetStream(); } }
	}

	public class LineServer : IDisposable {
		readonly TcpListener listener;
		readonly object store;
		readonly Action<Connection> opened, closed;
		readonly Action<Connection, string> received;

		public LineServer(int port, object store, Action<Connection> opened, Action<Connection, string> received, Action<Connection> closed) {
			this.store = store;
			this.opened = opened;
			this.received = received;
			this.closed = closed;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		void Accept() {
			while (true) {
				TcpClient client;
				try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
				new Thread(() => Serve(new Connection(client))) { IsBackground = true }.Start();
			}
		}

		void Serve(Connection connection) {
			lock (store) { opened(connection); }
			try {
				var reader = new StreamReader(connection.Stream, Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine()) != null) {
					lock (store) {
						try { received(connection, line); } catch (Exception e) { Console.WriteLine("line " + line + ": " + e); }
					}
				}
			} catch (Exception e) when (e is IOException || e is ObjectDisposedException) {
			}
			connection.Close();
			lock (store) { closed(connection); }
		}

		public void Dispose() {
			listener.Stop();
		}
	}
}
