using UnityEngine;
using System.Collections.Generic;

using EVDAFEN;
using Quaravel;

/// <summary>
/// One scrollable highscore page that lays out headers and text and fills in leaderboard rows from
/// an async request.
/// </summary>
public class HighscorePage : MonoBehaviour {

	public MenuTextField TextField;
	public MenuWindow ScrollContainer;

	private Quaravel.Async<List<Quaravel.LeaderboardEntry>> _currentRequest = null;

	private void Start()
	{
	}
	
	private void OnEnable()
	{
	}

	public void Clear()
	{
		TextField.Clear();
	}

	public HighscoreCategoryMenu AddTopMenu()
	{
		// Each gap is 0.075 less 0.009; three gaps follow the menu to clear room beneath it.
		TextField.AddSpace(0.075f - 0.009f);
		var menu = TextField.AddMenu();
		TextField.AddSpace(0.075f - 0.009f);
		TextField.AddSpace(0.075f - 0.009f);
		TextField.AddSpace(0.075f - 0.009f);

		return menu;
	}

	public void AddTopHeader(string pText)
	{
		TextField.AddText(MenuTextField.TextType.Large, pText, TextAnchor.UpperCenter, TextAlignment.Center);
		TextField.AddSpace(0.06f);
	}

	public void AddHeader(string pText)
	{
		TextField.AddSpace(0.06f);
		TextField.AddText(MenuTextField.TextType.Large, pText, TextAnchor.MiddleLeft, TextAlignment.Left);
		TextField.AddLine(-0.05f);
		TextField.AddSpace(0.06f);
	}

	public void AddText(string pText)
	{
		TextField.AddText(MenuTextField.TextType.Medium, pText, TextAnchor.MiddleLeft, TextAlignment.Left);
	}
	
	public void ScrollDown()
	{
		ScrollContainer.SetScrollY(ScrollContainer.ScrollPosition.y + 0.15f);
	}

	public void ScrollUp()
	{
		ScrollContainer.SetScrollY(ScrollContainer.ScrollPosition.y - 0.15f);
	}

	/// <summary>
	/// Starts a new request; any earlier one still in flight is ignored when it returns.
	/// </summary>
	public void PopulateScores(HighscoreCategory category, LeaderboardViewType view)
	{
		_currentRequest = QuaravelManager.Instance.GetScores(category, view);
		// Captured so the callback can tell whether it is still the latest request.
		var localRequest = _currentRequest;
		
		_currentRequest.Wait((List<Quaravel.LeaderboardEntry> entries) => {
			// Request has been overwritten? (a new one has overwritten this one)
			if (_currentRequest != localRequest)
			{
				// Don't continue...
				return;
			}

			// The page may have been destroyed before the reply arrives.
			if (TextField == null)
			{
				return;
			}

			bool ourUserIsIncluded = false;					// Use this to determine if our user is already in the Quaravel leaderboard list

			Quaravel.UserInfo userInfo = QuaravelManager.Instance.UserInfo;

			for (int i=0; i<entries.Count; i++)
			{
				Quaravel.LeaderboardEntry entry = entries[i];
				TextField.AddQuaravelScore(entry.Score, entry.User.Nickname, entry.User.UserId);

				// Check for our user in the leaderboard list and set indicator accordingly
				if (userInfo != null && entry.User.UserId == userInfo.UserId)
				{
					ourUserIsIncluded = true;
				}
			}

			// If the user is not in the online list, their local best is appended so they still
			// see a score.
			if (!ourUserIsIncluded)
			{
				// We didn't have our user's entry in the leaderboard, this might mean we are apparently signed in as a Guest.
				// Check our local leaderboard to see if we have a score for this category.

				bool shouldIncludeLocalEntry = true;
				
				// A daily or weekly view only shows the local best if the player actually played
				// in that period.
				if ((view == LeaderboardViewType.Daily && !PlayerStats.PlayedToday) ||
				    (view == LeaderboardViewType.Weekly && !PlayerStats.PlayedThisWeek))
				{
					shouldIncludeLocalEntry = false;
				}

				// Asks for the single top local entry for this category.
				List<EVDAFEN.LeaderboardManager.LeaderboardEntry> localLeaderboardEntries = ItcHighscores.Instance.LocalBoard.GetScoresSync(category.LeaderboardId, 1, 0, 0);
				
				// Without user info there is no name or id to show, so the local row is skipped.
				if (localLeaderboardEntries.Count > 0 && shouldIncludeLocalEntry && userInfo != null)
				{
					TextField.AddQuaravelScore(localLeaderboardEntries[0].Score, userInfo.Nickname, userInfo.UserId);
				}
			}

			//Remove spinner
			Spinner spinner = GetComponentInChildren<Spinner>();
			if (spinner != null)
			{
				spinner.GetComponent<Renderer>().enabled = false;
			}
			
			
			return;
		});
	}
}
