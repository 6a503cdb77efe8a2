using System;
using System.Collections.Generic;
using System.Text;
using Quaravel;
using Quaravel.JSON;
using Quaravel.ThirdParty;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Remote that handles making requests to a remote server via HTTP.
	/// </summary>
	internal class HttpRemote : IRemote
	{
		private string _uriScheme = "https";
		private string _hostname;
		
		private AccessToken _accessToken;
		private MessageAuthenticator _mac;
		/// <summary>
		/// The nonce is single-use. It is cleared when an outgoing request is signed, and it is
		/// replaced only by the header of a verified response or by a fetch from the "security"
		/// endpoint.
		/// </summary>
		private string _macNonce;

		/// <summary>
		/// Requests are sent strictly one at a time. This flag is set while one is in flight, and
		/// later requests wait in _httpQueue in FIFO order. This matters because each authenticated
		/// request uses up the current nonce.
		/// </summary>
		private bool _processingRequest;
		private struct HttpRequest
		{
			public string Url;
			public string Payload;
			public Dictionary<string,string> Headers;
			public bool Authenticated;
			public Async<WWW> ResponseHandler;
		}
		private Queue<HttpRequest> _httpQueue = new Queue<HttpRequest>();
		
		public HttpRemote(string pServerHostname, string pUriScheme)
		{
			_hostname = pServerHostname;
			_uriScheme = pUriScheme;
		}
		
		public bool UseMessageAuthentication
		{
			get { return _mac != null; }
		}
		
		private string GetEndpointUrl(string endpoint)
		{
			return string.Format("{0}://{1}/{2}", _uriScheme, _hostname, endpoint);
		}
		
		/// <summary>
		/// Adds client_id and access_token first, then the caller's parameters. A caller parameter
		/// with either of those keys makes Dictionary.Add throw ArgumentException. An invalid token
		/// is only logged and left out of the URL.
		/// </summary>
		private string MakeRequestUrl(string endpoint, Dictionary<string,string> parameters)
		{
			Dictionary<string,string> data = new Dictionary<string, string>();
			
			if (!string.IsNullOrEmpty(ClientId))
			{
				data.Add("client_id", ClientId);
			}
			
			if (AccessToken.IsValid)
			{
				data.Add("access_token", AccessToken.TokenString);
			}
			else
			{
				Debug.Log("Invalid accesstoken, not adding to request url");
			}
			
			if (parameters != null)
			{
				foreach(var kvp in parameters) data.Add(kvp.Key, kvp.Value);
			}
			
			return Http.MakeUrl(GetEndpointUrl(endpoint), data);
		}

		/// <summary>
		/// A timed-out request (not done and no error) is disposed and reported as Failed, as is
		/// any request with an error. Image content types become a TextureContainer. Other content
		/// types become text, or a success with only headers when the body is empty.
		/// </summary>
		private RemoteResponse ConvertResponse(WWW www)
		{
			if (CheckRequestTimeout(www))
			{
				Debug.LogError(string.Format("HTTP: The request timed out ({0})", www.url));
				
				www.Dispose();
				
				return new RemoteResponse(RemoteResponse.Status.Failed);
			}

			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				string contentType = Http.GetHeader(www, "Content-Type");
				if (contentType != null && contentType.StartsWith("image/"))
				{
					TextureContainer texContainer = null;
					int imageWidth = 0;
					int imageHeight = 0;

					// clone for ownership
					Dictionary<string, string> headers = new Dictionary<string, string>(www.responseHeaders);

					if (www.bytes != null && UniGif.IsGifImage(www.bytes))
					{
						int animationLoopCount;
						List<UniGif.GifTexture> gifFrames = UniGif.GetTextureList(www.bytes, out animationLoopCount, out imageWidth, out imageHeight, FilterMode.Bilinear, TextureWrapMode.Clamp, false);

						List<TextureContainer.AnimationFrame> animationFrames = new List<TextureContainer.AnimationFrame>();

						if (gifFrames != null && gifFrames.Count > 0) {
							// only the first frame is kept
							gifFrames[0].texture2d.Compress(false);
							animationFrames.Add(new TextureContainer.AnimationFrame(gifFrames[0].texture2d, gifFrames[0].delaySec));

							// destroy the remaining frames to free GPU memory
							for (int j = 1; j < gifFrames.Count; j++)
							{
								UnityEngine.Object.Destroy(gifFrames[j].texture2d);
							}
						}

						// If decoding yields no frames, the container gets an empty frame list and
						// whatever size UniGif reported.
						texContainer = new TextureContainer(animationFrames, imageWidth, imageHeight);
					}
					else
					{
						// The 1x1 size is only a starting point. LoadImageIntoTexture replaces the
						// texture's size and contents with the downloaded image.
						Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB565, false);
						www.LoadImageIntoTexture(texture);

						if (texture != null)
						{
							imageWidth = texture.width;
							imageHeight = texture.height;
						}

						texture.Compress(false);

						texContainer = new TextureContainer(texture, imageWidth, imageHeight);
					}

					return new RemoteResponse(RemoteResponse.Status.Success, texContainer, headers);
				}
				else
				{
					// An empty body still counts as success. Only the headers are passed on.
					if (!String.IsNullOrEmpty(www.text))
					{
						return new RemoteResponse(RemoteResponse.Status.Success, www.text, www.responseHeaders);
                    }
                    else
                    {
                        return new RemoteResponse(RemoteResponse.Status.Success, www.responseHeaders);
                    }
				}
				
			}
			else
			{
				return new RemoteResponse(RemoteResponse.Status.Failed);
			}
		}
		
		public AccessToken AccessToken
		{ get { return _accessToken; }
		  // Replacing the token drops the current nonce, because MACs combine the token with the
		  // nonce. The next authenticated request therefore fetches a new nonce instead of reusing
		  // one obtained under the old token.
		  set { _accessToken = value; _macNonce = null; }
		}
		
		public string ClientId {get;set;}
		
		public Async<RemoteResponse> Fetch(string endpoint)
		{
			return FetchInternal(endpoint, false, null);
		}
		
		public Async<RemoteResponse> Fetch(string endpoint, Dictionary<string,string> parameters)
		{
			return FetchInternal(endpoint, false, parameters);
		}
		
		public Async<RemoteResponse> Submit(string endpoint)
		{
			return Submit(endpoint, null, null);
		}
		
		public Async<RemoteResponse> Submit(string endpoint, JValue payload)
		{
			return Submit(endpoint, payload, null);
		}
		
		public Async<RemoteResponse> Submit(string endpoint, Dictionary<string,string> parameters)
		{
			return Submit(endpoint, null, parameters);
		}
		
		public Async<RemoteResponse> Submit(string endpoint, JValue payload, Dictionary<string,string> parameters)
		{
			return SubmitInternal(endpoint, false, payload, parameters);
		}
		
		/// <summary>
		/// Make a request to an endpoint with MAC authentication if needed.
		/// </summary>
		/// <param name="endpoint">Endpoint URL.</param>
		/// <returns>
		/// A task completing once the response has completed and MAC has been verified.
		/// Retrieve the response with the Response member function.
		/// </returns>
		public Async<RemoteResponse> FetchAuthenticated(string endpoint)
		{
			return FetchInternal(endpoint, true, null);
		}
		
		/// <summary>
		/// Make a request to an endpoint with MAC authentication if needed.
		/// </summary>
		/// <param name="endpoint">Endpoint URL.</param>
		/// <param name="parameters">Parameters to add to URL.</param>
		/// <returns>
		/// A task completing once the response has completed and MAC has been verified.
		/// Retrieve the response with the Response member function.
		/// </returns>
		public Async<RemoteResponse> FetchAuthenticated(string endpoint, Dictionary<string,string> parameters)
		{
			return FetchInternal(endpoint, true, parameters);
		}

		/// <summary>
		/// Initiates a POST request to an endpoint with MAC authentication if needed.
		/// </summary>
		/// <param name="endpoint">Endpoint URL.</param>
		/// <returns>
		/// A task completing once the response has completed and MAC has been verified.
		/// Retrieve the response with the Response member function.
		/// </returns>
		public Async<RemoteResponse> SubmitAuthenticated(string endpoint)
		{
			return SubmitAuthenticated(endpoint, null, null);
		}
		
		/// <summary>
		/// Initiates a POST request to an endpoint with MAC authentication if needed.
		/// </summary>
		/// <param name="endpoint">Endpoint URL.</param>
		/// <param name="payload">JSON payload to send.</param>
		/// <returns>
		/// A task completing once the response has completed and MAC has been verified.
		/// Retrieve the response with the Response member function.
		/// </returns>
		public Async<RemoteResponse> SubmitAuthenticated(string endpoint, JValue payload)
		{
			return SubmitAuthenticated(endpoint, payload, null);
		}
		
		/// <summary>
		/// Initiates a POST request to an endpoint with MAC authentication if needed.
		/// </summary>
		/// <param name="endpoint">Endpoint URL.</param>
		/// <param name="parameters">Parameters to add to URL.</param>
		/// <returns>
		/// A task completing once the response has completed and MAC has been verified.
		/// Retrieve the response with the Response member function.
		/// </returns>
		public Async<RemoteResponse> SubmitAuthenticated(string endpoint, Dictionary<string,string> parameters)
		{
			return SubmitAuthenticated(endpoint, null, parameters);
		}
		
		/// <summary>
		/// Initiates a POST request to an endpoint with MAC authentication if needed.
		/// </summary>
		/// <param name="endpoint">Endpoint URL.</param>
		/// <param name="payload">JSON payload to send.</param>
		/// <param name="parameters">Parameters to add to URL.</param>
		/// <returns>
		/// A task completing once the response has completed and MAC has been verified.
		/// Retrieve the response with the Response member function.
		/// </returns>
		public Async<RemoteResponse> SubmitAuthenticated(string endpoint, JValue payload, Dictionary<string,string> parameters)
		{
			return SubmitInternal(endpoint, true, payload, parameters);
		}
		
		/// <summary>
		/// Fails immediately, without queuing anything, when ClientId is empty.
		/// </summary>
		private Async<RemoteResponse> FetchInternal(string endpoint, bool authenticate, Dictionary<string,string> parameters)
		{
			if (String.IsNullOrEmpty(ClientId))
			{
				Debug.LogError("No client ID set");
				return Async.MakePrecompleted(new RemoteResponse(RemoteResponse.Status.Failed));
			}
			
			// add extra parameters to the request
			string url = MakeRequestUrl(endpoint, parameters);

			// Be backwards compatible and don't pass headers
			Async<WWW> resp = QueueRequest(url, authenticate, null, null);
			// Authenticated requests have their response MAC-checked before conversion.
			if (authenticate)
			{
				return resp.Then(delegate(WWW www) {return AuthenticateAndProcessResponse(www);});
			}

			return resp.Then(delegate(WWW www) {return ConvertResponse(www);});
		}
		
		private Async<RemoteResponse> SubmitInternal(string endpoint, bool authenticate, JValue payload, Dictionary<string,string> parameters)
		{
			if (String.IsNullOrEmpty(ClientId))
			{
				Debug.LogError("No client ID set");
				return Async.MakePrecompleted(new RemoteResponse(RemoteResponse.Status.Failed));
			}
			
			string url = MakeRequestUrl(endpoint, parameters);

			// This is the minimum acceptable so that WWW encoding doesn't crash with null
			var headers = new Dictionary<string, string>();
			// Lists JSON plus the image types that ConvertResponse turns into textures.
			headers.Add("Accept", "application/json,image/jpeg,image/png,image/gif");
			
			Async<WWW> resp;
			if (payload != null)
			{
				// The compact string is both the POST body and the last part of the MAC input.
				// Changing one without the other breaks verification.
				resp = QueueRequest(url, authenticate, payload.Format(JValue.FormatMode.Compact), headers);
			}
			else
			{
				resp = QueueRequest(url, authenticate, null, headers);
			}
			
			if (authenticate)
			{
				return resp.Then(delegate(WWW www) { return AuthenticateAndProcessResponse(www); });
			}
			
			return resp.Then(delegate(WWW www) { return ConvertResponse(www); });
		}
		
		/// <summary>
		/// Checks the MAC digest if neccesary and return processed response.
		/// </summary>
		/// <returns>The processed response if the MAC check succeded, a failed response otherwise</returns>
		/// <param name="www">HTTP body</param>
		private RemoteResponse AuthenticateAndProcessResponse(WWW www)
		{
			if (CheckRequestTimeout(www))
			{
				Debug.LogError(string.Format("HTTP: The request timed out ({0})", www.url));

				www.Dispose();

				return new RemoteResponse(RemoteResponse.Status.Failed);
			}

			// www is null when ProcessQueuedRequest could not obtain a nonce. That case is
			// reported as Failed.
			if (www == null || www.error != null)
			{
				return new RemoteResponse(RemoteResponse.Status.Failed);
			}
			
			// After verification, the nonce from the response header becomes the one used to sign
			// the next authenticated request.
			if (UseMessageAuthentication)
			{
				string newNonce;
				if (!_mac.Authenticate(www, AccessToken.TokenString, out newNonce))
				{
					return new RemoteResponse(RemoteResponse.Status.Failed);
				}
				
				UpdateNonce(newNonce);
			}
			
			return ConvertResponse(www);
		}
		
		/// <summary>
		/// Sending starts right away only when nothing is in flight. Otherwise FinishRequest of the
		/// current request picks this one up.
		/// </summary>
		private Async<WWW> QueueRequest(string url, bool authenticated, string payload, Dictionary<string, string> headers)
		{
			HttpRequest r = new HttpRequest()
			{
				Url = url,
				Authenticated = authenticated,
				Payload = payload,
				Headers = headers,
				ResponseHandler = new Async<WWW>()
			};
			
			_httpQueue.Enqueue(r);
			
			if (!_processingRequest)
			{
				ProcessNextRequestInQueue();
			}
			
			return r.ResponseHandler;
		}
		
		private void ProcessNextRequestInQueue()
		{
			if (_httpQueue.Count > 0)
			{
				HttpRequest request = _httpQueue.Dequeue();
				ProcessQueuedRequest(request);
			}
		}
		
		private void ProcessQueuedRequest(HttpRequest request)
		{
			// The flag is set before a possible nonce fetch, so requests queued during that fetch
			// keep waiting.
			_processingRequest = true;
			
			if (UseMessageAuthentication && request.Authenticated)
			{
				// During the nonce fetch the queue stays blocked. On success the same request is
				// processed again, now with a nonce.
				if (_macNonce == null)
				{
					if (Connect.EnableDebugLogging) Debug.Log("Want to send authenticated request but have no nonce; requesting new one");
					
					FetchNewNonce().Wait(delegate(bool ok)
					{	
						if (ok)
						{
							ProcessQueuedRequest(request);
						}
						else
						{
							Debug.LogError("CRITICAL: Can't perform authenticated requests: no nonce");

							FinishRequest(request, null);
						}
					});
					return;
				}

				string mac;
				if (request.Payload != null)
				{
					// The MAC input is token:nonce:payload, joined by GenerateMAC. Without a
					// payload it is token:nonce.
					mac = _mac.GenerateMAC(AccessToken.TokenString, _macNonce, request.Payload);
				}
				else
				{
					mac = _mac.GenerateMAC(AccessToken.TokenString, _macNonce);
				}
				
				if (mac != null)
				{
					if (request.Headers == null) { request.Headers = new Dictionary<string, string>(); } 
					// The header value has the form nonce:mac, the same shape that ExtractMac
					// splits on the response side.
					request.Headers[MessageAuthenticator.MacHeader] = string.Format("{0}:{1}", _macNonce, mac);
				}
				
				// The nonce is cleared even when no MAC was produced, so it is never used for two
				// requests.
				_macNonce = null;
			}

			// Send as whatever the passed in request headers say.
			if (request.Payload != null) {
				// Requests with a payload go out UTF-8 encoded as application/json. Requests
				// without a payload go out without a body.
				Http.OpenURL(request.Url, System.Text.Encoding.UTF8.GetBytes(request.Payload), "application/json", request.Headers).Wait(
					delegate(WWW www) {
						FinishRequest(request, www);
					});
			} else {
				Http.OpenURL(request.Url, request.Headers).Wait(
					delegate(WWW www) {
						FinishRequest(request, www);
					});
			}
		}
		
		private void FinishRequest(HttpRequest request, WWW www)
		{			
			// The flag is cleared before Complete. If a continuation queues a request during
			// Complete, that request starts at once and sets the flag again, and the check below
			// then avoids starting a second one.
			_processingRequest = false;
			request.ResponseHandler.Complete(www);

			if (!_processingRequest && _httpQueue.Count > 0)
			{
				ProcessNextRequestInQueue();
			}
		}

		private bool CheckRequestTimeout(WWW pWWW)
		{
			// A null WWW is not counted as a timeout. Only an unfinished request with no error is.
			return (pWWW != null && !pWWW.isDone && pWWW.error == null);
		}

		/// <summary>
		/// Until this is called, authenticated requests are sent without a MAC header and their
		/// responses are not verified.
		/// </summary>
		public void EnableMessageAuthentication(string secretKey)
		{
			_mac = new MessageAuthenticator(secretKey);
		}
		
		private void UpdateNonce(string newNonce)
		{
			_macNonce = newNonce;
		}

		private Async<bool> FetchNewNonce()
		{
			// This call uses Http.OpenURL directly, not the queue, because the queue is held by
			// the request that is waiting for this nonce. The response must itself carry a valid
			// MAC.
			string url = MakeRequestUrl("security", null);
			
			return Http.OpenURL(url).Then<bool>(delegate(WWW www)
			{
				if (CheckRequestTimeout(www))
				{
					Debug.LogError(string.Format("HTTP: The request timed out ({0})", www.url));

					www.Dispose();

					return false;
				}

				if (www.error == null)
				{
					string newNonce;
					if (!_mac.Authenticate(www, AccessToken.TokenString, out newNonce))
					{
						Debug.LogError("MAC mismatch");
						return false;
					}

					UpdateNonce(newNonce);

					return true;
				}
				else
				{
					Debug.LogError("Problem starting authentication: " + www.error);
					return false;
				}
			});
		}
	}
}
