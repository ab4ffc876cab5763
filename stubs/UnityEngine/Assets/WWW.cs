// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient on a background task; file:// and jar: URLs read locally, graph.facebook.com answered by the Facebook stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false });

		readonly object _sync = new object();
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		bool _done;
		string _error;
		byte[] _bytes = new byte[0];
		Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		// Hosts beyond this machine are never reached: their requests go to GAME_INTERNET (a URL on this machine), or fail as with no network.
		public static string Internet = Environment.GetEnvironmentVariable("GAME_INTERNET");

		static bool IsLocal(string url)
		{
			Uri uri;
			return Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsLoopback;
		}

		public string url { get; private set; }
		public ThreadPriority threadPriority { get; set; }

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		// POST when postData is given, GET otherwise.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) {
				_done = true;
			} else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
				ReadFile(url.Substring(7));
			} else if (Facebook.FB.Graph(url, postData, out _bytes, out _error)) {
				_done = true;
			} else if (!IsLocal(url) && string.IsNullOrEmpty(Internet)) {
				_error = "Cannot resolve destination host";
				_done = true;
			} else {
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, IsLocal(url) ? url : Internet);
				if (postData != null) {
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				foreach (var h in headers ?? new Dictionary<string, string>()) {
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null) {
						request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
					} else {
						request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				Task.Run(() => Send(request));
			}
		}

		void ReadFile(string path)
		{
			try {
				_bytes = File.ReadAllBytes(Uri.UnescapeDataString(path));
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				_error = "Couldn't open file " + path;
			}
			_done = true;
		}

		async Task Send(HttpRequestMessage request)
		{
			byte[] body = new byte[0];
			string error = null;
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			try {
				using (var response = await Client.SendAsync(request, _cancel.Token)) {
					body = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) {
						headers[h.Key] = string.Join(", ", h.Value);
					}
					foreach (var h in response.Content.Headers) {
						headers[h.Key] = string.Join(", ", h.Value);
					}
					if (!response.IsSuccessStatusCode) {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				error = e.Message;
			}
			lock (_sync) {
				_bytes = body;
				_headers = headers;
				_error = error;
				_done = true;
			}
		}

		public bool isDone { get { lock (_sync) { return _done; } } }
		/// <summary>
		/// Only 0 or 1 here, while Unity reports the fraction of the download done so far.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { lock (_sync) { return _done ? _error : null; } } }
		public byte[] bytes { get { lock (_sync) { return _done ? _bytes : new byte[0]; } } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public Dictionary<string, string> responseHeaders { get { lock (_sync) { return new Dictionary<string, string>(_headers, StringComparer.OrdinalIgnoreCase); } } }

		// The bundle named by the URL's last path segment (jar:…!/assets/<name>), served from AssetBundle.Register.
		public AssetBundle assetBundle
		{
			get {
				if (!isDone || error != null) {
					return null;
				}
				string path = url.Split('?')[0];
				return AssetBundle.Named(path.Substring(path.LastIndexOf('/') + 1));
			}
		}

		public Texture2D texture
		{
			get {
				// The texture gets only the image's size from the bytes, so its pixels stay blank,
				// while Unity decodes the image into them.
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
		}

		/// <summary>
		/// The downloaded bytes are ignored and the clip has no samples, while Unity builds the
		/// clip from the downloaded audio.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return AudioClip.Create(url, 0, 2, 44100, stream);
		}

		/// <summary>
		/// The version is ignored and nothing is cached, so each call downloads again, while Unity
		/// reuses a cached bundle of the same version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}

		public void Dispose()
		{
			if (!isDone) {
				_cancel.Cancel();
			}
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public byte[] data
		{
			get {
				var parts = _fields.ConvertAll(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
