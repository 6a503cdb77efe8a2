/*
 * Builds the options list: sound and music sliders, a language choice, a control choice except on
 * desktop, and a Back button. Rebuild clears and rebuilds everything on Start, each enable and
 * each language change, reading current settings back into the new controls. Choices arrive
 * through onButtonResponse, and slider moves arrive through each slider's ValueChanged event. The
 * language control stores a position in _supportedCultures, so its names must be built in the same
 * order as that list.
 */
using System.Collections.Generic;
using Quaravel.Localisation;
using UnityEngine;

public class MenuOptions : MonoBehaviour
{

    public TextButtonList ButtonList;
    public tk2dSlicedSprite Paper;

    private MenuSlider _volume;
    private MenuSlider _music;
    private MenuMultiChoiceButton _controlMethod;

	private MenuMultiChoiceButton _languages;
	private List<QuaravelCultureInfo> _supportedCultures;
	/// <summary>
	/// Index in _supportedCultures of the language shown; OnListButton compares against it to act
	/// only on a real change.
	/// </summary>
	private int _chosenLanguage;

    private GameObject _storeLoader = null;

    /// <summary>
    /// The shift and paper sizing happen only on the first build, so rebuilding does not move the
    /// list again.
    /// </summary>
    private bool _firstBuild = true;

    void Start()
    {
        Rebuild();      
    }

    void OnEnable()
    {
        Rebuild();
        ButtonList.onButtonResponse += OnListButton;
		this.RegisterCultureChangedEvent(LanguageChanged, LocalisationManager.Priority.LOW);
    }

    void LanguageChanged(QuaravelCultureInfo pChangedLanguage)
    {
        ButtonList.DecideDirection();
        Rebuild();
    }

    void OnDisable()
    {
        ButtonList.onButtonResponse -= OnListButton;
        this.UnregisterCultureChangedEvent(LanguageChanged);
    }

    void Rebuild()
    {
        ButtonList.Clear();

        _volume = ButtonList.AddSlider("Volume", 0.85f, "m_soundandmusic/0");
        ButtonList.AddSpacing(0.05f);
        _music = ButtonList.AddSlider("Music", 0.85f, "m_soundandmusic/1");
        ButtonList.AddSpacing(0.05f);

		// Stays 0 if no supported culture matches the loaded culture's code.
		_chosenLanguage = 0;
		QuaravelCultureInfo currentLocale = LocalisationManager.Instance.CurrentlyLoadedCulture;
		_supportedCultures = new List<QuaravelCultureInfo>(LocalisationManager.Instance.AllSupportedCultures);
		string[] nativeNames = new string[_supportedCultures.Count];
		for(int i = 0; i < _supportedCultures.Count; ++i)
		{
			QuaravelCultureInfo supportedCulture = _supportedCultures[i];
			// Arabic and Persian native names go through ConvertForRendering; all others are shown
			// unchanged.
			if (supportedCulture.LanguageCode == "ar" || supportedCulture.LanguageCode == "fa")
			{
				nativeNames[i] = LocalisationManager.Instance.ConvertForRendering(supportedCulture.NativeName);
			}
			else
			{
				nativeNames[i] = supportedCulture.NativeName;
			}
			if (supportedCulture.LanguageCode == currentLocale.LanguageCode)
			{
				_chosenLanguage = i;
			}
		}
		_languages = ButtonList.AddMultiChoiceButton("Languages","om.language".Localise(), nativeNames, _chosenLanguage, false);
		ButtonList.AddSpacing(0.05f);
	
        // On desktop _controlMethod is never assigned, and OnListButton's null check skips it.
        if (!EVDAFEN.DeviceInfo.IsDeviceDesktop)
        {
			// Position in this list is the stored PreferredControlMethod value: normal 0, swapped
			// 1, tilt 2 when supported.
			List<string> controlSchemes = new List<string> { "om.controls.normal", "om.controls.swapped"};
            if (EVDAFEN.DeviceInfo.IsTiltSupported)
            {
                controlSchemes.Add("om.controls.tilt");
            }

			_controlMethod = ButtonList.AddMultiChoiceButton("ControlMethod", LocalisationManager.Instance.GetTextValue("om.controls"), controlSchemes.ToArray(), EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.PreferredControlMethod, true);
        }
        ButtonList.AddSpacing(0.05f);

        ButtonList.AddMenuButton("Back", LocalisationManager.Instance.GetTextValue("gn.back"), "MainMenu");
        if (EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
            Quaravel.Timer.Delay(0.1f, () => ButtonList.PointAt("Back"));


        if (_firstBuild)
        {
            // Adjust starting position
            ButtonList.transform.localPosition += Vector3.up * (ButtonList.Height / 2f);

            // Paper height is 240 per list unit plus 120; a list height of 2 gives 600.
            Paper.dimensions = new Vector2(Paper.dimensions.x, 240f * ButtonList.Height + 120f);

            _firstBuild = false;
            Paper.gameObject.AddComponent<BoxCollider>();
        }

        _volume.SetValue(EVDAFEN.Audio.SoundEffectsVolume);
        _music.SetValue(EVDAFEN.Audio.MusicVolume);
        // Rebuild creates new sliders each time, so the handlers attach to the fresh controls.
        _volume.ValueChanged += OnSliderChanged;
        _music.ValueChanged += OnSliderChanged;
    }

	
    void OnListButton(string pID)
    {
		if (_languages != null && pID == _languages.name)
		{
			if (_chosenLanguage != _languages.SelectedIndex)
			{
				_chosenLanguage = _languages.SelectedIndex;
				// ChangeCulture leads to LanguageChanged, which rebuilds the list in the new
				// language.
				LocalisationManager.Instance.ChangeCulture(_supportedCultures[_chosenLanguage]);
			}
		}
		else if (_controlMethod != null && pID == _controlMethod.name)
        {
            EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.PreferredControlMethod = _controlMethod.SelectedIndex;
            EVDAFEN.PlayerProfileRegistry.Instance.SaveProfiles();
        }
    }

    void OnSliderChanged(MenuSlider slider)
    {
        if (slider == _volume)
        {
            EVDAFEN.Audio.SoundEffectsVolume = slider.GetValue();
            // A volume of 0 also sets the muted flag, and any positive value clears it.
            EVDAFEN.Audio.IsSoundEffectsMuted = EVDAFEN.Audio.SoundEffectsVolume <= 0f;
        }
        else if (slider == _music)
        {
            EVDAFEN.Audio.MusicVolume = slider.GetValue();
            EVDAFEN.Audio.IsMusicMuted = EVDAFEN.Audio.MusicVolume <= 0f;
        }
    }

    void ShowLoader()
    {
        // At most one loader instance exists; HideLoader destroys it and clears the field so it
        // can be created again.
        if (_storeLoader == null)
        {
            _storeLoader = (GameObject)GameObject.Instantiate(Resources.Load("Menu/StoreLoader", typeof(GameObject)));
        }
    }

    void HideLoader()
    {
        if (_storeLoader != null)
        {
            Destroy(_storeLoader);
            _storeLoader = null;
        }
    }

    void Update()
    {
        // Back input, or a click outside the menu, returns to the main menu.
        if (EVDAFEN.InputUtility.IsBackDown || (Input.GetMouseButtonDown(0) && !MenuManager.Instance.IsMouseOverMenu))
            MenuManager.Instance.GotoMenu("MainMenu");
    }
}
