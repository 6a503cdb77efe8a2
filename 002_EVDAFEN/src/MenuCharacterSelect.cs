/*
 * Builds a character-choice menu. It loads every CharacterTheme resource and adds one response
 * button per theme, labelled with the localised Id, then pads with spacing up to seven slots and
 * appends a back button. Pointing at a theme button previews that theme, and pointing at anything
 * else hides the preview. Choosing a theme stores its Id in the "Character" persistent store and
 * loads the game scene instantly.
 */
using UnityEngine;
using Quaravel.Localisation;

public class MenuCharacterSelect : MonoBehaviour
{
    [SerializeField]
    private TextButtonList ButtonList;
	
	[SerializeField]
	private CharacterPreviewer _characterPreviewer;

	private CharacterTheme[] _themes;
	
	void Start()
	{
        ButtonList.onButtonResponse += OnSelectedButton;
		ButtonList.onPointingAtButton += OnPointingAtButton;

        _themes = Resources.LoadAll<CharacterTheme>("Profiles/CharacterThemes");
		
		for(int i = 0; i < _themes.Length; i++)
		{
			ButtonList.AddResponseButton(_themes[i].Id, LocalisationManager.Instance.GetTextValue(_themes[i].Id));
		}
		
		// Pads the list so the back button keeps the same offset: with 4 themes, 3 spacings are
		// added, and with 7 or more themes none are.
		for(int i = 0; i < MaxButtons - _themes.Length; i++)
		{
			ButtonList.AddSpacing();
		}
		
		ButtonList.AddMenuButton("Back",LocalisationManager.Instance.GetTextValue("gn.back"),"MainMenu");

        if(EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
        {
            Quaravel.Timer.Delay(0.1f, () => {
                ButtonList.PointAt(0);
            });
        }
	}
	
	void OnEnable()
	{
		ButtonList.PointAt(0);
	}
	
	/// <summary>
	/// The name passed in is the button's GameObject name, which TextButtonList sets to the
	/// button's ID.
	/// </summary>
	private void OnPointingAtButton(string pButtonName)
	{
		foreach(CharacterTheme theme in _themes)
		{
			if(theme.Id == pButtonName)
			{
				_characterPreviewer.SetTheme(theme);
				return;
			}
		}
		// Reached for the back button, because no theme has the Id "Back".
		_characterPreviewer.Hide();
	}
	
	private void OnSelectedButton(string pButtonName)
    {
		Quaravel.PersistentStore.GetInstance("Character").Set("SelectedCharacter", pButtonName);

        MenuManager.Instance.GotoSceneInstantly("game");
    }
	
	void Update()
	{
		// A mouse press that lands outside every menu also returns to the main menu.
		if(EVDAFEN.InputUtility.IsBackDown || (Input.GetMouseButtonDown(0) && !MenuManager.Instance.IsMouseOverMenu))
		{
            MenuManager.Instance.GotoMenu("MainMenu");
		}
	}

	/// <summary>
	/// Total slots that the theme buttons plus the padding occupy above the back button.
	/// </summary>
	private const int MaxButtons = 7;
}
