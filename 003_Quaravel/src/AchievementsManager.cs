using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaravel
{
/// <summary>
/// Keeps two id sets, persisted as ';'-separated strings. "Awarded" holds everything known as
/// earned, locally or remotely. "Unsynced" holds awards not yet confirmed by the server. Every
/// unsynced id is also added to awarded when it is awarded.
/// </summary>
public class AchievementsManager
	{
		private const string UnsyncedStoreKey = "UnsyncedAchievements";
		private const string AwardedStoreKey = "AwardedAchievements";
		private const float TimeBetweenSyncRetries = 60;

		private HashSet<int> _unsyncedAchievements = new HashSet<int>();
		private HashSet<int> _awardedAchievements = new HashSet<int>();
		private Cache<AchievementInfo, int> _achievementInformations = new Cache<AchievementInfo, int>();

		private Connect _connect;
		/// <summary>
		/// This starts out already completed, so the first PostSyncAchievements can schedule a
		/// retry. While a retry timer is pending, no second one is started.
		/// </summary>
		private Async _retrySyncOperation = Async.MakePrecompleted();
		/// <summary>
		/// Counts sync passes that are in flight. Each StartSyncAchievements increments it and each
		/// pass ends in exactly one PostSyncAchievements, which decrements it. Only the last pass
		/// to finish may schedule a retry.
		/// </summary>
		private int _syncingAchievementsCount;
		private Connect.Options _options;
		private Marketing.MarketingEventDispatcher _marketingEventDispatcher;

		internal AchievementsManager(Connect connect, Connect.Options options, Marketing.MarketingEventDispatcher pMarketingEventDispatcher)
		{
			_connect = connect;
			_options = options;
			_marketingEventDispatcher = pMarketingEventDispatcher;

			LoadUnsyncedAchievements();
			LoadAwardedAchievements();
		}

		public bool HasUnsyncedAchievements
		{
			get
			{
				return _unsyncedAchievements.Count > 0;
			}
		}

		#region Initialization and data loading
		/// <summary>
		/// Clear all the local cached data. Used before a host switch.
		/// </summary>
		internal void ClearLocalData()
		{
			ClearUnsyncedAchievements();
			_awardedAchievements.Clear();
			_achievementInformations.Clear();
			// ClearUnsyncedAchievements has already persisted the trimmed awarded set. This call
			// persists the fully cleared set.
			SaveAwardedAchievements();
		}

		/// <summary>
		/// Reload data from the file system after a host switch.
		/// </summary>
		internal void ReloadLocalData()
		{
			_awardedAchievements.Clear();
			_unsyncedAchievements.Clear();
			LoadUnsyncedAchievements();
			LoadAwardedAchievements();
			// The flag test keeps automatic sync off when ManualSync is set. Data loaded after a
			// host switch syncs only if there is something pending.
			if ((_options & Connect.Options.ManualSync) == 0 &&  _unsyncedAchievements.Count > 0)
			{
				StartSyncAchievements();
			}
		}
		#endregion Initialization and data loading

		#region Achievement bussiness logic
		public Async<bool> GetAchievement(int achievementId)
		{
			if (_awardedAchievements.Contains(achievementId))
			{
				return Async.MakePrecompleted(true);
			}
			// If the client is not authorized then this call won't succeed
			if (!_connect.IsAuthorized)
			{
				return Async.MakePrecompleted(false);
			}
			// Get the achievements and look for the desired one among them
			return GetAchievements().Then(delegate(List<int> achievements) {
				return achievements.Contains(achievementId);
			});
		}

		public Async<List<int>> GetAchievements()
		{
			// Get a list of locally stored achievements
			HashSet<int> achievements = new HashSet<int>(_unsyncedAchievements);
			// If the client is not authorized then this call won't succeed and will return the local achievements
			if (!_connect.IsAuthorized)
			{
				return Async.MakePrecompleted(new List<int>(achievements));
			}
			return _connect.Backend.GetAchievements().Then(delegate(List<int> backendAchievementsIDs) {
				foreach (int tmpAchievementId in backendAchievementsIDs)
				{
					achievements.Add(tmpAchievementId);
					_awardedAchievements.Add(tmpAchievementId);
				}
				SaveAwardedAchievements();

				// Load all the achievement information in order to calculate parents
				LoadAndCacheAchievementInfoList(backendAchievementsIDs);

				return new List<int>(achievements);
			});
		}

		private Async<AchievementInfo> GetAndCacheAchievementInfo(int pAchievementID)
		{
			if (_achievementInformations.Has(pAchievementID))
			{
				return Async<AchievementInfo>.MakePrecompleted(_achievementInformations.Get(pAchievementID));
			}

			Async<AchievementInfo> getAchievementInfoOperation = _connect.Backend.GetAchievementInfo(pAchievementID);
			// Only non-null results are cached, so a failed lookup is fetched again next time.
			getAchievementInfoOperation.Wait(delegate(AchievementInfo pAchievementInfo) {
				if (pAchievementInfo != null)
				{
					_achievementInformations.Update(pAchievementInfo.ID, pAchievementInfo);
				}
			});
			return getAchievementInfoOperation;
		}

		private void LoadAndCacheAchievementInfoList(List<int> pAchievementIDs)
		{
			if (pAchievementIDs == null || pAchievementIDs.Count == 0)
			{
				return;
			}
			for (int i = 0; i < pAchievementIDs.Count; i++)
			{
				GetAndCacheAchievementInfo(pAchievementIDs[i]);
			}
		}

		#endregion

		#region Storing
		private void LoadUnsyncedAchievements()
		{
			if ((_options & Connect.Options.NoSavedData) == Connect.Options.NoSavedData)
			{
				return;
			}
            string storedAchievements = _connect.UserData.Storage.GetString(UnsyncedStoreKey);
			if (!string.IsNullOrEmpty(storedAchievements))
			{
				// Malformed entries are skipped silently, and an empty string after a trailing ';'
				// is ignored.
				foreach (var s in storedAchievements.Split(';'))
				{
					int achievementId;
					if (Int32.TryParse(s, out achievementId))
					{
						_unsyncedAchievements.Add(achievementId);
						Debug.Log("-- unsynced achievement " + achievementId);
					}
				}
			}
		}

		private void LoadAwardedAchievements()
		{
			if ((_options & Connect.Options.NoSavedData) == Connect.Options.NoSavedData)
			{
				return;
			}
			string storedAchievements = _connect.UserData.Storage.GetString(AwardedStoreKey);
			if (!string.IsNullOrEmpty(storedAchievements))
			{
				foreach (var s in storedAchievements.Split(';'))
				{
					int achievementId;
					if (Int32.TryParse(s, out achievementId))
					{
						_awardedAchievements.Add(achievementId);
						Debug.Log("-- we have achievement " + achievementId);
					}
				}
			}
		}

		private void SaveUnsyncedAchievements()
		{
			if ((_options & Connect.Options.NoSavedData) == Connect.Options.NoSavedData)
			{
				return;
			}
            if (_unsyncedAchievements.Count == 0)
            {
                _connect.UserData.Storage.Delete(UnsyncedStoreKey);
            }
            else
            {
                List<string> achievementStrings = new List<string>(_unsyncedAchievements.Count);
                foreach (var id in _unsyncedAchievements)
                {
                    achievementStrings.Add(id.ToString());
                }
                _connect.UserData.Storage.Set(UnsyncedStoreKey, string.Join(";", achievementStrings.ToArray()));
            }
			// Saving happens even when only the key was deleted, so the removal reaches storage.
			_connect.UserData.Save();
		}

		public void ClearUnsyncedAchievements()
		{
			// early sign-up achievements are handled locally, so remove them
			// from the awarded achievement list when clearing unsynced achievements
			if (_awardedAchievements != null && _awardedAchievements.Count > 0)
			{
				foreach (int achievement in _unsyncedAchievements)
				{
					if (_awardedAchievements.Contains(achievement))
					{
						_awardedAchievements.Remove(achievement);
					}
				}
				SaveAwardedAchievements();
			}
			_unsyncedAchievements.Clear();
			SaveUnsyncedAchievements();
		}

		private void SaveAwardedAchievements()
		{
			if ((_options & Connect.Options.NoSavedData) == Connect.Options.NoSavedData)
			{
				return;
			}
			if (_awardedAchievements.Count == 0)
			{
				_connect.UserData.Storage.Delete(AwardedStoreKey);
			}
			else
			{
				List<string> achievementStrings = new List<string>(_awardedAchievements.Count);
				foreach (var id in _awardedAchievements)
				{
					achievementStrings.Add(id.ToString());
				}
				_connect.UserData.Storage.Set(AwardedStoreKey, string.Join(";", achievementStrings.ToArray()));
			}
			_connect.UserData.Save();
		}
		#endregion Storing

		#region Awarding
		public void AwardAchievement(int achievementId)
		{
			AddAchievement(achievementId);
			SaveAwardedAchievements();
			StartSyncAchievements();
		}

		public void AwardAchievement(List<int> pAchievementIds)
		{
			if (pAchievementIds == null || pAchievementIds.Count == 0)
			{
				// With an empty list, nothing is added, but a sync pass still runs so pending
				// items are retried.
				StartSyncAchievements();
				return;
			}
			for (int i = 0; i < pAchievementIds.Count; i++)
			{
				AddAchievement(pAchievementIds[i]);
			}
			SaveAwardedAchievements();
			StartSyncAchievements();
		}

		private void AddAchievement(int pAchievementID)
		{
			// The marketing event fires only on the first local award of an id. The id is still
			// re-added to unsynced so that it gets sent again.
			if (!_awardedAchievements.Contains(pAchievementID))
			{
				Marketing.AchievementAwardedEventArgs awardEventArgs = new Marketing.AchievementAwardedEventArgs(pAchievementID);
				_marketingEventDispatcher.Dispatch(Marketing.MarketingEventType.AchievementAwarded, awardEventArgs);
			}
			_unsyncedAchievements.Add(pAchievementID);
			_awardedAchievements.Add(pAchievementID);
		}
		#endregion Awarding

		#region Syncing
		public void StartSyncAchievements()
		{
			// This must be incremented before either branch, because both branches end in
			// PostSyncAchievements, which decrements it.
			_syncingAchievementsCount++;

			// If the client is authorized, we get the remote achievements to avoid sending an achievements that is already awarded
			if (_connect.IsAuthorized && _unsyncedAchievements.Count > 0)
			{
				// If this backend call never invokes the callback, the counter stays raised and no
				// retry is ever scheduled.
				_connect.Backend.GetAchievements().Wait(delegate(List<int> pRemotelyAwardedAchievements) {
					SyncAchievements(pRemotelyAwardedAchievements);
				});
			}
			else
			{
				PostSyncAchievements();
			}
		}

		private void SyncAchievements(List<int> pRemotelyAwardedAchievements)
		{
			// The pending set is swapped out for a fresh one. Anything awarded while this pass
			// runs goes into the new set and isn't lost when the results are merged back.
			HashSet<int> achievementsList = _unsyncedAchievements;
			List<Async<AchievementInfo>> informationList = new List<Async<AchievementInfo>>();
			_unsyncedAchievements = new HashSet<int>();

			// Load all the achievement infos so we can distinguish which of them are flexi
			foreach (int currentAchievementID in achievementsList)
			{
				informationList.Add(GetAndCacheAchievementInfo(currentAchievementID));
			}

			Async.WaitMultiple(informationList, delegate(List<AchievementInfo> pAchievementInfos) {

				// Drop the achievement infos that failed to load
				for (int i = pAchievementInfos.Count - 1; i >= 0; i--)
				{
					if (pAchievementInfos[i] == null)
					{
						pAchievementInfos.RemoveAt(i);
					}
				}

				// If all the loadings failed, then revert all of the changes we've done to the unsynced list
				if (pAchievementInfos == null || pAchievementInfos.Count == 0)
				{
					foreach (var achievement in achievementsList)
					{
						_unsyncedAchievements.Add(achievement);
					}
					PostSyncAchievements();
					return;
				}

				// If one of the achievements loading failed then add it to the unsynced again
				foreach (var achievement in achievementsList)
				{
					// Ids whose info failed to load are put back, so they are retried on the next
					// pass.
					if (pAchievementInfos.Find(x => x.ID == achievement) == null)
					{
						if (Connect.EnableDebugLogging)
						{
							Debug.LogWarning("Call failed OR Could not find information on the server of achievement with ID:" + achievement);
						}
						_unsyncedAchievements.Add(achievement);
					}
				}

				List<Async> syncAchievementsList = new List<Async>();
				List<int> nonFlexiAchievements = new List<int>();

				// We separate the list of achievement info into flexi and non-flexi
				for (int i = pAchievementInfos.Count - 1; i >= 0; i--)
				{
					// Ignore in achievements that are already awarded in the server
					AchievementInfo currentAchievementInfo = pAchievementInfos[i];
					// Ids the server already has are dropped without a send. They are not re-added
					// to unsynced, so they count as synced.
					if (pRemotelyAwardedAchievements.Contains(currentAchievementInfo.ID))
					{
						pAchievementInfos.RemoveAt(i);
						continue;
					}

					// Store the non-flexi achievements so we can send them at once if we have more than one
					if (!currentAchievementInfo.IsFlexi)
					{
						nonFlexiAchievements.Add(currentAchievementInfo.ID);
						pAchievementInfos.RemoveAt(i);
					}
				}

				// Two or more non-flexi ids go out in one batch call. If it fails, every id in the
				// batch is re-queued, not only the ones that failed.
				if (nonFlexiAchievements.Count > 1)
				{
					// Send all at once
					syncAchievementsList.Add(_connect.Backend.BatchAwardAchievements(nonFlexiAchievements).Then(delegate(bool ok) {
						if (!ok)
						{
							for (int i = 0; i < nonFlexiAchievements.Count; i++)
							{
								_unsyncedAchievements.Add(nonFlexiAchievements[i]);
							}
						}
					}));
				}
				else if (nonFlexiAchievements.Count == 1)
				{
					syncAchievementsList.Add(_connect.Backend.AwardAchievement(nonFlexiAchievements[0]).Then(delegate(bool ok) {
						if (!ok)
						{
							_unsyncedAchievements.Add(nonFlexiAchievements[0]);
						}
					}));
				}

				// Get a list of parents to ignore
				List<int> parentAchievements = new List<int>();
				for (int i = 0; i < pAchievementInfos.Count; i++)
				{
					// Every id from ParentID up to ID-1 counts as a parent. For example, parent 10
					// and id 13 mark 10, 11 and 12. A parent of -1 marks nothing.
					for (int j = pAchievementInfos[i].ParentID; j != -1 && j < pAchievementInfos[i].ID; j++)
					{
						if (j != -1 && !parentAchievements.Contains(j))
						{
							parentAchievements.Add(j);
						}
					}
				}

				// Remove all the achievements that are parents of other achievements
				for (int i = pAchievementInfos.Count - 1; i >= 0; i--)
				{
					int achievementID = pAchievementInfos[i].ID;
					// Flexi achievements that fall inside another pending flexi achievement's
					// range are not sent. Only the highest in a chain is awarded.
					if (parentAchievements.Contains(achievementID))
					{
						pAchievementInfos.RemoveAt(i);
					}
				}

				for (int i = 0; i < pAchievementInfos.Count; i++)
				{
					AchievementInfo currentAchievementInfo = pAchievementInfos[i];
					// currentAchievementInfo is declared inside the loop body, so each callback
					// captures its own info.
					syncAchievementsList.Add(_connect.Backend.AwardFlexiAchievement(currentAchievementInfo.ID).Then(delegate(bool ok) {
						if (!ok)
						{
							_unsyncedAchievements.Add(currentAchievementInfo.ID);
						}
					}));
				}

				// PostSyncAchievements runs once after every award call has completed, successful
				// or not.
				Async.WaitMultiple(syncAchievementsList, PostSyncAchievements);
			});
		}

		private void PostSyncAchievements()
		{
			_syncingAchievementsCount--;
			SaveUnsyncedAchievements();

			// Is there anything still syncing or is it done?
			if (_syncingAchievementsCount > 0 || _unsyncedAchievements.Count == 0 || !_retrySyncOperation.IsCompleted || !_connect.IsAuthorized)
			{
				return;
			}

			// Retry syncing the unsynced achievements later unless syncing is manual
			if ((_options & Connect.Options.ManualSync) == 0)
			{
				// Failed items are retried every 60 seconds until nothing is pending or
				// authorization is lost.
				_retrySyncOperation = Timer.Delay(TimeBetweenSyncRetries, StartSyncAchievements);
			}
		}
		#endregion Syncing
	}
}
