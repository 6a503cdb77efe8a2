/*
 * Keeps named key-value stores in memory and persists each one as a single PlayerPrefs string.
 * GetInstance caches one instance per id; construction loads any saved data and, outside edit
 * mode, hooks Save onto the Timer pause and quit callbacks. Setters mark the store dirty. Save
 * then writes the entries after a magic-byte marker, prefixes an MD5 hash of that body, scrambles
 * the bytes and Base64-encodes them. Load reverses these steps and leaves the store empty when the
 * length, hash or marker check fails.
 */
using System.Collections.Generic;
using System.IO;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
	// An instance of this class is a key-value store which can be filled with data
	// and then written in full to platform persistent storage.
	// So far the store has supported basic data types (string, int, float, bool)
	// as well as arbitrary byte arrays. This list can easily be extended
	// if needed.

	internal class PersistentStore
	{
		//  Total size limit for iOS is 1 MB encoded data, stored as a String in NSUserDefaults (http://developer.apple.com/iphone/library/documentation/cocoa/reference/foundation/Classes/NSUserDefaults_Class/Reference/Reference.html#//apple_ref/occ/clm/NSUserDefaults/setValue:forKey:)
		//  Desktop size is unlimited (backed by single .xml config file)

		private static readonly byte[] ScrambleKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		/// <summary>
		/// Written right after the hash and compared again on Load; a mismatch is reported as
		/// corruption.
		/// </summary>
		private static readonly byte[] MagicBytes = { 0x24, 0x68 };

		/// <summary>
		/// Shared by GetInstance, so every caller asking for the same id gets the same instance and
		/// sees its unsaved changes.
		/// </summary>
		private static Dictionary<string, PersistentStore> _cachedStores = new Dictionary<string, PersistentStore>();

		/// <summary>
		/// One tag byte precedes each serialized value; renumbering these would make previously
		/// saved data be read as the wrong type.
		/// </summary>
		private enum StoreValueType : byte
		{
			String = 1,
			Integer,
			Float,
			Bool,
			Bytes
		}

		private string _storeId;
		/// <summary>
		/// Set by every mutating method and cleared only by Save; Load leaves it unchanged.
		/// </summary>
		private bool _isDirty;
		private Dictionary<string, object> _values = new Dictionary<string, object>();

		private PersistentStore(string pStoreId)
		{
			_storeId = pStoreId;
			Load();

			// Hooks are attached in built players and in play mode, but not while the editor is
			// only editing.
			if (!Application.isEditor || Application.isPlaying)
			{
				// Each += reads the surrogate's delegate through Timer, combines it with Save and
				// writes it back, so existing handlers are kept.
				Timer.ApplicationPaused += Save;
				Timer.ApplicationQuit += Save;
			}
		}

		private string PlayerPrefsKey
		{
			get { return "Quaravel." + _storeId; }
		}

		public bool IsEmpty
		{
			get { return KeyCount == 0; }
		}

		public int KeyCount
		{
			get { return _values.Count; }
		}

		/// <summary>
		/// The first request for an id constructs the store and loads it. Later requests return the
		/// cached instance without reloading.
		/// </summary>
		public static PersistentStore GetInstance(string pId)
		{
			PersistentStore store;

			if (!_cachedStores.TryGetValue(pId, out store))
			{
				store = new PersistentStore(pId);
				_cachedStores.Add(pId, store);
			}

			return store;
		}

		// use this functio after a platform switch in the editor to clear out stores cached for the editor platform.
		public static void ClearCache()
		{
			// After this, the next GetInstance call for an id builds a new instance and reloads it
			// from PlayerPrefs.
			_cachedStores.Clear();
		}

		public void Save()
		{
			// Nothing is written unless a mutation happened since the last save.
			if (!_isDirty)
			{
				return;
			}
			_isDirty = false;

			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					// we will write the MD5 hash as the prefix once we have computed it.
					// This is why we skip the first 16 bytes.
					writer.Seek(16, SeekOrigin.Begin);

					writer.Write(MagicBytes);
					this.SaveTo(writer);
					// GetBuffer can be longer than the written data, so the offset and length
					// limit the hash to bytes 16 through Length: the magic bytes plus the entries.
					byte[] hash = Crypto.MD5Bytes(stream.GetBuffer(), pOffset: 16, pLength: (int)stream.Length - 16); // we calculate the hash after the magic bytes.
					stream.Seek(0, SeekOrigin.Begin);
					// MD5 yields 16 bytes, exactly filling the zero gap left by the initial seek,
					// so the stream length is unchanged.
					writer.Write(hash); // now we write the preceding hash.
				}

				// Layout is a 16-byte hash, 2 magic bytes, a 4-byte entry count, then the entries;
				// an empty store produces 22 bytes.
				var data = stream.ToArray();
				Scramble(data);
				SaveToNativeStorage(PlayerPrefsKey, data);
			}
		}

		/// <summary>
		/// Replaces all entries with those of pOtherStore. Values are assigned by reference, so
		/// byte arrays end up shared between both stores. The store is marked dirty but not saved.
		/// </summary>
		public void CopyFrom(PersistentStore pOtherStore)
		{
			this._values.Clear();
			foreach (var p in pOtherStore._values)
			{
				this._values[p.Key] = p.Value;
			}

			this._isDirty = true;
		}

		public void Load()
		{
			// Clearing first means any failed check below leaves the store empty rather than
			// half-loaded.
			_values.Clear();

			const string LogNamePrefix = "Pstore ";
			byte[] data = LoadFromNativeStorage(PlayerPrefsKey);
			if (data != null)
			{
				// 22 bytes is what Save produces for an empty store, so anything shorter cannot be
				// valid.
				if (data.Length < 16 + 6)
				{	// 16: md5, 6: masic bytes and entry length prefix.
					Debug.LogError("Stream too short: " + LogNamePrefix + _storeId + " is corrupted");
					return;
				}

				// Unscrambled in place before reading, because the hash and marker are checked on
				// the plain bytes.
				Unscramble(data);
				using (MemoryStream stream = new MemoryStream(data))
				using (BinaryReader reader = new BinaryReader(stream))
				{
					byte[] hash = reader.ReadBytes(16);
					// This hashes the same range Save hashed: everything after the stored 16-byte
					// hash.
					byte[] computedHash = Crypto.MD5Bytes(data, pOffset: 16, pLength: (int)stream.Length - 16);

					if (!ArrayEquals(hash, computedHash))
					{
						Debug.LogError("MD5 mismatch: " + LogNamePrefix + _storeId + " is corrupted");
						return;
					}

					byte[] readMagicBytes = reader.ReadBytes(MagicBytes.Length);
					if (!ArrayEquals(readMagicBytes, MagicBytes))
					{
						Debug.LogError("Magic byte mismatch: " + LogNamePrefix + _storeId + " is corrupted");
						return;
					}

					// Reached only when both the hash and the marker match.
					LoadFrom(reader);
				}
			}
		}

		/// <summary>
		/// Returns false as soon as the lengths differ or any byte differs.
		/// </summary>
		private static bool ArrayEquals(byte[] left, byte[] right)
		{
			if (left.Length != right.Length)
			{
				return false;
			}
			for (int i = 0; i < left.Length; ++i)
			{
				if (left[i] != right[i])
				{
					return false;
				}
			}
			return true;
		}

		private void SaveTo(BinaryWriter pWriter)
		{
			// The entry count comes first so LoadFrom knows how many key, tag and value records to
			// read.
			pWriter.Write(_values.Count);

			foreach (KeyValuePair<string, object> p in _values)
			{
				// BinaryWriter writes strings with a length prefix, which ReadString in LoadFrom
				// expects.
				pWriter.Write(p.Key);

				if (p.Value is string)
				{
					pWriter.Write((byte)StoreValueType.String);
					pWriter.Write((string)p.Value);
				}
				else if (p.Value is int)
				{
					pWriter.Write((byte)StoreValueType.Integer);
					pWriter.Write((int)p.Value);
				}
				else if (p.Value is float)
				{
					pWriter.Write((byte)StoreValueType.Float);
					pWriter.Write((float)p.Value);
				}
				else if (p.Value is bool)
				{
					pWriter.Write((byte)StoreValueType.Bool);
					pWriter.Write((bool)p.Value);
				}
				else if (p.Value is byte[])
				{
					byte[] bytes = (byte[])p.Value;
					pWriter.Write((byte)StoreValueType.Bytes);
					// Byte arrays carry their own Int32 length because BinaryWriter.Write(byte[])
					// writes no prefix.
					pWriter.Write(bytes.Length);
					pWriter.Write(bytes);
				}
			}
		}

		private void LoadFrom(BinaryReader pReader)
		{
			// Load magic bytes somewhere else!

			int entryCount = pReader.ReadInt32();
			while (entryCount-- > 0)
			{
				string key = pReader.ReadString();
				object val = null;

				// The tag read here selects the reader call that decodes the value, mirroring the
				// branch order in SaveTo.
				StoreValueType entryType = (StoreValueType)pReader.ReadByte();

				if (entryType == StoreValueType.String)
				{
					val = pReader.ReadString();
				}
				else if (entryType == StoreValueType.Integer)
				{
					val = pReader.ReadInt32();
				}
				else if (entryType == StoreValueType.Float)
				{
					val = pReader.ReadSingle();
				}
				else if (entryType == StoreValueType.Bool)
				{
					val = pReader.ReadBoolean();
				}
				else if (entryType == StoreValueType.Bytes)
				{
					int length = pReader.ReadInt32();
					val = pReader.ReadBytes(length);
				}

				// Add is used on a dictionary that Load has just cleared; a repeated key in the
				// data would throw ArgumentException.
				_values.Add(key, val);
			}
		}

		/// <summary>
		/// Each byte is XORed with the already-scrambled byte before it and with a key byte that
		/// cycles every 8 positions. The first byte uses the low 8 bits of the array length in
		/// place of a previous byte.
		/// </summary>
		private void Scramble(byte[] pData)
		{
			pData[0] ^= (byte)((pData.Length & 0xff) ^ ScrambleKey[0]);
			for (int i = 1; i < pData.Length; i++)
			{
				pData[i] ^= (byte)(pData[i - 1] ^ ScrambleKey[i % ScrambleKey.Length]);
			}
		}

		private void Unscramble(byte[] pData)
		{
			// Runs backwards so that pData[i - 1] still holds the scrambled value Scramble used
			// for byte i. For two bytes a and b, Scramble gives a' = a^L^k0 and b' = b^a'^k1; here
			// b = b'^a'^k1 is restored first, then a = a'^L^k0.
			for (int i = pData.Length - 1; i >= 1; i--)
			{
				pData[i] ^= (byte)(pData[i - 1] ^ ScrambleKey[i % ScrambleKey.Length]);
			}
			pData[0] ^= (byte)((pData.Length & 0xff) ^ ScrambleKey[0]);
		}

		public void Clear()
		{
			_values.Clear();
			_isDirty = true;
		}

		public bool Has(string pKey)
		{
			return _values.ContainsKey(pKey);
		}

		/// <summary>
		/// Returns null when the key is absent.
		/// </summary>
		public object Get(string pKey)
		{
			object val;
			_values.TryGetValue(pKey, out val);
			return val;
		}

		public string GetString(string pKey)
		{
			object val = Get(pKey);
			// A missing key and a value of another type both give an empty string.
			return val as string ?? string.Empty;
		}

		public int GetInt(string pKey)
		{
			object val = Get(pKey);
			// There is no conversion between types: a float stored under the key yields 0 here.
			return (val is int) ? (int)val : 0;
		}

		public float GetFloat(string pKey)
		{
			object val = Get(pKey);
			return (val is float) ? (float)val : 0;
		}

		public bool GetBool(string pKey)
		{
			object val = Get(pKey);
			return (val is bool) ? (bool)val : false;
		}

		/// <summary>
		/// Returns null when the string is absent or empty; otherwise returns whatever JValue.Parse
		/// returns for the stored text.
		/// </summary>
		public JValue GetJson(string pKey)
		{
			string val = GetString(pKey);
			if (!string.IsNullOrEmpty(val))
			{
				return JValue.Parse(val);
			}
			return null;
		}

		public byte[] GetBytes(string pKey)
		{
			object val = Get(pKey);
			return (val is byte[]) ? (byte[])val : null;
		}

		public void Set(string pKey, string pValue)
		{
			_values[pKey] = pValue;
			_isDirty = true;
		}

		public void Set(string pKey, int pValue)
		{
			_values[pKey] = pValue;
			_isDirty = true;
		}

		public void Set(string pKey, float pValue)
		{
			_values[pKey] = pValue;
			_isDirty = true;
		}

		public void Set(string pKey, bool pValue)
		{
			_values[pKey] = pValue;
			_isDirty = true;
		}

		public void Set(string pKey, byte[] pValue)
		{
			_values[pKey] = pValue;
			_isDirty = true;
		}

		/// <summary>
		/// Stored as compact JSON text, so Has, Get and GetString see a string and GetJson parses
		/// it back.
		/// </summary>
		public void Set(string pKey, JValue pValue)
		{
			Set(pKey, pValue.Format(JValue.FormatMode.Compact));
			_isDirty = true;
		}

		/// <summary>
		/// Marks the store dirty even if the key was absent.
		/// </summary>
		public void Delete(string pKey)
		{
			_values.Remove(pKey);
			_isDirty = true;
		}

		public IEnumerable<string> Keys
		{
			get { return _values.Keys; }
		}

		/// <summary>
		/// Returns null when the key is missing or holds an empty string, which Load treats as no
		/// saved data.
		/// </summary>
		private static byte[] LoadFromNativeStorage(string pKey)
		{
			if (PlayerPrefs.HasKey(pKey))
			{
				string data = PlayerPrefs.GetString(pKey);
				if (!string.IsNullOrEmpty(data))
				{
					return data.Base64Decode();
				}
			}
			return null;
		}

		private static void SaveToNativeStorage(string pKey, byte[] pData)
		{
			// PlayerPrefs.Save writes to disk immediately instead of waiting for Unity's own save.
			PlayerPrefs.SetString(pKey, pData.Base64Encode());
			PlayerPrefs.Save();
		}
	}
}
