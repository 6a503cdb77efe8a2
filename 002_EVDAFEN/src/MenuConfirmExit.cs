/*
 * Asks whether to quit; "No" returns to the main menu, "Yes" quits the application.
 */
using EVDAFEN;

using UnityEngine;

public class MenuConfirmExit : MonoBehaviour 
{
	public TextButtonList ButtonList;
	
	void Start () 
	{
		ButtonList.onButtonResponse += OnListButton;
		ButtonList.AddMenuButton("No", LanguageManager.Instance.GetText("gn.no"), "MainMenu");
		ButtonList.AddResponseButton("Yes", LanguageManager.Instance.GetText("gn.yes"));
	}
	
	void OnListButton(string pID)
	{
		if (pID == "Yes")
		{
			// Only the "Yes" response needs handling, since "No" is a menu button that navigates
			// on its own.
			Application.Quit();
		}
	}
	
	void OnEnable()
	{
	}
}
