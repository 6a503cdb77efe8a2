// Stand-in for UniGif (GIF decoder for Unity, namespace Quaravel.ThirdParty as its callers name it): hands the
// decoding on to StbImageSharp and gives the first frame as a Texture2D.
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using UnityEngine;

namespace Quaravel.ThirdParty
{
	public static class UniGif
	{
		public class GifTexture
		{
			public Texture2D texture2d;
			public float delaySec;

			public GifTexture(Texture2D texture2d, float delaySec)
			{
				this.texture2d = texture2d;
				this.delaySec = delaySec;
			}
		}

		/// <summary>True when the bytes start with the "GIF" signature.</summary>
		public static bool IsGifImage(byte[] bytes)
		{
			return bytes != null && bytes.Length >= 6 && bytes[0] == 'G' && bytes[1] == 'I' && bytes[2] == 'F';
		}

		/// <summary>
		/// Decodes the first frame. loopCount is the NETSCAPE2.0 loop count (0 = forever), or -1 when the file
		/// has none. Returns null when the bytes are not a readable GIF.
		/// </summary>
		public static List<GifTexture> GetTextureList(byte[] bytes, out int loopCount, out int width, out int height,
			FilterMode filterMode, TextureWrapMode wrapMode, bool debugLog)
		{
			loopCount = -1;
			width = 0;
			height = 0;
			if (!IsGifImage(bytes))
			{
				return null;
			}
			width = bytes[6] | (bytes[7] << 8);
			height = bytes[8] | (bytes[9] << 8);
			loopCount = FindLoopCount(bytes);

			var textures = new List<GifTexture>();
			try
			{
				using (var stream = new MemoryStream(bytes))
				{
					foreach (AnimatedFrameResult frame in ImageResult.AnimatedGifFramesFromStream(stream, ColorComponents.RedGreenBlueAlpha))
					{
						textures.Add(new GifTexture(ToTexture(frame, filterMode, wrapMode), frame.DelayInMs / 1000f));
						break;
					}
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("UniGif: could not decode the GIF: " + e.Message);
				return null;
			}
			if (debugLog)
			{
				Debug.Log("UniGif: " + width + "x" + height + ", loop count " + loopCount);
			}
			return textures;
		}

		private static Texture2D ToTexture(ImageResult frame, FilterMode filterMode, TextureWrapMode wrapMode)
		{
			var texture = new Texture2D(frame.Width, frame.Height, TextureFormat.RGBA32, false);
			texture.filterMode = filterMode;
			texture.wrapMode = wrapMode;
			// The decoder gives the top row first; a texture's row 0 is the bottom one.
			for (int y = 0; y < frame.Height; y++)
			{
				for (int x = 0; x < frame.Width; x++)
				{
					int i = (y * frame.Width + x) * 4;
					texture.SetPixel(x, frame.Height - 1 - y, new Color32(frame.Data[i], frame.Data[i + 1], frame.Data[i + 2], frame.Data[i + 3]));
				}
			}
			texture.Apply();
			return texture;
		}

		private static int FindLoopCount(byte[] bytes)
		{
			byte[] tag = System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0");
			for (int i = 0; i + tag.Length + 4 < bytes.Length; i++)
			{
				int j = 0;
				while (j < tag.Length && bytes[i + j] == tag[j])
				{
					j++;
				}
				if (j == tag.Length && bytes[i + j] == 3 && bytes[i + j + 1] == 1)
				{
					return bytes[i + j + 2] | (bytes[i + j + 3] << 8);
				}
			}
			return -1;
		}
	}
}
