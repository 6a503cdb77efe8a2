/*
 * Keeps a list of cross-promotions loaded from JSON, fetched from a URL or restored from
 * persistent storage under the key "crosspromo". Each promo needs an image, taken from a file
 * cache if it is under three days old or otherwise downloaded, and promos whose image download
 * fails are never added. Every full JSON load and every finished image download removes expired
 * promos and rewrites the stored JSON. GetRandomPromo picks a promo with probability proportional
 * to its Weight.
 */
using System.Collections.Generic;
using EVDAFEN.JSON;

using System;
using System.IO;
using UnityEngine;

namespace EVDAFEN
{
	public class CrossPromotionManager
	{
		
		private static CrossPromotionManager _instance;

		/// <summary>
		/// Lazily created singleton; the first access restores the cached promos from storage.
		/// </summary>
		public static CrossPromotionManager Instance
		{
			get {
				if ( _instance == null ) {
					_instance = new CrossPromotionManager();
				}
				return _instance;
			}
		}
		
		private CrossPromotionManager()
		{
			LoadPromosFromCache();
		}
		
		private void SavePromosToCache()
		{
			JValue jsonArr = JValue.EmptyArray;
			foreach (var promo in _activePromos)
			{
				JValue obj = JValue.EmptyObject;
				promo.Serialize(new SimpleJSerializer(obj, SimpleJSerializer.SerializationMode.SerializeToJSON));
				jsonArr.Add(obj);
			}
			
			// The list is stored as one JSON array string; Save flushes it to persistent storage.
			qualeVex.Storage.persistent.Set( "crosspromo", jsonArr.Encode() );
			qualeVex.Storage.persistent.Save();
		}
		
		
        private void LoadPromosFromCache()
        {
            if (qualeVex.Storage.persistent.Has("crosspromo"))
            {
			    LoadPromosFromJSON( qualeVex.Storage.persistent.GetString("crosspromo") );
            }
        }
		

		
		List<Promo> _activePromos = new List<Promo>();
		
		public void LoadPromosFromURL( string pURL )
		{
			// With no network nothing is requested and the current promos stay as they are.
			if ( Application.internetReachability == NetworkReachability.NotReachable )
			{
				return;
			}
			
			WWWUtility.OpenURL(pURL, delegate(bool pOk, WWW pWWW) {
				// The callback ignores failed requests and empty bodies, so a bad fetch never
				// clears the list.
				if ( pOk && !string.IsNullOrEmpty(pWWW.text) )
				{
					LoadPromosFromJSON( pWWW.text );
				}
			});
		}
		
		public void ClearPromos()
		{
			_activePromos.Clear();
		}
		
		public void LoadPromosFromJSON( string pJsonString )
		{
			LoadPromosFromJSON( JValue.Decode(pJsonString) );
		}
		
		public void LoadPromosFromJSON( JValue pJson )
		{
			if ( !pJson.IsArray )
			{
				Debug.LogError("CrossPromotionManager: Invalid JSON");
				return;
			}
			
			// Replaces the whole list. Promos still waiting on an image download are added by
			// their callbacks, which run the expiry filter again before caching.
			_activePromos.Clear();
			
			foreach( JValue promoJson in pJson )
			{
				if ( promoJson.IsObject )
				{
					Promo newPromo = new Promo();
					newPromo.Serialize( new SimpleJSerializer(promoJson, SimpleJSerializer.SerializationMode.SerializeFromJSON) );
					LoadPromo( newPromo );
				}
				else
				{
					Debug.LogError("CrossPromotionManager: Got unexpected non-object: " + promoJson.ToString());
					// A non-object element stops the loop, so every element after it is skipped,
					// while promos already read are still kept and cached.
					break;
				}
			}
			
			
			RemoveExpiredPromos();
			SavePromosToCache();
		}
		
		public void LoadPromo( Promo pPromo )
		{
			// Promos without an Id are dropped, since AddPromo and the image cache path both
			// depend on it.
			if ( string.IsNullOrEmpty(pPromo.Id) )
			{
				Debug.LogError("CrossPromotionManager: Promo has no id and can't be loaded");
				return;
			}
			
			pPromo.Image = GetCachedImage( pPromo );
			if ( pPromo.Image != null )
			{
				AddPromo(pPromo);
				return;
			}	
			
			// The promo is added only after its image arrives; on failure it is logged and never
			// added.
			if ( !string.IsNullOrEmpty(pPromo.ImageURL) )
			{
				WWWUtility.OpenURL( pPromo.ImageURL, delegate(bool pOk, WWW pWWW){
					if ( pOk )
					{
						pPromo.Image = pWWW.texture;
						SaveCachedImage(pPromo);
						AddPromo(pPromo);
						RemoveExpiredPromos();
						SavePromosToCache();
						return;
					}
					else
					{
						Debug.LogError("Failed to load image");
					}
				});
			}
			else
			{
				// With neither a cached image nor an ImageURL, the promo is added without an
				// image.
				AddPromo(pPromo);
			}
		}
		
		void AddPromo( Promo pPromo )
		{
			// Matching by Id replaces the old entry in place, keeping its position in the list.
			for( int i=0; i<_activePromos.Count; ++i )
			{
				if ( _activePromos[i].Id == pPromo.Id )
				{
					_activePromos[i] = pPromo;
					return;
				}
			}
			_activePromos.Add(pPromo);
		}
		
		public Promo GetRandomPromo()
		{
			// Worked example: weights 1 and 3 give sum 4; Random.value 0.625 gives val 2.5, which
			// becomes 1.5 after the first promo and -1.5 after the second, so the second is
			// returned. An empty list gives sum 0 and returns null.
			float sum = 0;
			foreach( Promo promo in _activePromos )
			{
				sum += promo.Weight;	
			}
			
			float val = UnityEngine.Random.value * sum;
			foreach( Promo promo in _activePromos )
			{
				val -= promo.Weight;
				if ( val <= 0 )
				{
					return promo;
				}
			}
			
			return null;
		}
		
		
		void RemoveExpiredPromos()
		{
			DateTime now = DateTime.UtcNow;
			
			int i = 0;
			while ( i < _activePromos.Count )
			{
				if (_activePromos[i].EndTime < now )
				{
					_activePromos.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}
		
		Texture2D GetCachedImage( Promo pPromo )
		{
			string path = pPromo.ImageCachePath;
			// The cached image is used only if the file exists and was last written within the
			// past three days by local time; an empty file falls through to a fresh download.
			if ( path != null && File.Exists(path) && File.GetLastWriteTime(path) >= DateTime.Now - TimeSpan.FromDays(3) )
			{
				byte[] data = File.ReadAllBytes( path );
				if ( data.Length > 0 )
				{
					// The 8x8 size is only a starting size; LoadImage resizes the texture to the
					// decoded image.
					Texture2D tex = new Texture2D( 8, 8);
					tex.LoadImage( data );
					return tex;
				}
			}
			
			return null;
		}
		
		void SaveCachedImage( Promo pPromo )
		{
			if ( pPromo == null || pPromo.Image == null )
			{
				return;
			}
			
			string path = pPromo.ImageCachePath;
			if ( path == null )
			{
				Debug.LogError("CrossPromotionManager: Promo id does not map to a cache file: " + pPromo.Id);
				return;
			}
			
			File.WriteAllBytes( path, pPromo.Image.EncodeToPNG() );
			Debug.Log("Saved promo image at " + path );
		}
		public class Promo
		{
			public string Id;
			public DateTime StartTime;
			public DateTime EndTime;
			public string Text;
			public string LinkURL;
			public float Weight;
			
			public string ImageURL;
			public string Param;
			public Texture2D Image;
			
			
			/// <summary>
			/// A new promo has weight 1, a start time at the Unix epoch and a fixed far-off end
			/// time, used when the JSON omits those keys.
			/// </summary>
			public Promo() {
				StartTime = DateTimeExtensions.UnixEpoch;
				EndTime = new DateTime(2037, 1, 1);
				Weight = 1.0f;
			}
			
			/// <summary>
			/// The same chain reads or writes the fields, depending on the serializer's mode.
			/// </summary>
			public void Serialize( SimpleJSerializer s ) 
			{
	            s.Serialize ("id", ref Id)
	            .Serialize ("startTime", ref StartTime)
	            .Serialize ("endTime", ref EndTime)
	            .Serialize ("text", ref Text)
	            .Serialize ("linkUrl", ref LinkURL)
	            .Serialize ("imageUrl", ref ImageURL)
	            .Serialize ("param", ref Param)
	            .Serialize ("weight", ref Weight);

			}
			
			public string ImageCachePath
			{
				get{
					string cacheDir = Application.temporaryCachePath;
					// Falls back to the current directory when Unity reports no temporary cache
					// path.
					string baseDir = Path.GetFullPath( string.IsNullOrEmpty(cacheDir) ? "." : cacheDir );
					string path = Path.GetFullPath( Path.Combine( baseDir, "crosspromo-" + Id + ".png") );
					string prefix = baseDir.EndsWith( Path.DirectorySeparatorChar.ToString() ) ? baseDir : baseDir + Path.DirectorySeparatorChar;
					// Returns null if the resolved file lies outside the cache directory, for
					// example when Id contains "../"; with Id "abc" the path is
					// "<cache>/crosspromo-abc.png".
					if ( !path.StartsWith( prefix, StringComparison.Ordinal ) )
					{
						return null;
					}
					return path;
				}
			}

		}

	}
}
