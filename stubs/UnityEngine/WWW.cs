// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// WWW and WWWForm: real HTTP. The request completes inside the constructor, so a loopback answer is
// there before any simulated time passes; a coroutine that yields it goes on next frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		// Loopback (the server stand-in) never goes through a proxy that the environment names.
		static readonly HttpClient loopback = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, true)
		{
		}

		// A null postData is a GET.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, postData != null)
		{
		}

		WWW(string url, byte[] postData, Dictionary<string, string> headers, bool post)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			bytes = new byte[0];
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, url);
				if (post)
				{
					request.Content = new ByteArrayContent(postData ?? new byte[0]);
				}
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else
						{
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage response = (request.RequestUri.IsLoopback ? loopback : client).Send(request))
				{
					bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					{
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
					{
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					if ((int)response.StatusCode >= 400)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			isDone = true;
		}

		public string url { get; private set; }

		public bool isDone { get; private set; }

		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return isDone ? 1f : 0f; }
		}

		public string error { get; private set; }

		public byte[] bytes { get; private set; }

		public string text
		{
			get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); }
		}

		public Dictionary<string, string> responseHeaders { get; private set; }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public Texture2D textureNonReadable
		{
			get { return texture; }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
		}

		public void Dispose()
		{
		}
	}

	// A form with no fields: its data is empty, posted as a URL-encoded form.
	public class WWWForm
	{
		public byte[] data
		{
			get { return new byte[0]; }
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
