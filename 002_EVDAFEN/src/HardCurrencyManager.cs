using System;
using EVDAFEN;
using Quaravel;
using UnityEngine;

/// <summary>
/// Keeps track of character currency in-game. Note that this is distinct from the hard currency that user's have in quaravel's shop, although it could easily be employed as such.
/// </summary>

public class HardCurrencyManager
{
	private const string HCStorageKey = "HardCurrency";
	private const string HCInstanceKey = "HCLocal";
	private static HardCurrencyManager _instance;
	public static HardCurrencyManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new HardCurrencyManager();
			}
			return _instance;
		}
	}

	public int Amount { get{return _storage.GetInt(HCStorageKey);}}
	
	public Action BalanceChangedEvent;

	private PersistentStore _storage;

	public HardCurrencyManager()
	{
		_storage = PersistentStore.GetInstance(HCInstanceKey);
		
		CheckForInitialHardCurrency();
	}

	public bool Spend(int pAmount)
	{
		// Fails with no change when the balance is too small. Spending exactly the balance is
		// allowed and leaves 0.
		if (pAmount > Amount)
		{
			return false;
		}
		
		_storage.Set(HCStorageKey, Amount-pAmount);
		
		// Listeners run before Save, so they see the new Amount before it is persisted.
		if (BalanceChangedEvent!=null)
		{
			BalanceChangedEvent();
		}
		_storage.Save();
		return true;
	}
	
	public void Earn(int pAmount)
	{
		int newAmount = Amount+pAmount;
		_storage.Set(HCStorageKey, newAmount);
		
		if (BalanceChangedEvent!=null)
		{
			BalanceChangedEvent();
		}
		_storage.Save();
	}
	
	private void CheckForInitialHardCurrency()
	{
		object value = _storage.Get(HCStorageKey);
		// A null stored value marks a first run. The startup grant goes through Earn, which saves
		// it, so later runs find a value and award nothing.
		if (value == null)	// No value saved
		{
			Earn(CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.StartupHC);
			Debug.Log("No values found for player, awarding startup hard currency");
		}
		else
		{
			Debug.Log("HC already found for player. No more cash awarded");
		}
	}

}
