using System;
using UnityEngine;
using Quaravel.JSON;
using System.Collections.Generic;

namespace Quaravel
{
	/// <summary>
	/// Wraps the Unity <see cref="WWW"/> class to allow for deferred parsing of responses.
	/// </summary>
	public class RemoteResponse
	{
		/// <summary>
		/// Status discriminates between the only two possible results,
		/// which are of course: sucess, and failed.
		/// </summary>
		public enum Status
		{
			/// <summary>
			/// Some sort of error occurred.
			/// </summary>
			Failed	= 0,
	
			/// <summary>
			/// The fetch operation was completed successfully.
			/// </summary>
			Success	= 1
		}
		
		/// <summary>
		/// Immutable after construction; which payload field is set depends on the constructor
		/// used.
		/// </summary>
		private readonly Status _status;
		private readonly JValue _jsonPayload;
		private readonly TextureContainer _texturePayload;
		private readonly Dictionary<string, string> _headers;
		
		public RemoteResponse(Status statusCode)
		{
			_status = statusCode;
			_jsonPayload = null;
		}
		
		/// <summary>
		/// Parsing runs right away in the constructor, so a bad string fails here rather than on
		/// first access.
		/// </summary>
		public RemoteResponse(Status statusCode, string payload):this(statusCode)
		{
			_jsonPayload = JValue.Parse(payload);
		}
		
		public RemoteResponse(Status statusCode, Dictionary<string, string> headers):this(statusCode)
		{
			// The headers are copied, so later changes to the caller's dictionary do not reach the
			// response.
			_headers = new Dictionary<string, string>(headers);
		}
		
		public RemoteResponse(Status statusCode, string payload, Dictionary<string, string> headers):this(statusCode, payload)
		{
			_headers = new Dictionary<string, string>(headers);
		}

		[Obsolete("Use RemoteResponse(Status statusCode, TextureContainer payload)")]
		public RemoteResponse(Status statusCode, Texture2D payload):this(statusCode)
		{
			// A null texture is still wrapped, with zero width and height, so IsTexture is the
			// check to use.
			_texturePayload = new TextureContainer(payload,
			                                        payload != null ? payload.width : 0,
			                                        payload != null ? payload.height : 0);
		}

		[Obsolete("Use RemoteResponse(Status statusCode, TextureContainer payload, Dictionary<string, string> headers)")]
		public RemoteResponse(Status statusCode, Texture2D payload, Dictionary<string, string> headers):this(statusCode, payload)
		{
			_headers = new Dictionary<string, string>(headers);
		}
		
		public RemoteResponse(Status statusCode, JValue payload):this(statusCode)
		{
			_jsonPayload = payload;
		}
		
		public RemoteResponse(Status statusCode, JValue payload, Dictionary<string, string> headers):this(statusCode, payload)
		{
			_headers = new Dictionary<string, string>(headers);
		}

		/// <summary>
		/// A payload with no status counts as a success.
		/// </summary>
		public RemoteResponse(TextureContainer payload):this(Status.Success, payload)
		{
		}

		public RemoteResponse(Status statusCode, TextureContainer payload, Dictionary<string, string> headers):this(statusCode, payload)
		{
			_headers = new Dictionary<string, string>(headers);
		}

		public RemoteResponse(string payload):this(Status.Success, payload)
		{
		}

		[Obsolete("Use RemoteResponse(TextureContainer payload)")]
		public RemoteResponse(Texture2D payload):this(Status.Success, payload)
		{
		}
		
		public RemoteResponse(JValue payload):this(Status.Success, payload)
		{
		}

		public RemoteResponse(Status statusCode, TextureContainer payload):this(statusCode)
		{
			_texturePayload = payload;
		}
		
		public bool IsSuccessful
		{
			get { return StatusCode == Status.Success; }
		}
		
		public Status StatusCode
		{
			get { return _status; }
		}

		public bool IsJson
		{
			// Both a missing payload and a parsed JSON null count as not JSON.
			get { return _jsonPayload != null && !_jsonPayload.IsNull; }
		}

		public bool IsTexture
		{
			get { return _texturePayload != null && _texturePayload.HasTexture; }
		}
		
		public JValue Payload
		{
			get { return _jsonPayload; }
		}

		/// <summary>
		/// The response payload as a Texture2D.
		/// 
		/// Usage of TextureContainer.Texture is preferred since it allows more
		/// flexibility in modifying the texture prior to using it.
		/// </summary>
		/// <value>The texture from the reponse, null if no texture is present.</value>
		[Obsolete("Use RemoteResponse.TextureContainer")]
		public Texture2D Texture
		{
			get
			{
				if (_texturePayload != null)
					return _texturePayload.Texture;
				return null;
			}
		}

		public TextureContainer TextureContainer
		{
			get { return _texturePayload; }
		}

		public System.Collections.Generic.IDictionary<string, string> Headers
		{
			get { return _headers; }
		}

		public string GetHeader(string header)
		{
			if (_headers == null)
				return null;

			// Names are compared case-insensitively, as HTTP header names are, so a linear scan is
			// used in place of a keyed lookup.
			foreach (var item in _headers)
			{
				if (item.Key.Equals(header, StringComparison.OrdinalIgnoreCase))
				{
					return item.Value;
				}
			}

			return null;
		}
	}
}
