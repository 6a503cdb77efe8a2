using System;
using UnityEngine;
using EVDAFEN;
using Quaravel;
using Quaravel.Localisation;

/// <summary>
/// The daily reward, once per day: a base of tokens plus a boost for each Quaravel friend (up to
/// MaxBoostingFriends). Players who are not connected are offered to connect for the boost.
/// </summary>
public class FriendBoostPopup : Popup
{
	public enum FriendBoostResults
	{
		NoPendingRewards,
		NotShown,
		ConnectingToQuaravel,
		RewardCollected
	}

	private const string StoreId = "FriendBoost";
	private const string LastRewardDayKey = "lastRewardDay";
	private const int DailyReward = 1;
	private const int RewardPerFriend = 1;
	private const int MaxBoostingFriends = 5;

	[SerializeField] private DynamicFont _messageText;
	[SerializeField] private tk2dTextMesh _amountText;
	[SerializeField] private Transform _connectButtonCollider;

	private static Async<FriendBoostResults> _showingPopupAsr = null;

	/// <summary>
	/// Completes with NoPendingRewards when today's reward was given, NotShown when a boost popup is
	/// already open or there is none to show; otherwise earns today's reward, shows it and completes
	/// when it is dismissed (ConnectingToQuaravel when its connect button was tapped).
	/// </summary>
	public static Async<FriendBoostResults> RunDailyCheck()
	{
		Async<FriendBoostResults> result = new Async<FriendBoostResults>();
		PersistentStore store = PersistentStore.GetInstance(StoreId);
		int today = (int)(DateTime.UtcNow.Date - DateTime.MinValue).TotalDays;

		if (store.GetInt(LastRewardDayKey) == today)
		{
			return result.Complete(FriendBoostResults.NoPendingRewards);
		}

		UnityEngine.Object prefab = Resources.Load("Prefabs/FriendBoostPopup");
		if (_showingPopupAsr != null || prefab == null)
		{
			return result.Complete(FriendBoostResults.NotShown);
		}

		bool connected = QuaravelManager.Instance.IsAuthorized;
		int friends = connected ? Mathf.Clamp(QuaravelFriendsManager.Instance.FriendCount, 0, MaxBoostingFriends) : 0;
		int reward = DailyReward + friends * RewardPerFriend;

		store.Set(LastRewardDayKey, today);
		store.Save();
		HardCurrencyManager.Instance.Earn(reward);
		PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedDailyRewards++;
		PlayerProfileRegistry.Instance.SaveProfiles();

		FriendBoostPopup popup = (Instantiate(prefab) as GameObject).GetComponent<FriendBoostPopup>();
		popup.transform.position = new Vector3(-50, 0, 0);
		popup.TweenIn();
		popup.ShowBlockers();
		popup.Setup(reward, friends, connected);

		_showingPopupAsr = result;
		return result;
	}

	private void Setup(int pReward, int pFriends, bool pConnected)
	{
		if (pConnected)
		{
			_messageText.Text = LocalisationManager.Instance.GetTextValue("friendboost.friends", pFriends, pReward);
		}
		else
		{
			_messageText.Text = LocalisationManager.Instance.GetTextValue("friendboost.connect", pReward);
		}
		_amountText.text = pReward.ToString();
		_amountText.Commit();
		_connectButtonCollider.gameObject.SetActive(!pConnected);
	}

	public override void HitTransform(Transform pTransform)
	{
		Hide();

		if (_showingPopupAsr == null)
		{
			Debug.LogWarning("Async object is null when finished");
			return;
		}

		Async<FriendBoostResults> completeHandle = _showingPopupAsr;
		_showingPopupAsr = null;
		completeHandle.Complete(pTransform == _connectButtonCollider ? FriendBoostResults.ConnectingToQuaravel : FriendBoostResults.RewardCollected);

		base.HitTransform(pTransform);
	}
}
