/*
 * Shows an achievement popup that rises with the main camera and then destroys itself. Show loads
 * the prefab from Resources, ties it to Camera.main and sets its layers from the loaded scene.
 * StartAchievement then fills in the icon, the localised texts and the optional percent, and sets
 * a starting offset below any earlier popups. FixedUpdate moves that offset up 2.5 pixels per step
 * and destroys the popup once it passes 450.
 */
using UnityEngine;

public class AchievementScroller : MonoBehaviour
{
    const string _achievementScrollerResourcePath = "Prefabs/AchievementScroller";
    const float _maxHeight = 450f;

    public Camera MainCamera;

    float _position;
    
    [SerializeField]
    private DynamicFont _description = default(DynamicFont);
    [SerializeField]
    private DynamicFont _name = default(DynamicFont);
    [SerializeField]
    private DynamicFont _percent = default(DynamicFont);
    [SerializeField]
    private tk2dSprite _icon = default(tk2dSprite);
    [SerializeField]
    private Color _subAchievementColor = Color.white;

    void FixedUpdate()
    {
        _position += 2.5f;

        // From an offset of 0, this takes 180 fixed steps, since 450 / 2.5 = 180.
        if (_position > _maxHeight)
        {
            Destroy(gameObject);
        }

        // X follows the camera, and Y is the camera plus the pixel offset, so the popup keeps its
        // place on screen while the camera scrolls.
        transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y + Converter.PixelToWorld(_position), transform.position.z);
    }

    static AchievementScroller GetPopup()
    {
        var achievementScroller = Instantiate(Resources.Load<AchievementScroller>(_achievementScrollerResourcePath));

        achievementScroller.MainCamera = Camera.main;

        // The scene named "Menu" uses the "Menu" layer and any other scene uses "Default", set on
        // every child so the whole popup is on the same layer.
        SetLayerRecursively(achievementScroller.transform, LayerMask.NameToLayer(Application.loadedLevelName == "Menu" ? "Menu" : "Default"));
        return achievementScroller;
    }

    static void SetLayerRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach (Transform t in trans)
            SetLayerRecursively(t, layer);
    }

    void StartAchievement(string pIconName, string pAchievementDescriptionKey, string pAchievementNameKey, int pPercent = -1)
    {
        transform.position = new Vector3(0, -400, transform.position.z);//channel the scroller outside the screen.

        // Each scroller found pushes the start 320 pixels lower, so popups shown close together
        // queue one below the other instead of overlapping.
        AchievementScroller[] scrollers = FindObjectsOfType<AchievementScroller>();

        float position = scrollers.Length * -(320);

        _position = position;

        _icon.SetSprite(pIconName);
        _description.SetNewLocalisedKey(pAchievementDescriptionKey);
        _name.SetNewLocalisedKey(pAchievementNameKey);
        // -1 shows no percent, while 75 shows "75%".
        _percent.Text = pPercent == -1 ? string.Empty : pPercent + "%";
    }

    public static void Show(Achievement pAchievement, int pPercent = -1)
    {
        var achievementScroller = GetPopup();
        achievementScroller.StartAchievement(pAchievement.IconName, pAchievement.DescriptionKey, pAchievement.NameKey, pPercent);
    }

    public static void Show(string pIconName, string pAchievementDescriptionKey, string pAchievementNameKey, int pPercent = -1)
    {
        var achievementScroller = GetPopup();
        achievementScroller.StartAchievement(pIconName, pAchievementDescriptionKey, pAchievementNameKey, pPercent);
    }
}
