#define FAKE_HI_SCORE
#define FAKE_FRIEND_LIST
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using EVDAFEN.JSON;

namespace EVDAFEN
{
    public sealed class FacebookScoresManager
    {

        private const string PersistentKey = "fbFriends";

        public class Entry
        {
            public string UserId;
            public string FullName;
            public int Score;
            public int PreviousScore;
			
			
	        private Texture2D _profilePicture;
		
	        public Entry()
	        {
	        }

			public event Action PortraitFetched;
	        public Texture2D ProfilePicture { 
				get {
					return _profilePicture;	
				}
				set{
					_profilePicture = value;
					if ( PortraitFetched != null )
					{
						PortraitFetched();	
					}
				}
			}
	

            public string GetFormattedName(tk2dTextMesh pMesh, float pMaxWidth)
            {
                string str = FullName;
                string[] parts = str.Split(' ');
                if (parts.Length >= 2)
                {
                str = parts[0];
                }
                bool shortened = false;
                while (str.Length > 3 && pMesh.GetStringLength(str) > pMaxWidth)
                {
                    if (shortened)
                    {
                    str = str.Substring(0, str.Length - 4) + "...";
                    }
                else 
                {
                str = str.Substring(0, str.Length - 1) + "...";
                    shortened = true;
                }
                }
                return str;
            }

            public void Serialize(SimpleJSerializer s)
            {
                s.Serialize("userId", ref UserId).Serialize("name", ref FullName).Serialize("score", ref Score);
            }
        }

        Entry _myself = null;
        
		List<Entry> _allEntries = new List<Entry>();
		Dictionary<string, Texture2D> _cachedProfilePictures = new Dictionary<string, Texture2D>();
		
		DateTime _lastRefreshedScores = DateTimeExtensions.UnixEpoch;

        private bool _downloadingProfilePictures = false;

        UnityEngine.Texture2D _defaultPortrait;

        public UnityEngine.Texture2D DefaultPortrait{
            get{
                if ( _defaultPortrait == null )
                {
                    _defaultPortrait = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Profiles/default", typeof(UnityEngine.Texture2D));
                }
                return _defaultPortrait;
            }
        }

		public bool HasEntries
		{
			get{
				return _allEntries.Count > 0;
			}
		}

		public IList<Entry> AllEntries {
			get {
				return _allEntries;
			}
		}
		
		public IList<Entry> EntriesByScore {
			get {
				List<Entry> list = new List<Entry>(AllEntries);
				list.Sort( delegate(Entry a, Entry b){return b.Score.CompareTo(a.Score); });
				return list;
			}
		}
		
		public IList<Entry> EntriesByScoreAscending {
			get {
				List<Entry> list = new List<Entry>(AllEntries);
				list.Sort( delegate(Entry a, Entry b){return a.Score.CompareTo(b.Score); });
				return list;
			}
		}

		public Entry MyEntry {
			get {
				return _myself;
			}
		}

        public event Action ScoresRefreshed;
		public event Action PortraitsFetched;

        private FacebookScoresManager()
        {
            LoadPersistent();
            
            if ( !FacebookManager.Instance.IsAvailable )
            {
                AddFakeScores();
            }
        }

        public void Initialize()
        {   
            qualeVex.ApplicationResumed += RefreshScores;
            FacebookManager.Instance.Authorized += delegate(bool pCanceled) {
                if ( !pCanceled )
                {
                    RefreshScores();
                }
            };
            FacebookManager.Instance.SessionEnded += ClearScores;
            
            if ( FacebookManager.Instance.HasBasicInformation )
            {
                RefreshScores();
            }
        }

		Entry AddEntry(Entry pEntry)
		{
			for ( int i=0; i < _allEntries.Count; ++i )
			{
				Entry entry = _allEntries[i];
				if ( entry.UserId == pEntry.UserId )
				{
					if ( entry.Score != pEntry.Score )
					{
						entry.PreviousScore = entry.Score;
						entry.Score = pEntry.Score;
                        Debug.Log(string.Format("Score has changed: {0} went from {1} to {2}", entry.FullName, entry.PreviousScore, entry.Score));
					}
					entry.FullName = pEntry.FullName;
					if(pEntry.ProfilePicture != null)
						entry.ProfilePicture = pEntry.ProfilePicture;
                    return entry;
				}
			}
			
			pEntry.PreviousScore = pEntry.Score;
			
			_allEntries.Add(pEntry);
            return pEntry;
		}
		
		void AddFakeScores()
		{
            Debug.Log("Populating Facebook score manager with fake scores");
#if FAKE_HI_SCORE
           
            // add ourselves with the highest floor score
            AddEntry( new Entry() { 
                FullName = "Harold", 
                Score =	PlayerProfileRegistry.Instance.ActiveProfile.Stats.HighestFloor.Value, 
                ProfilePicture = GetFakeProfilePicture("harold"),
                UserId = "0000000000"
            });        
#endif
            
            
#if FAKE_FRIEND_LIST
            AddEntry( new Entry() { 
                FullName = "Wild Wendy", 
                Score = 500, 
                UserId = "3333333333",
                ProfilePicture = GetFakeProfilePicture("wendy")
            }); 

            AddEntry( new Entry() { 
                FullName = "Rave Girl", 
                Score = 350,  
                UserId = "4444444444",
                ProfilePicture = GetFakeProfilePicture("ravegirl")
            });                
            AddEntry( new Entry() { 
                FullName = "Disco Dave", 
                Score = 100, 
                UserId = "2222222222",
                ProfilePicture = GetFakeProfilePicture("dave")
            });
			
            AddEntry( new Entry() { 
                FullName = "Jungle Jane", 
                Score = 50, 
                UserId = "5555555555",
                ProfilePicture = GetFakeProfilePicture("jane")
            });
#endif

            _myself = _allEntries[0];
			
			_lastRefreshedScores = DateTime.UtcNow;
            
            SavePersistent();
		}
        
        UnityEngine.Texture2D GetFakeProfilePicture(string name){
            return (UnityEngine.Texture2D)UnityEngine.Resources.Load("Profiles/" + name, typeof(UnityEngine.Texture2D));
        }
        
        public void RefreshScores()
        {
            Debug.Log("Refreshing scores");
            if ( !FacebookManager.Instance.HasBasicInformation )
            {
                AddFakeScores();
                if ( ScoresRefreshed != null ) {
                    ScoresRefreshed();
                }
                Debug.LogWarning("Facebook: Don't have basic information - can't fetch scores");
                return;
            }
			
			// limit how often we update scores
			if ( _allEntries.Count > 0)
			if ( ( DateTime.UtcNow - _lastRefreshedScores ).TotalMinutes < 0 )
			{
                if ( ScoresRefreshed != null )
                {
				    ScoresRefreshed();
                }
				return;	
			}
			_lastRefreshedScores = DateTime.UtcNow;

            FacebookManager.Instance.GraphGet( string.Format("{0}/scores", FacebookManager.Instance.ApplicationId), delegate(object pResult) {
                Hashtable htResult = pResult as Hashtable;
                if ( htResult != null )
                {
                    ArrayList scores = htResult["data"] as ArrayList;
                    if ( scores != null )
                    {
                        foreach( object score in scores )
                        {
                            LoadScore(score as Hashtable);
                        }
                    }
                    qualeVex.Instance.StartCoroutine(DownloadProfilePictures());
                    SavePersistent();
					
                    if ( ScoresRefreshed != null )
                    {
                        ScoresRefreshed();
                    }
                }
                else
                {
                    Debug.LogWarning("Facebook: Could not retrieve scores");
                }
            });
        }

        void LoadScore(Hashtable pData)
        {
            if ( pData == null )
            {
                Debug.LogError("Facebook: Invalid data");
                return;
            }

            Hashtable user = pData["user"] as Hashtable;
            if ( user == null )
            {
                Debug.LogError("Facebook: Missing user data");
                return;
            }

            Entry entry = new Entry() {
                UserId = (string)user["id"],
                FullName = (string)user["name"],
                Score = (int)(double)pData["score"],
            };

            entry = AddEntry(entry);

            if ( _myself == null && entry.UserId == FacebookManager.Instance.UserId )
            {
                Debug.Log("Facebook: Identified myself: I am " + entry.FullName);
                _myself = entry;
            }
        }

        public void SubmitScore(int pScore)
        {
            if ( !FacebookManager.Instance.HasBasicInformation )
            {
                Debug.Log("Adding fake scores again");
                AddFakeScores();
            }
            
            if ( !FacebookManager.Instance.HasPermission("publish_actions") )
            {
                Debug.LogWarning("Facebook: Can't submit highscores - not authorized");
                return;
            }
            
            if ( _myself == null )
            {
                Debug.LogWarning("Can't submit score now; users haven't been loaded");
                return;
            }

            if ( pScore < _myself.Score )
            {
                Debug.Log(string.Format("Score of {0} is not enough to break record of {1}", pScore, _myself.Score));
                return;
            }


            Debug.Log("Facebook: Submitting new score of " + pScore);
            _myself.PreviousScore = _myself.Score;
            _myself.Score = pScore;

            FacebookManager.Instance.GraphPost( _myself.UserId + "/scores", new Dictionary<string,object>() {
                {"score", _myself.Score.ToString() }
            });

            SavePersistent();
        }

        public void ForceSubmitScore(int pScore)
        {
            if ( _myself != null )
            {
                _myself.Score = -1;
            }
            SubmitScore(pScore);
        }

        public void ClearScores()
        {
            _allEntries.Clear();
            _myself = null;
            qualeVex.Storage.leaderboards.Delete(PersistentKey);
            qualeVex.Storage.leaderboards.Save();
        }
        
        private IEnumerator DownloadProfilePictures()
        {
            if (_downloadingProfilePictures)
            {
                yield break;
            }
            _downloadingProfilePictures = true;

            List<string> uidsToFetch = new List<string>();
            foreach(var entry in _allEntries)
            {
                if ( entry.ProfilePicture == null )
                {
                    uidsToFetch.Add(entry.UserId);
                }
            }

            foreach(var uid in uidsToFetch)
            {
                
                Texture2D texture = null;
				if ( _cachedProfilePictures.TryGetValue(uid, out texture) == false )
				{
		            string url = string.Format("http://graph.facebook.com/{0}/picture", uid);
	
		            Debug.Log("Fetching profile picture from " + url);
		            WWW www = new WWW(url);
		            yield return www;
	
		            if(www.textureNonReadable != null)
		            {
						CacheProfilePicture(uid, www.texture);
                        
						texture = www.texture;
		            }
		            else {
		                Debug.LogWarning("Couldn't download profile picture for " + uid);
		            }
				}

                // find next entry with same uid
                foreach( var entry in _allEntries )
                {
                    if ( entry.UserId == uid )
                    {
                         // load profile pic into entry
                        entry.ProfilePicture = texture;
                        Debug.Log("Loaded profile picture for " + uid + "/" + entry.FullName);
                        break;
                    }
                }
            }

            _downloadingProfilePictures = false;
            
            if(PortraitsFetched != null)
            {
                PortraitsFetched();	
            }
        }
        
		private void CacheProfilePicture(string pUserId, Texture2D pPicture)
		{
            _cachedProfilePictures[pUserId] = pPicture;
            File.WriteAllBytes( GetProfilePictureCachePath(pUserId), pPicture.EncodeToPNG());
		}
		
		private void LoadCachedProfilePictures()
		{
			foreach( var entry in _allEntries )
			{
				string path = GetProfilePictureCachePath( entry.UserId );
				if ( File.Exists(path) )
				{
					byte[] bytes = File.ReadAllBytes(path);
					if ( bytes != null )
					{
						Texture2D texture = new Texture2D( 8, 8 );
						texture.LoadImage( bytes );
						_cachedProfilePictures[entry.UserId] = texture;
                        entry.ProfilePicture = texture;
					}
				}
			}
		}
		
        private string GetProfilePictureCachePath(string pUserId)
        {
			return string.Format("{0}/facebook{1}.png", Application.temporaryCachePath, pUserId );
        }

        private void SavePersistent()
        {
            JValue jsonArr = JValue.EmptyArray;
            foreach( var entry in _allEntries )
            {
                SimpleJSerializer j = new SimpleJSerializer(JValue.EmptyObject, SimpleJSerializer.SerializationMode.SerializeToJSON);
                entry.Serialize(j);
                jsonArr.Add(j.Object);
            }
			
            string authToken = jsonArr.Encode();

            qualeVex.Storage.leaderboards.Set(PersistentKey, authToken);
        }        

        private void LoadPersistent()
        {
            _allEntries.Clear();
            string json = qualeVex.Storage.leaderboards.GetString(PersistentKey);
            
            if ( !string.IsNullOrEmpty(json) )
            {
                JValue jsonArr = JValue.Decode(json);

                foreach( JValue jsonVal in jsonArr )
                {
                    Entry entry = new Entry();
                    entry.Serialize( new SimpleJSerializer(jsonVal, SimpleJSerializer.SerializationMode.SerializeFromJSON) );
                    entry = AddEntry(entry);
                }
            }
			
			LoadCachedProfilePictures();
            
            Debug.Log( string.Format("Loaded {0} FB friends from disk", _allEntries.Count) );
        }

		static FacebookScoresManager _instance;
		
		public static FacebookScoresManager Instance
		{
			get {
				if ( _instance == null ) {
					_instance = new FacebookScoresManager();
				}
				return _instance;
			}
		}
    }
} 
