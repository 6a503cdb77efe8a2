using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace EVDAFEN
{	
	/// <summary>
	/// Simple wrapper for saving and loading various variables to/from PlayerPrefs
    /// It includes security measures in the form of hashing to make it harder to alter saved data
	/// </summary>
	public class PersistentStorage
	{
        private string _storageKey;
        private bool _keepBetweenSessions;
        private Dictionary<string, string> _variables;
		
		/// <summary>
        /// Create a new persistent stoage, which by default will not save between sessions
		/// </summary>
		/// <param name='pStorageKey'>Unique key for the storage. This will be part of the key for each value.</param>
		public PersistentStorage(string pStorageKey) : this(pStorageKey, false)
		{
		}

        private string secretKey = "YOUR_SECRET_KEY";
		
		/// <summary>
		/// Create a new persistent storage.
		/// </summary>
		/// <param name='pStorageKey'>Unique key for the storage. This will be part of the key for each value.</param>
        /// <param name='pKeepBetweenSessions'>Whether to keep the data between sessions, i.e. in PlayerPrefs</param>
		public PersistentStorage(string pStorageKey, bool pKeepBetweenSessions)
		{
            if(secretKey == "secret")
            {
                Debug.LogWarning("Please change the secret key for the persistent storage system (see PersistentStorage.cs)!");
            }
			
            _storageKey = pStorageKey;
            _keepBetweenSessions = pKeepBetweenSessions;
            _variables = new Dictionary<string, string>();
							
            Load();
            
            qualeVex.ApplicationPausedOrResumed += OnApplicationPause;
#if !NETFX_CORE
            qualeVex.ApplicationQuit += OnApplicationQuit;
#endif
		}
		
		/// <summary>
		/// The key used for storing variables.
		/// </summary>
		/// <value>The storage key.</value>
		public string StorageKey
		{
			get { return _storageKey; }
		}
		
		/// <summary>
		/// Checks whether the storage has a variable.
		/// </summary>
		/// <returns>True if variable is set.</returns>
		/// <param name="id">Identifier of the variable.</param>
		public bool Has(string id)
		{
			return _variables.ContainsKey(id);
		}
		
		/// <summary>
		/// Sets variable value.
		/// </summary>
		/// <param name="id">Identifier of variable.</param>
		/// <param name="value">Value of variable.</param>
        /// <param name="overwrite">Whether to overwrite the value or not.</param>
		public void Set(string id, object value, bool overwrite)
        {
            if(!Has(id) || overwrite)
            {
                _variables[id] = value.ToString();
            }
            
            if(_keepBetweenSessions)
            {
                SaveValue(id);
            }
        }
        //Always overrite values
        public void Set(string id, object value)
        {
            Set(id, value, true);
        }
				
		/// <summary>
		/// Gets the variable as a string.
		/// </summary>
		/// <returns>Variable as a string.</returns>
		/// <param name="id">Identifier of the variable.</param>
		public string GetString(string id)
		{
			if(Has (id))
				return _variables[id];
			else
				return string.Empty;
		}
		
		/// <summary>
		/// Gets the variable as an int.
		/// </summary>
		/// <returns>Variable as int or 0 if not found.</returns>
		/// <param name="id">Identifier of the variable.</param>
		public int GetInt(string id)
		{
			string val = GetString(id);
			if(string.IsNullOrEmpty(val))
				return 0;
			return int.Parse(val);
		}
		
		/// <summary>
		/// Gets the variable as a float.
		/// </summary>
		/// <returns>Variable as float of 0 if not found.</returns>
		/// <param name="id">Identifier of the variable.</param>
		public float GetFloat(string id)
		{
			string val = GetString(id);
			if(string.IsNullOrEmpty(val))
				return 0f;
			return float.Parse(val);
	    }
		
		/// <summary>
		/// Gets the variable as a boolean.
		/// </summary>
		/// <returns>Variable as a boolean or 'false' if not found.</returns>
		/// <param name="id">Identifier of the variable.</param>
		public bool GetBool(string id)
		{
			return GetString(id).ToLower() == "true";
		}
		
		public void Delete()
		{
            if(_keepBetweenSessions)
            {
                foreach(KeyValuePair<string, string> pair in _variables)
                {
					PlayerPrefs.DeleteKey(GetSaveKey(pair.Key));
                }
            }
						
			_variables = new Dictionary<string, string>();
		}
		
		public void Delete(string id)
		{
			if(!Has(id))
			{
				return;
			}
			
            if(_keepBetweenSessions)
            {
				PlayerPrefs.DeleteKey(GetSaveKey(id));
            }
			
			_variables.Remove(id);
		}
		
		public void Save()
		{
			if(!_keepBetweenSessions)
				return;
			
			string allKeys = string.Empty;
			
			foreach(KeyValuePair<string, string> pair in _variables)
			{
				SaveValue(pair.Key);
				allKeys += pair.Key + "%";
			}
			
			PlayerPrefs.SetString("_fps_allkeys_" + _storageKey, allKeys);
		}
		
		private void SaveValue(string pKey)
		{
			string strippedKey = string.Format("{0}{1}{2}", secretKey, pKey, _variables[pKey]);
            string hash = Quaravel.Crypto.MD5(strippedKey);
            PlayerPrefs.SetString (GetSaveKey(pKey), hash + "|" + _variables[pKey]);
		}
				
        // Read from PlayerPrefs
		private void Load()
		{
			if(!_keepBetweenSessions)
				return;
			
			string allKey = "_fps_allkeys_" + _storageKey;
			
			if(PlayerPrefs.HasKey(allKey))
			{
				string allKeys = PlayerPrefs.GetString(allKey);
								
				string[] split = allKeys.Split('%');
				foreach(string key in split)
				{
					if(PlayerPrefs.HasKey(GetSaveKey(key)))
					{
						//Test hash integrety
						string val = PlayerPrefs.GetString(GetSaveKey(key));
						string savedHash;
						string savedValue;
                        string generatedHash;
						string FUBARhash;		//Keeps users who used old encoding
						                        //i.e. hash per byte = %02x,
												//instead of per int = %x.
						
						if(val.IndexOf('|') > 0)
						{
							savedHash = val.Substring(0, val.IndexOf('|'));
							savedValue = val.Substring(val.IndexOf('|') + 1);
							
							// Get hash of the value
		                    string strippedKey = string.Format("{0}{1}{2}", secretKey, key, savedValue);
    		                generatedHash = Quaravel.Crypto.MD5(strippedKey);
							FUBARhash = FUBARLegacyHexString(Quaravel.Crypto.MD5Bytes(strippedKey));
						}
						else

        					// In case we don't have a hash
						{
							savedHash = string.Empty;
							FUBARhash = string.Empty;
                            generatedHash = string.Empty;
							savedValue = val;
						}
						
                        // Compare to our saved hash
                        if(generatedHash == savedHash)
                        {
                            _variables.Add(key, savedValue);
                        }
						else if(FUBARhash == savedHash)
						{
							_variables.Add(key, savedValue);
						}
                        else
                        {
                            Debug.LogWarning("Saved and generated hash did not match for: " + key + ". Could be the result of cheat");
                        }
					}
				}
			}
		}

        /// <summary>
		/// [FUBAR alert!] Used to retrieve hash values stored as hex bytes before we switched 
        /// to ints.
        /// </summary>
        private static string FUBARLegacyHexString(byte[] pBytes)
        {
            char[] hex = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 
				                     'a', 'b', 'c', 'd', 'e', 'f'};
            
            StringBuilder builder = new StringBuilder(pBytes.Length * 2);
            foreach(byte b in pBytes)
            {
                builder.Append('0');
                builder.Append(hex[(b & 0xf)]);
            }
            
            return builder.ToString();
        }
				
        /// <summary>
        /// Used when working directly with PlayerPrefs outside setting and getting values to 
        /// make sure we're within this scope.
        /// </summary>
		private string GetSaveKey(string id)
		{
			return "fps_" + _storageKey + "_" + id;
		}
		
		public Dictionary<string, string> GetAll()
		{
			return _variables;
		}
				
		private void OnApplicationPause(bool isPaused)
		{
			if(isPaused)
	            Save();
		}

        private void OnApplicationQuit()
        {
            Save();
        }
	}
}
