// Stand-in for the Facebook Unity SDK (FB, FBResult, delegates) and its Graph host: sign-in with the local identity named by GAME_USER, Graph answered locally.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		GET,
		POST
	}

	public class FBResult
	{
		public FBResult(string text, string error = null)
		{
			Text = text;
			Error = error;
		}

		public string Text { get; private set; }
		public string Error { get; private set; }
	}

	// Callbacks run at once, inside the call.
	public static class FB
	{
		// Every Graph POST (through API or WWW): the query or path and its form fields.
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Posts = new List<KeyValuePair<string, Dictionary<string, string>>>();

		public static bool isInitCalled;
		static bool initialized;
		static string userName;

		public static bool IsInitialized { get { return initialized; } }
		public static bool IsLoggedIn { get { return userName != null; } }
		static string UserId { get { return userName == null ? "" : "fb_" + userName; } }

		public static string AccessToken
		{
			get {
				if (userName == null)
					return "";
				byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(userName));
				return "LOCAL" + Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
			}
		}

		public static void Init(InitDelegate onInitComplete)
		{
			isInitCalled = true;
			initialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("FB: app activated");
		}

		public static void Login(string scope, FacebookDelegate callback)
		{
			if (!initialized) {
				Reply(callback, null, "FB.Init has not been called");
				return;
			}
			userName = UnityEngine.Hosting.Engine.UserName;
			Debug.Log("FB: logged in as " + userName + " (" + scope + ")");
			Reply(callback, global::MiniJSON.jsonEncode(new Hashtable { { "user_id", UserId }, { "access_token", AccessToken } }), null);
		}

		public static void Logout()
		{
			userName = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
		{
			if (userName == null) {
				Reply(callback, null, "Not logged in");
				return;
			}
			string path = query.Split('?')[0];
			if (method == HttpMethod.POST) {
				Reply(callback, Post(query, formData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(formData)), null);
			} else if (method == HttpMethod.GET && path == "/me") {
				Hashtable me = new Hashtable();
				me["id"] = UserId;
				me["name"] = userName;
				me["picture"] = new Hashtable { { "data", new Hashtable { { "url", "" } } } };
				me["friends"] = new Hashtable { { "data", new ArrayList() } };
				Reply(callback, global::MiniJSON.jsonEncode(me), null);
			} else {
				Reply(callback, null, "Unsupported Graph request: " + method + " " + query);
			}
		}

		// graph.facebook.com over HTTP (the game's own WWW requests): a POST carrying the session's access_token is kept in
		// Posts like API's and answered with its id; anything else is refused. False for other hosts.
		public static bool Graph(string url, byte[] postData, out byte[] reply, out string error)
		{
			reply = new byte[0];
			error = null;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Host != "graph.facebook.com")
				return false;
			var form = new Dictionary<string, string>();
			foreach (string pair in Encoding.UTF8.GetString(postData ?? new byte[0]).Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				form[System.Net.WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : System.Net.WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			string token;
			if (postData == null || userName == null || !form.TryGetValue("access_token", out token) || token != AccessToken) {
				error = "400 Bad Request";
				reply = Encoding.UTF8.GetBytes("{\"error\":{\"message\":\"Invalid OAuth access token.\"}}");
				return true;
			}
			form.Remove("access_token");
			reply = Encoding.UTF8.GetBytes(Post(uri.AbsolutePath, form));
			return true;
		}

		// Keeps the post and logs it; the reply carries its id, its place in Posts.
		static string Post(string path, Dictionary<string, string> form)
		{
			Posts.Add(new KeyValuePair<string, Dictionary<string, string>>(path, form));
			Debug.Log("FB: posted " + path + " " + string.Join(" ", form.Select(f => f.Key + "=" + f.Value)));
			return "{\"id\":\"" + Posts.Count + "\"}";
		}

		static void Reply(FacebookDelegate callback, string text, string error)
		{
			if (callback != null)
				callback(new FBResult(text, error));
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Objects become Dictionary<string,object>, arrays List<object>, numbers long or double; null on error.
		public static object Deserialize(string json)
		{
			int errorAt;
			return JsonText.Parse(json, true, out errorAt);
		}
	}
}
