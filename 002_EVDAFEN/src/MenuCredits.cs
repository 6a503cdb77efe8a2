/*
 * Builds the credits screen: a Back button to the main menu, then one text row per line of the
 * credits text resource, with some lines turned into vertical gaps instead. It leaves for the main
 * menu on back input or on a click outside the menu, and opens a web page when the sprite button
 * is clicked.
 */
using UnityEngine;


public class MenuCredits : MonoBehaviour
{
    public TextButtonList ButtonList;
    public MenuTextField TextField;

    public MenuSpriteButton EVDAFENButton;

    // Use this for initialization
    void Start()
    {
        MenuManager.onButtonClicked += OnButtonClicked;

        ButtonList.AddMenuButton("Back", Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("gn.back"), "MainMenu");

        string creditData = (Resources.Load("credits", typeof(TextAsset)) as TextAsset).text;
        // Each line becomes one entry: an empty line adds a 0.05 gap, and a line containing '%'
        // adds a smaller 0.04 gap with its text not shown.
        string[] parts = creditData.Split('\n');

        foreach (string part in parts)
        {
            if (part.Length == 0)
            {
                TextField.AddSpace(0.05f);
            }
            else if (part.Contains("%"))
            {
                TextField.AddSpace(0.04f);
            }
            else
            {
                TextField.AddText(MenuTextField.TextType.Medium_No_Override, part, TextAnchor.UpperLeft, TextAlignment.Left);
            }
        }

        if (EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
        {
            Quaravel.Timer.Delay(0.1f, () =>
            {
                ButtonList.PointAt(0);
            });
        }
    }

    void OnEnable()
    {
        // Just in case we happen to be disabled at the end of the start frame.
        if (EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
        {
            ButtonList.PointAt(0);
        }
    }

    void OnButtonClicked(MenuButton btn)
    {
        if (btn == EVDAFENButton)
        {
            Application.OpenURL("http://www.quaravel.com");
        }
    }

    void Update()
    {
        if (EVDAFEN.InputUtility.IsBackDown || Input.GetMouseButtonDown(0) && !MenuManager.Instance.IsMouseOverMenu)
        {
            MenuManager.Instance.GotoMenu("MainMenu");
        }
    }
}
