// Stand-in for the game's web server: HTTP, the AES wire scheme of WebServiceRequest2 and the batch envelope.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServerStandIn
{
	public partial class GameServer : IDisposable
	{
		// The same placeholder literal as WebServiceRequest2.key.
		public const string Key = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";

		readonly object sync = new object();
		HttpListener listener;

		public string BaseUrl { get; private set; }
		public TextWriter Log;

		public GameServer()
		{
			BuildCatalogue();
		}

		// baseUrl like http://127.0.0.1:5080/zalvora; POST <base> takes batches, GET <base>/ping answers 200.
		public void Start(string baseUrl)
		{
			BaseUrl = baseUrl.TrimEnd('/');
			listener = new HttpListener();
			listener.Prefixes.Add(BaseUrl + "/");
			listener.Start();
			Task.Run(AcceptLoop);
		}

		public void Stop()
		{
			HttpListener l = listener;
			listener = null;
			if (l != null) {
				l.Close();
			}
		}

		public void Dispose()
		{
			Stop();
		}

		// A free TCP port on 127.0.0.1, for tests that start a server of their own.
		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		async Task AcceptLoop()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = await l.GetContextAsync();
				} catch (Exception) {
					return;
				}
				_ = Task.Run(() => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			HttpListenerResponse res = ctx.Response;
			try {
				string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
				string basePath = new Uri(BaseUrl).AbsolutePath.TrimEnd('/');
				if (ctx.Request.HttpMethod == "GET" && path == basePath + "/ping") {
					Write(res, 200, "pong");
				} else if (ctx.Request.HttpMethod == "POST" && path == basePath) {
					string body;
					using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.ASCII)) {
						body = reader.ReadToEnd();
					}
					string iv = ctx.Request.Headers["X-IV"];
					string plain;
					try {
						plain = Decrypt(body.Trim(), iv);
					} catch (Exception e) {
						Say("undecryptable request: " + e.Message);
						Write(res, 400, "bad request");
						return;
					}
					string replyIv;
					string reply = Encrypt(HandleBatch(plain), out replyIv);
					res.AddHeader("X-IV", replyIv);
					Write(res, 200, reply);
				} else {
					Write(res, 404, "not found");
				}
			} catch (Exception e) {
				Say("error: " + e);
				try {
					res.Abort();
				} catch (Exception) {
				}
			}
		}

		static void Write(HttpListenerResponse res, int status, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			res.StatusCode = status;
			res.ContentType = "text/plain";
			res.ContentLength64 = data.Length;
			res.OutputStream.Write(data, 0, data.Length);
			res.Close();
		}

		void Say(string line)
		{
			TextWriter w = Log;
			if (w != null) {
				lock (w) {
					w.WriteLine("[server] " + line);
				}
			}
		}

		// Reply side of the scheme: JSON space-padded to whole 16-byte blocks, AES-CBC, zeros padding, fresh IV.
		public static string Encrypt(string json, out string iv)
		{
			int bytes = Encoding.UTF8.GetByteCount(json);
			json += new string(' ', (16 - bytes % 16) % 16);
			using (Aes aes = Aes.Create()) {
				aes.Key = Encoding.UTF8.GetBytes(Key);
				aes.GenerateIV();
				iv = Convert.ToBase64String(aes.IV);
				return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV, PaddingMode.Zeros));
			}
		}

		// Request side: Base64 ciphertext and the X-IV header; the spaces and zeros of the padding are dropped.
		public static string Decrypt(string base64, string iv)
		{
			using (Aes aes = Aes.Create()) {
				aes.Key = Encoding.UTF8.GetBytes(Key);
				byte[] plain = aes.DecryptCbc(Convert.FromBase64String(base64), Convert.FromBase64String(iv), PaddingMode.None);
				return Encoding.UTF8.GetString(plain).TrimEnd(' ', '\0');
			}
		}

		// One plain batch {"nonce","messages","session_id"?} in, the plain reply out. Top-level hibakod:
		// 0 ok, 401 unknown session (or no login first), 400 nonce below the session's last one (logins always pass).
		public string HandleBatch(string json)
		{
			var reply = new Dictionary<string, object>();
			lock (sync) {
				try {
					using (JsonDocument doc = JsonDocument.Parse(json)) {
						JsonElement root = doc.RootElement;
						string sid = Str(root, "session_id") ?? "";
						int nonce = Int(root, "nonce", 0);
						JsonElement messages;
						reply["hibakod"] = 0;
						reply["session_id"] = sid;
						if (!root.TryGetProperty("messages", out messages) || messages.ValueKind != JsonValueKind.Array) {
							reply["hibakod"] = 1;
							return JsonSerializer.Serialize(reply);
						}
						Session session;
						sessions.TryGetValue(sid, out session);
						bool loginFirst = messages.GetArrayLength() > 0 && Int(messages[0], "action", 0) == 10000;
						if (session == null && !loginFirst) {
							reply["hibakod"] = 401;
						} else if (session != null && !loginFirst && nonce < session.Nonce) {
							reply["hibakod"] = 400;
						}
						if ((int)reply["hibakod"] != 0) {
							Say("batch refused with " + reply["hibakod"]);
							return JsonSerializer.Serialize(reply);
						}
						if (session != null) {
							session.Nonce = nonce;
						}
						var answers = new List<object>();
						PlayerState player = session == null ? null : session.Player;
						foreach (JsonElement m in messages.EnumerateArray()) {
							answers.Add(Dispatch(m, nonce, ref player));
						}
						reply["messages"] = answers;
					}
				} catch (JsonException e) {
					Say("bad JSON: " + e.Message);
					reply["hibakod"] = 1;
				}
			}
			return JsonSerializer.Serialize(reply);
		}

		Dictionary<string, object> Dispatch(JsonElement m, int nonce, ref PlayerState player)
		{
			int action = Int(m, "action", 0);
			Dictionary<string, object> answer;
			try {
				if (action == 10000) {
					answer = Login(m, nonce, out player);
				} else if (player == null) {
					answer = Fail("not logged in");
				} else {
					answer = Act(action, m, player);
				}
			} catch (Exception e) {
				answer = Fail(e.Message);
			}
			Say(action + " player=" + (player == null ? "-" : player.Id) + " hibakod=" + answer["hibakod"] + (answer.ContainsKey("error") ? " (" + answer["error"] + ")" : ""));
			return answer;
		}

		static Dictionary<string, object> Ok(params object[] pairs)
		{
			var d = new Dictionary<string, object> { { "hibakod", 0 } };
			for (int i = 0; i + 1 < pairs.Length; i += 2) {
				d[(string)pairs[i]] = pairs[i + 1];
			}
			return d;
		}

		static Dictionary<string, object> Fail(string why)
		{
			return new Dictionary<string, object> { { "hibakod", 1 }, { "error", why } };
		}

		// Field readers that take a value both as a JSON number and as a string, as the client sends either.
		static string Str(JsonElement e, string name)
		{
			JsonElement v;
			if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(name, out v)) {
				return null;
			}
			if (v.ValueKind == JsonValueKind.String) {
				return v.GetString();
			}
			return v.ValueKind == JsonValueKind.Number ? v.GetRawText() : null;
		}

		static int Int(JsonElement e, string name, int fallback)
		{
			JsonElement v;
			double d;
			if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(name, out v)) {
				return fallback;
			}
			if (v.ValueKind == JsonValueKind.Number) {
				return (int)v.GetDouble();
			}
			if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) {
				return (int)d;
			}
			return fallback;
		}

		static List<string> Strs(JsonElement e, string name)
		{
			var list = new List<string>();
			JsonElement v;
			if (e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.Array) {
				foreach (JsonElement x in v.EnumerateArray()) {
					list.Add(x.ValueKind == JsonValueKind.String ? x.GetString() : x.GetRawText());
				}
			}
			return list;
		}
	}
}
