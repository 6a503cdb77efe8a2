/*
 * Shows the pause menu over a running game. Start builds three buttons once, and each enable
 * pauses the music and re-arms _canUnpause. Resume, click outside the menu, or pause input all go
 * through UnPause. UnPause clears the flag after its first call, so several triggers during one
 * pause resume the game and music only once.
 */
using UnityEngine;

public class MenuPause : MonoBehaviour
{
    private const string Btn_Restart = "Pause_Restart";
    private const string Btn_Resume = "Pause_Resume";
    private const string Btn_Menu = "Pause_Menu";

    public GameController Game;
    public Transform MenuContainer;
    public TextButtonList ButtonList;
    public AudioClip SndTryAgain;

    private bool _canUnpause;

    void Start()
    {
        ButtonList.onButtonResponse += OnButtonResponse;
		
        ButtonList.AddResponseButton(Btn_Resume, Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("p.resume"));
        ButtonList.AddResponseButton(Btn_Restart, Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("p.restart"));
        ButtonList.AddResponseButton(Btn_Menu, Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("p.quit"));

        if (EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
            Quaravel.Timer.Delay(0.1f, () => ButtonList.PointAt(0));

        // Lifts the container by the list height plus 0.3 above its scene position.
        MenuContainer.localPosition += Vector3.up * (ButtonList.Height + 0.3f);
        MenuContainer.gameObject.AddComponent<BoxCollider>();
    }

    void OnButtonResponse(string id)
    {
        switch (id)
        {
            case Btn_Resume:
                UnPause();
                break;

            case Btn_Menu:
                // Leaving for the menu also counts the session as quit.
                UnPause();
                EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.Stats.SessionsQuit++;
                MenuManager.Instance.GotoSceneInstantly("Menu");
                break;

            case Btn_Restart:
                // Restart counts the session as quit, resumes, restarts the game and plays the
                // try-again sound.
                EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.Stats.SessionsQuit++;
                UnPause();
                Game.RestartGame();
                EVDAFEN.Audio.Play(SndTryAgain.name, SndTryAgain);
                break;
        }

    }

    void Update()
    {
        // A click only counts when it is outside the menu, so pressing a button does not also
        // unpause.
        bool mouseDown = Input.GetMouseButtonDown(0) && !MenuManager.Instance.IsMouseOverMenu;
        if (Game.IsPaused)
        {
            if (mouseDown || EVDAFEN.InputUtility.IsPauseDown)
            {
                UnPause();
            }
        }
    }

    void UnPause()
    {
        if (_canUnpause)
        {
            Game.Unpause();
            EVDAFEN.Audio.ResumeMusic();
            _canUnpause = false;
        }
    }

    void OnEnable()
    {
        _canUnpause = true;

        if (EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
            ButtonList.PointAt(0);

        EVDAFEN.Audio.PauseMusic();
    }
}
