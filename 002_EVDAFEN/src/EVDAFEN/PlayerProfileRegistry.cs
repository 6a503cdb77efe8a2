/*
 * Lazily created singleton that owns the active PlayerProfile and stores it as JSON under the
 * "player" key of the "Player" persistent store. Construction loads any saved string, writes the
 * profile straight back, and subscribes to Timer.ApplicationPaused so every pause saves again.
 */
using System;
using UnityEngine;
using Quaravel;

namespace EVDAFEN
{
    public class PlayerProfileRegistry
    {
        #region Fields & Properties

        private const string STORE_ID = "Player";

        private PlayerProfile mActiveProfile;
        public PlayerProfile ActiveProfile { get { return mActiveProfile; } }

        #endregion

        #region Static Functions

        private static PlayerProfileRegistry _instance;

        public static PlayerProfileRegistry Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayerProfileRegistry();
                }
                return _instance;
            }
        }

        #endregion

        private PlayerProfileRegistry()
        {
            mActiveProfile = new PlayerProfile{Name = "Harold"};
			
            // A null or empty saved string skips loading and keeps the defaults set above.
            if (!string.IsNullOrEmpty(PersistentStore.GetInstance(STORE_ID).GetString("player")))
            {
                string playerProfileJsonData = PersistentStore.GetInstance(STORE_ID).GetString("player");
                try
                {
                    var jValue = EVDAFEN.JSON.JValue.Decode(playerProfileJsonData);
                    // Decoding or load errors are only logged; construction carries on and the
                    // save below writes whatever the profile now holds.
                    mActiveProfile.Serialize(new SimpleJSerializer(jValue, SimpleJSerializer.SerializationMode.SerializeFromJSON));
                }
                catch (Exception ex) { Debug.LogError("Failed to load player profile: " + ex.Message); }
            }
            SaveProfiles();

            Timer.ApplicationPaused += OnApplicationPause;
        }

        private void OnApplicationPause()
        {
            SaveProfiles();
        }

        public void SaveProfiles()
        {
            // save player profile to persistent store as serialized JSON
            var jValue = EVDAFEN.JSON.JValue.EmptyObject;
            // Serializes into a fresh empty object, encodes it verbose, then flushes both the
            // persistent store and PlayerPrefs to disk.
            mActiveProfile.Serialize(new SimpleJSerializer(jValue, SimpleJSerializer.SerializationMode.SerializeToJSON));
            string jsonString = jValue.Encode(EVDAFEN.JSON.JValue.EncodeMode.Verbose);
            PersistentStore.GetInstance(STORE_ID).Set("player", jsonString);
            PersistentStore.GetInstance(STORE_ID).Save();
            PlayerPrefs.Save();
        }
    }
}
