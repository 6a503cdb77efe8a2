/// <summary>
/// Holds an achievement's ID, name key and the prefixes from which its description key and icon
/// name are built, and FloorAchievement adds the floor a player must reach.
/// </summary>
public class Achievement
{
    public int ID;
    public string NameKey;
    private string _descriptionPrefix;

    private int _iconIndex;
    private string _iconPrefix;
    public Achievement(int pIconIndex, string pIconPrefix, int pID, string pName, string pDescriptionPrefix)
    {
        _iconIndex = pIconIndex;
        _iconPrefix = pIconPrefix;
        NameKey = pName;
        _descriptionPrefix = pDescriptionPrefix;
        ID = pID;
    }

    /// <summary>
    /// Appends the ID to the prefix, so prefix "D" with ID 3 gives "D3".
    /// </summary>
    public string DescriptionKey { get { return _descriptionPrefix + ID; } }
    /// <summary>
    /// Built from the icon index rather than the ID, so several achievements can share one icon.
    /// </summary>
    public string IconName { get { return _iconPrefix + _iconIndex; } }
}

public class FloorAchievement : Achievement
{
    public int FloorRequired;
    public FloorAchievement(int pID, int pFloorRequired, int pIconIndex, string pIconPrefix, string pName, string pDescriptionPrefix) : base(pIconIndex, pIconPrefix, pID, pName, pDescriptionPrefix)
    {
        FloorRequired = pFloorRequired;
    }
}
