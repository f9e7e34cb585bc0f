/*
 * Turns endpoint paths into absolute URLs on the HTTP or HTTPS host. A path can come in three
 * shapes: plain, with a dictionary of query pairs, or as a format string whose values are escaped
 * before they are put in. The host comes from a debug override when one is set, and otherwise from
 * the environment JSON.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace WebServerEnvironment {
	public class Host {
		
		/// <summary>
		/// path1 must be non-empty, since path1[0] throws on an empty string. The added "/" makes
		/// the path root-relative, so any path already in path0 is dropped and only its scheme and
		/// authority are kept.
		/// </summary>
		public static string PathCombine(string path0, string path1) {
			if(path1[0] != '/') {
				path1 = "/" + path1;
			}
			return new System.Uri(new System.Uri(path0), path1).AbsoluteUri;
		}

		static string MakePath(string host, string path, Dictionary<string, string> queries) {
			
			string q = "?";
			foreach(KeyValuePair<string, string> pair in queries) {
				var key = WWW.EscapeURL(pair.Key);
				var val = WWW.EscapeURL(pair.Value);
				q += key + "=" + val + "&";
			}
			// Drops the trailing "&". An empty dictionary leaves just "?", which becomes "", so no
			// query is added. For example {a:1,b:2} gives "?a=1&b=2". Pairs come out in dictionary
			// enumeration order.
			q = q.Substring(0, q.Length-1);
			
			return PathCombine(host, path + q);
		}

		
		public static string MakeSecurePath(string path, Dictionary<string, string> queries) {
			return MakePath(HttpsHost(), path, queries);
		}

		public static string MakeSecurePath(string path) {
			return PathCombine(HttpsHost(), path);
		}
		
		/// <summary>
		/// Only the inserted values are escaped. Literal text in formated_path, including its ? and
		/// &amp;, is kept as written.
		/// </summary>
		public static string MakeSecurePath(string formated_path, params string[] unescaped_values) {
			string[] escaped_values = unescaped_values.Select(value => WWW.EscapeURL(value)).ToArray();
			return PathCombine(HttpsHost(), string.Format(formated_path, escaped_values));
		}
		
		public static string MakePath(string path, Dictionary<string, string> queries) {
			return MakePath(HttpHost(), path, queries);
		}

		public static string MakePath(string path) {
			return PathCombine(HttpHost(), path);
		}
		
		public static string MakePath(string formated_path, params string[] unescaped_values) {
			string[] escaped_values = unescaped_values.Select(value => WWW.EscapeURL(value)).ToArray();
			return PathCombine(HttpHost(), string.Format(formated_path, escaped_values));
		}

		/// <summary>
		/// The ConnectionChanger override applies only in a debug environment and only when it is
		/// non-empty.
		/// </summary>
		public static string HttpHost() {
			if(App.IsDebugEnvironment() && !string.IsNullOrEmpty(ConnectionChanger.http_host)) {
				return ConnectionChanger.http_host;
			}
			return App.EnvironmentJSONObject()["http_host"].str;
		}

		public static string HttpsHost() {
			if(App.IsDebugEnvironment() && !string.IsNullOrEmpty(ConnectionChanger.https_host)) {
				return ConnectionChanger.https_host;
			}
			return App.EnvironmentJSONObject()["https_host"].str;
		}
	}

}
