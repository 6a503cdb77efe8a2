using Quaravel.JSON;

using UnityEngine;

namespace Quaravel
{
/// <summary>
/// Per-player local data is kept in a PersistentStore instance chosen by the game unique
/// identifier. Custom keys are stored under their own prefix so they cannot collide with other
/// entries in that store.
/// </summary>
public class PersistentUserData
{
    private const string CustomDataPrefix = "Custom.";

    private PersistentStore _store;

    private string _gameUniqueIdentifier = string.Empty;

    /// <summary>
    /// With no identifier the player is anonymous, and all anonymous players share the
    /// "QuaravelAccount.Anon" store.
    /// </summary>
    internal PersistentUserData() : this(string.Empty) {}

    internal PersistentUserData(string pGameUniqueIdentifier)
    {
        _gameUniqueIdentifier = pGameUniqueIdentifier;

        _store = PersistentStore.GetInstance(StoreKey);
    }

    public bool IsAnonymous
    {
        get { return string.IsNullOrEmpty(_gameUniqueIdentifier); }
    }

    public string GameUniqueIdentifier
    {
        get { return _gameUniqueIdentifier; }
    }

    private string StoreKey
    {
        // A null or empty identifier maps to "Anon". An identifier that is literally "Anon" would
        // map to the same store key.
        get { return "QuaravelAccount." + (IsAnonymous ? "Anon" : _gameUniqueIdentifier); }
    }

    internal PersistentStore Storage
    {
        get { return _store;}
    }

    internal void Save()
    {
        _store.Save();
    }

    /// <summary>
    /// Copies stored entries from another player's store without saving; call Save afterwards to
    /// persist them.
    /// </summary>
    internal void CopyDataFrom(PersistentUserData pOther)
    {
        _store.CopyFrom(pOther._store);
    }

    internal void Clear()
    {
        // Clearing is saved straight away, so the emptied state is also persisted.
        _store.Clear();
        _store.Save();
    }
    #region Custom Data
    /// <summary>
    /// Namespace custom local data
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    public void StoreCustomData(string key, string value)
    {
        // Every store call saves immediately, so frequent writes each pay the cost of a save.
        _store.Set(CustomDataPrefix + key, value);
        Save();
    }

    /// <summary>
    /// Namespace custom local data
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    public void StoreCustomData(string key, int value)
    {
        StoreCustomData(key, value.ToString());
    }

    /// <summary>
    /// Namespace custom local data
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    public void StoreCustomData(string key, float value)
    {
        // The float is written with the current culture's format, and GetCustomFloat parses it
        // with the current culture as well. A value written under one culture may fail to parse,
        // and return null, under another.
        StoreCustomData(key, value.ToString());
    }

    /// <summary>
    /// Namespace custom local data
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    public void StoreCustomData(string key, bool value)
    {
        // bool.ToString writes "True" or "False", which bool.TryParse reads back.
        StoreCustomData(key, value.ToString());
    }

    /// <summary>
    /// Gets the custom data.
    /// </summary>
    /// <returns>The custom data.</returns>
    /// <param name="key">Key.</param>
    public string GetCustomData(string key)
    {
        return _store.GetString(CustomDataPrefix + key);
    }

    /// <summary>
    /// Gets the custom integer.
    /// </summary>
    /// <returns>The custom integer.</returns>
    /// <param name="key">Key.</param>
    public int? GetCustomInteger(string key)
    {
        // A missing key and a value that does not parse as an integer both give null.
        if (HasCustomData(key))
        {
            int value;
            if(int.TryParse(GetCustomData(key), out value))
            {
                return value;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the custom float.
    /// </summary>
    /// <returns>The custom float.</returns>
    /// <param name="key">Key.</param>
    public float? GetCustomFloat(string key)
    {
        if (HasCustomData(key))
        {
            float value;
            if (float.TryParse(GetCustomData(key), out value))
            {
                return value;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the custom boolean.
    /// </summary>
    /// <returns>The custom boolean.</returns>
    /// <param name="key">Key.</param>
    public bool? GetCustomBoolean(string key)
    {
        if (HasCustomData(key))
        {
            bool value;
            if (bool.TryParse(GetCustomData(key), out value))
            {
                return value;
            }
        }

        return null;
    }

    /// <summary>
    /// Determines whether this instance has custom data for the specified key.
    /// </summary>
    /// <returns><c>true</c> if this instance has custom data for the specified key; otherwise, <c>false</c>.</returns>
    /// <param name="key">Key.</param>
    public bool HasCustomData(string key)
    {
        return _store.Has(CustomDataPrefix + key);
    }

    /// <summary>
    /// Deletes the custom data.
    /// </summary>
    /// <param name="key">Key.</param>
    public void DeleteCustomData(string key)
    {
        // Like the store methods, deleting saves immediately.
        _store.Delete(CustomDataPrefix + key);
        Save();
    }

#endregion

    /// <summary>
    /// Acts on PersistentStore as a whole, not on this player's store alone.
    /// </summary>
    public static void ClearCache()
    {
        PersistentStore.ClearCache();
    }
}
}
