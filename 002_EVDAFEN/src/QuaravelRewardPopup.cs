using UnityEngine;
using EVDAFEN;
using Quaravel;
using Quaravel.Localisation;

/// <summary>
/// Token reward for a Quaravel goal: connecting, upgrading the account, or reaching reputation
/// levels 2 to 5. Each goal's tokens are earned once per user, with this popup (Show) or without it
/// (StoreReward). Connect and upgrade pay QuaravelManager's bonuses, levels the build settings'.
/// </summary>
public class QuaravelRewardPopup : Popup
{
	public enum Goals
	{
		Connected,
		Upgraded,
		Level2,
		Level3,
		Level4,
		Level5
	}

	private const string RewardStoreId = "QuaravelRewards";

	[SerializeField] private DynamicFont _messageText;
	[SerializeField] private tk2dTextMesh _amountText;

	private static Async _showingPopupAsr = null;

	/// <summary>
	/// Earns the goal's reward and shows it; completes when the popup is dismissed, or at once when
	/// the goal was rewarded before. Goals asked for while a popup shows follow it.
	/// </summary>
	public static Async Show(Goals pGoal)
	{
		if (_showingPopupAsr != null)
		{
			return _showingPopupAsr.Then(() => Show(pGoal));
		}

		int reward;
		if (!Earn(pGoal, out reward))
		{
			return Async.MakePrecompleted();
		}

		Object prefab = Resources.Load("Prefabs/QuaravelRewardPopup");
		if (prefab == null)
		{
			// The tokens are earned; there is only nothing to show them with.
			Debug.LogWarning("No reward popup to show the " + pGoal + " reward of " + reward + " tokens");
			return Async.MakePrecompleted();
		}

		QuaravelRewardPopup popup = (Instantiate(prefab) as GameObject).GetComponent<QuaravelRewardPopup>();
		popup.transform.position = new Vector3(-50, 0, 0);
		popup.TweenIn();
		popup.ShowBlockers();
		popup.Setup(pGoal, reward);

		_showingPopupAsr = new Async();
		return _showingPopupAsr;
	}

	/// <summary>
	/// Earns the goal's reward without showing it, if it was not rewarded before.
	/// </summary>
	public static void StoreReward(Goals pGoal)
	{
		int reward;
		Earn(pGoal, out reward);
	}

	/// <summary>
	/// Shows, one after another, the rewards of the reputation levels the user has reached and not
	/// been rewarded for.
	/// </summary>
	public static void CheckLevelUp()
	{
		UserInfo userInfo = QuaravelManager.Instance.UserInfo;
		if (!QuaravelManager.Instance.IsAuthorized || userInfo == null)
		{
			return;
		}

		for (Goals goal = Goals.Level2; goal <= Goals.Level5; goal++)
		{
			if (userInfo.ReputationLevel >= Level(goal) && !GetStore().GetBool(goal.ToString()))
			{
				Show(goal).Wait(CheckLevelUp);
				return;
			}
		}
	}

	private static int Level(Goals pGoal)
	{
		return pGoal - Goals.Level2 + 2;
	}

	private static PersistentStore GetStore()
	{
		return PersistentStore.GetInstance(RewardStoreId + QuaravelManager.Instance.UserInfo.UserId);
	}

	private static int GetReward(Goals pGoal)
	{
		IcyTowerClassicCustomBuildVariables settings = CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance;
		switch (pGoal)
		{
			case Goals.Connected: return QuaravelManager.Instance.ConnectToQuaravelBonus;
			case Goals.Upgraded: return QuaravelManager.Instance.UpgradeAccountBonus;
			case Goals.Level2: return settings.GoalsRewardLvl2;
			case Goals.Level3: return settings.GoalsRewardLvl3;
			case Goals.Level4: return settings.GoalsRewardLvl4;
			default: return settings.GoalsRewardLvl5;
		}
	}

	/// <summary>
	/// Earns the goal's tokens and marks the goal rewarded for the user; false if it was already.
	/// </summary>
	private static bool Earn(Goals pGoal, out int pReward)
	{
		pReward = 0;
		PersistentStore store = GetStore();
		if (store.GetBool(pGoal.ToString()))
		{
			return false;
		}

		pReward = GetReward(pGoal);
		store.Set(pGoal.ToString(), true);
		store.Save();
		HardCurrencyManager.Instance.Earn(pReward);
		return true;
	}

	private void Setup(Goals pGoal, int pReward)
	{
		string key = pGoal == Goals.Connected ? "reward.connected" : pGoal == Goals.Upgraded ? "reward.upgraded" : "reward.levelup";
		_messageText.Text = LocalisationManager.Instance.GetTextValue(key, Level(pGoal), pReward);
		_amountText.text = pReward.ToString();
		_amountText.Commit();
	}

	public override void HitTransform(Transform pTransform)
	{
		Hide();

		if (_showingPopupAsr == null)
		{
			Debug.LogWarning("Async object is null when finished");
			return;
		}

		// Cleared before Complete so that a waiting goal can show its popup at once.
		Async completeHandle = _showingPopupAsr;
		_showingPopupAsr = null;
		completeHandle.Complete();

		base.HitTransform(pTransform);
	}
}
