// The web server's part of the stand-in: HTTP on 127.0.0.1, every path served from the root. A route answers an object
// (sent as JSON), a string (sent as HTML) or bytes (sent as PNG).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace BackgammonServer {
	public class Request {
		public string Path;
		public NameValueCollection Query;
		public NameValueCollection Form; // a form body's fields (a password is posted, never in the URL)
		public JsonNode Body;
		public byte[] Data; // the body as sent
		public User User; // by the session_id parameter, when it names one
		public string this[string key] { get { return Query[key]; } }
	}

	public partial class Web : IDisposable {
		readonly Server server;
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, Func<Request, object>> routes = new Dictionary<string, Func<Request, object>>();
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public Web(Server server, int port) {
			this.server = server;
			// Each part of the server adds its routes here.
			AddTitleRoutes();
			AddAccountRoutes();
			AddMyPageRoutes();
			AddFriendRoutes();
			AddSettingsRoutes();
			AddBacRoutes();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(Listen);
		}

		Store Store { get { return server.Store; } }

		async Task Listen() {
			while (listener.IsListening) {
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context) {
			var response = context.Response;
			try {
				var stream = new MemoryStream();
				context.Request.InputStream.CopyTo(stream);
				byte[] data = stream.ToArray();
				string body = Encoding.UTF8.GetString(data);
				var request = new Request {
					Path = context.Request.Url.AbsolutePath.Trim('/'),
					Query = HttpUtility.ParseQueryString(context.Request.Url.Query),
					Data = data,
					Form = HttpUtility.ParseQueryString(body.TrimStart().StartsWith("{") ? "" : body),
					Body = body.Length > 0 && body.TrimStart().StartsWith("{") ? new JsonObject(JsonSerializer.Deserialize<Dictionary<string, JsonNode>>(body)) : null, // a repeated key counts once, last (the game sends app_name twice)
				};
				object answer;
				lock (Store) {
					request.User = Store.BySession(request["session_id"] ?? (string)request.Body?["session_id"]);
					answer = routes.TryGetValue(request.Path, out var route) ? route(request) : null;
				}
				byte[] bytes;
				if (answer == null) {
					response.StatusCode = 404;
					bytes = Encoding.UTF8.GetBytes("not found: " + request.Path);
				} else if (answer is byte[] image) {
					response.ContentType = "image/png";
					bytes = image;
				} else if (answer is string html) {
					response.ContentType = "text/html; charset=utf-8";
					bytes = Encoding.UTF8.GetBytes(html);
				} else {
					response.ContentType = "application/json; charset=utf-8";
					bytes = JsonSerializer.SerializeToUtf8Bytes(answer, answer.GetType(), json);
				}
				response.OutputStream.Write(bytes, 0, bytes.Length);
			} catch (Exception e) {
				Console.WriteLine("web: " + e);
				response.StatusCode = 500;
			}
			response.Close();
		}

		public void Dispose() {
			listener.Close();
		}
	}
}
