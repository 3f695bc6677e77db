// Stand-in for the Unity engine (UnityEngine): plain, written from the game's callers.
// WWW does real HTTP (System.Net.Http) and file:// reads on a background task, so it progresses without
// frames; coroutines that yield it resume once isDone. WWWForm builds url-encoded or multipart bodies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient();

		readonly string _url;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done;
		volatile float _progress;
		volatile float _uploadProgress;
		byte[] _bytes = new byte[0];
		string _error;
		string _charset;
		Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
		AssetBundle _assetBundle;

		/// Host setting (not the engine's API): a URL that starts with a key is fetched from its value instead,
		/// so that a service the code names by address is reached on this machine.
		public static readonly Dictionary<string, string> Redirects = new Dictionary<string, string>();

		static string Redirected(string url)
		{
			foreach (var pair in Redirects)
				if (url.StartsWith(pair.Key, StringComparison.Ordinal)) return pair.Value + url.Substring(pair.Key.Length);
			return url;
		}

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			threadPriority = ThreadPriority.Normal;
			var requestHeaders = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
			var token = _cancel.Token;
			Task.Run(() => Run(postData, requestHeaders, token));
		}

		public bool isDone { get { return _done; } }
		public float progress { get { return _progress; } }
		/// <summary>
		/// Stored but never read in this stub. In Unity it sets the priority of the asset bundle
		/// decompression thread.
		/// </summary>
		public ThreadPriority threadPriority { get; set; }

		public override bool keepWaiting { get { return !_done; } }

		// Null while downloading and on success; the status line's text ("404 Not Found") on an HTTP error.
		public string error { get { return _done ? _error : null; } }

		public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }

		public string text
		{
			get
			{
				if (!_done) return "";
				Encoding encoding = Encoding.UTF8;
				if (!string.IsNullOrEmpty(_charset))
				{
					try { encoding = Encoding.GetEncoding(_charset); }
					catch (ArgumentException) { }
				}
				var s = encoding.GetString(_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (tex == null) throw new ArgumentNullException("tex");
			if (!_done) return;
			if (!tex.LoadImage(_bytes)) Debug.LogError("Error: Cannot create texture from downloaded data (" + _url + ")");
		}

		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false, AudioType.UNKNOWN); }

		/// <summary>
		/// threeD, stream and audioType are ignored in this stub, and the clip is made from the
		/// downloaded bytes alone, whereas Unity uses these arguments to decide how the clip is
		/// created.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			return AudioClip.EngineFromBytes(bytes);
		}

		// No bundle format is read: a finished download gives an empty bundle.
		public AssetBundle assetBundle
		{
			get
			{
				if (!_done || _error != null) return null;
				if (_assetBundle == null) _assetBundle = new AssetBundle();
				return _assetBundle;
			}
		}

		public void Dispose()
		{
			if (!_done) _cancel.Cancel();
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(Redirected(_url), UriKind.Absolute, out uri))
				{
					_error = "<url> malformed";
				}
				else if (uri.IsFile)
				{
					ReadFile(uri.LocalPath);
				}
				else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				{
					await Download(uri, postData, headers, token);
				}
				else
				{
					_error = "Unsupported URL";
				}
			}
			catch (OperationCanceledException)
			{
				_error = "Aborted";
			}
			catch (Exception e)
			{
				var inner = e;
				while (inner.InnerException != null) inner = inner.InnerException;
				_error = inner.Message;
			}
			finally
			{
				_uploadProgress = 1f;
				_progress = 1f;
				_done = true;
			}
		}

		void ReadFile(string path)
		{
			if (!File.Exists(path))
			{
				_error = "Couldn't open file " + path;
				return;
			}
			_bytes = File.ReadAllBytes(path);
		}

		async Task Download(Uri uri, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			using (var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
			{
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					if (!ContainsKey(headers, "Content-Type")) request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				foreach (var header in headers)
				{
					if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
					else
					{
						request.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				using (var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
				{
					_uploadProgress = 1f;
					var received = new Dictionary<string, string>();
					received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					_responseHeaders = received;
					if (response.Content.Headers.ContentType != null) _charset = response.Content.Headers.ContentType.CharSet;

					long? total = response.Content.Headers.ContentLength;
					using (var stream = await response.Content.ReadAsStreamAsync(token))
					using (var memory = new MemoryStream())
					{
						var buffer = new byte[16384];
						int read;
						while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
						{
							memory.Write(buffer, 0, read);
							if (total.HasValue && total.Value > 0) _progress = Math.Min(0.99f, (float)memory.Length / total.Value);
						}
						_bytes = memory.ToArray();
					}
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
		}

		static bool ContainsKey(Dictionary<string, string> headers, string key)
		{
			foreach (var k in headers.Keys) if (string.Equals(k, key, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}

		// The engine's URL escaping: space as '+', other reserved or non-ASCII bytes as lower-case %xx.
		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s == "") return "";
			return Encoding.ASCII.GetString(WWWTranscoder.Encode(e.GetBytes(s)));
		}
	}

	// An ICMP echo sent on a background task; isDone turns true only when a reply comes back.
	public sealed class Ping
	{
		volatile bool _done;
		volatile int _time = -1;

		public Ping(string address)
		{
			Task.Run(() => Send(address));
		}

		public bool isDone { get { return _done; } }

		public int time { get { return _time; } }

		void Send(string address)
		{
			try
			{
				using (var ping = new System.Net.NetworkInformation.Ping())
				{
					var reply = ping.Send(address, 10000);
					if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
					{
						_time = (int)reply.RoundtripTime;
						_done = true;
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}

	static class WWWTranscoder
	{
		const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
		const string Hex = "0123456789abcdef";

		internal static byte[] Encode(byte[] input)
		{
			var output = new MemoryStream(input.Length * 2);
			foreach (byte b in input)
			{
				if (b == 32)
				{
					output.WriteByte((byte)'+');
				}
				else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0)
				{
					output.WriteByte((byte)'%');
					output.WriteByte((byte)Hex[b >> 4]);
					output.WriteByte((byte)Hex[b & 15]);
				}
				else
				{
					output.WriteByte(b);
				}
			}
			return output.ToArray();
		}
	}

	public sealed class WWWForm
	{
		readonly List<string> _names = new List<string>();
		readonly List<byte[]> _values = new List<byte[]>();
		readonly List<string> _fileNames = new List<string>();
		readonly List<string> _types = new List<string>();
		readonly byte[] _boundary;
		bool _containsFiles;

		public WWWForm()
		{
			var chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
			var random = new System.Random();
			_boundary = new byte[40];
			for (int i = 0; i < _boundary.Length; i++) _boundary[i] = (byte)chars[random.Next(chars.Length)];
		}

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			_names.Add(fieldName);
			_fileNames.Add(null);
			_values.Add(e.GetBytes(value ?? ""));
			_types.Add("text/plain; charset=\"" + e.WebName + "\"");
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			_containsFiles = true;
			_names.Add(fieldName);
			_fileNames.Add(fileName ?? fieldName + ".dat");
			_values.Add(contents ?? new byte[0]);
			_types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				var result = new Dictionary<string, string>();
				result["Content-Type"] = _containsFiles
					? "multipart/form-data; boundary=\"" + Encoding.ASCII.GetString(_boundary) + "\""
					: "application/x-www-form-urlencoded";
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				var output = new MemoryStream();
				if (_containsFiles)
				{
					var dashes = Encoding.ASCII.GetBytes("--");
					var newline = Encoding.ASCII.GetBytes("\r\n");
					for (int i = 0; i < _names.Count; i++)
					{
						Write(output, dashes);
						Write(output, _boundary);
						Write(output, newline);
						Write(output, Encoding.UTF8.GetBytes("Content-Type: " + _types[i]));
						Write(output, newline);
						string disposition = "Content-disposition: form-data; name=\"" + _names[i] + "\"";
						if (_fileNames[i] != null) disposition += "; filename=\"" + _fileNames[i] + "\"";
						Write(output, Encoding.UTF8.GetBytes(disposition));
						Write(output, newline);
						Write(output, newline);
						Write(output, _values[i]);
						Write(output, newline);
					}
					Write(output, dashes);
					Write(output, _boundary);
					Write(output, dashes);
				}
				else
				{
					for (int i = 0; i < _names.Count; i++)
					{
						if (i > 0) output.WriteByte((byte)'&');
						Write(output, WWWTranscoder.Encode(Encoding.UTF8.GetBytes(_names[i])));
						output.WriteByte((byte)'=');
						Write(output, WWWTranscoder.Encode(_values[i]));
					}
				}
				return output.ToArray();
			}
		}

		static void Write(MemoryStream stream, byte[] bytes) { stream.Write(bytes, 0, bytes.Length); }
	}
}
