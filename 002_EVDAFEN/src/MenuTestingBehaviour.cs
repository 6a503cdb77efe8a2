/*
 * Draws an immediate-mode test screen for a social platform client and drives its asynchronous
 * calls. Start installs the client as Social.Active, which every later call goes through. OnGUI
 * redraws two columns each frame: the left one authenticates, loads friends and achievements and
 * lists them, and the right one reports achievements and scores and pages through the Global
 * leaderboard. Callbacks only write the private fields, the next OnGUI pass shows whatever they
 * hold, and _lastError carries the latest status message.
 */
using Scoreloop.CoreSocial.API;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;

/// <summary>
/// Testing and example script for Scoreloop Unity plugin.
/// </summary>
public class MenuTestingBehaviour : MonoBehaviour
{
    /// <summary>
    /// Leaderboard page size: _range starts with this many entries from 0, and each paging step
    /// moves it by this amount.
    /// </summary>
    private const int ScorePageSize = 8;

    /// <summary>
    /// Null until descriptions load; both the achievement list and the Achieve something button
    /// require it.
    /// </summary>
    private IAchievementDescription[] _achievementDescriptions;
    private string _lastError = string.Empty;
    /// <summary>
    /// Text field contents for the score to submit; parsed only when Submit Score is pressed.
    /// </summary>
    private string _newScore = "10";
    private string _loadedRanking = string.Empty;

    /// <summary>
    /// Used to store achievemet information, no actual progress.
    /// </summary>
    private IAchievement[] _achievements;

    /// <summary>
    /// _scores and _scoreUsers are parallel arrays, with user i drawn beside score i, and both must
    /// be non-null for the score list and paging buttons to appear.
    /// </summary>
    private IScore[] _scores;
    private Range _range = new Range(0, ScorePageSize);
    private IUserProfile[] _scoreUsers;

    private void Start()
    {
        // Every button and label below goes through Social.Active, so the client is installed here
        // once.
        Social.Active = ScoreloopSocialClient.Create();
    }

    private void Update()
    {
    }

    private void OnGUI()
    {
        const int borderOffsetX = 30, borderOffsetY = 20;
        const int background = 40;
        const int buttonHeight = 35;

        // y advances by background (40) per row; for example, the Authenticate button lands at 20
        // + 40 + 40 = 100.
        int x = borderOffsetX, y = borderOffsetY;

        // Draw users own image
        GUI.DrawTexture(new Rect(x, y, background, background), Social.Active.localUser.image);

        // Username
        GUI.Label(new Rect(x + background + 20, y, 350, 30), Social.Active.localUser.userName);

        // Status
        GUI.Label(new Rect(x + background + 20, y + background / 2, 350, 30), Social.Active.localUser.authenticated ? "Status: authenticated" : "Status: disconnected");

        y += background;

        // Error information here
        var oldColor = GUI.color;
        // The previous colour is restored after the label, so only the error text is red.
        GUI.color = Color.red;
        GUI.Label(new Rect(x, y, 350, background * 2), _lastError ?? string.Empty);
        GUI.color = oldColor;

        y += background;

        if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Authenticate"))
        {
            Social.Active.localUser.Authenticate(result =>
                {
                    _lastError = result ? string.Empty : "Failed to authenticate";
                });
        }

        y += background;

        if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Load friends"))
        {
            Social.Active.localUser.LoadFriends(result =>
                {
                    _lastError = result ? string.Empty : "Failed to load friends";
                });
        }
        
        y += background;

        if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Load achievements"))
        {
            // First load the descriptions
            Social.Active.LoadAchievementDescriptions(achievementDescriptions =>
                {
                    _lastError = achievementDescriptions != null ? string.Empty : "Failed to load achievement descriptions";
                    _achievementDescriptions = achievementDescriptions;
                    // Achievements are cleared so the list stays hidden until the second load
                    // returns.
                    _achievements = null;
                    // Then actual achievements
                    if (_achievementDescriptions != null)
                    {
                        // Achievements are requested only once descriptions arrive, since the list
                        // pairs each description with its achievement by id.
                        Social.Active.LoadAchievements(achievements =>
                        {
                            _lastError = achievements != null ? string.Empty : "Failed to load achievements";
                            _achievements = achievements;
                        });
                    }
                });
        }

        y += background;

        // The friend list is read from the local user every frame, so it appears once LoadFriends
        // has filled it.
        foreach(var friend in Social.Active.localUser.friends)
        {
            GUI.DrawTexture(new Rect(x, y, background, background), friend.image);
            GUI.Label(new Rect(x + background + 20, y, 350, 30), friend.userName);
            GUI.Label(new Rect(x + background + 20, y + background / 2, 350, 30), friend.state.ToString());
            y += background;
        }

        if (_achievementDescriptions != null && _achievements != null)
        {
            foreach (var achievementDescription in _achievementDescriptions)
            {
                IAchievement achievement = GetAchievement(achievementDescription.id);
                GUI.DrawTexture(new Rect(x, y, background, background), achievementDescription.image);
                GUI.Label(new Rect(x + background + 20, y, 350, 30), achievementDescription.title);
                // A description with no matching achievement shows 0% progress.
                GUI.Label(new Rect(x + background + 20, y + background / 3, 350, 30), achievement != null && achievement.completed ? "YOU GOT IT!" : "Progress: " + (achievement != null ? achievement.percentCompleted : 0) + "%");
                GUI.Label(new Rect(x + background + 20, y + background * 2 / 3, 350, 30), achievementDescription.achievedDescription);
                y += background + 20;
            }
        }

        // The right column restarts at y = 60, level with the error label, at x = 380.
        y = borderOffsetY + background;
        x = 380;

        if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Achieve something"))
        {
            _lastError = _achievementDescriptions != null ? string.Empty : "No achievements loaded";
            if (_achievementDescriptions != null)
            {
                var newAchievement = Social.Active.CreateAchievement();
                // Picks the first achievement not yet completed. The id is null when achievements
                // haven't loaded or all are complete, and both cases report "All achievements are
                // gained".
                newAchievement.id = FindNonCompletedAchievementID();
                newAchievement.percentCompleted = 100;
                _lastError = newAchievement.id != null ? string.Empty : "All achievements are gained";
                if (newAchievement.id != null)
                {
                    newAchievement.ReportProgress(result =>
                    {
                        _lastError = result ? "Achievement submitted" : "Failed to submit achievement";
                        // Reloading refreshes completion state, and its callback then overwrites
                        // the submit message in _lastError.
                        Social.Active.LoadAchievements(achievements =>
                        {
                            _lastError = achievements != null ? string.Empty : "Failed to load achievements";
                            _achievements = achievements;
                        });
                    });
                }
            }
        }

        y += background;
        y += background / 3;

        _newScore = GUI.TextField(new Rect(x, y, 250, 30), _newScore);

        y += background;

        if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Submit Score"))
        {
            long result;
            // Only positive whole numbers are sent; zero, negatives and non-numeric text show an
            // error instead.
            if (long.TryParse(_newScore, out result) && result > 0)
            {
                Social.Active.ReportScore(result,
                                 "Global",
                                 success =>
                                 {
                                     _lastError = success ? "Score submitted!" : "Failed to submit score";
                                 });
            }
            else
            {
                _lastError = "Invalid score value to submit!";
            }
        }

        y += background;
        GUI.Label(new Rect(x, y, 250, 30), _loadedRanking);

        y += background / 2;

        if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Load Scores"))
        {
            DoLoadScores();
        }

        y += background;

        // Top appears only past the second page, for example at from = 16; at from = 8, Previous
        // already returns to 0.
        if (_scores != null && _scoreUsers != null && _range.from > ScorePageSize)
        {
            if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Top"))
            {
                _range = new Range(0, ScorePageSize);
                DoLoadScores();
            }
            y += background;
        }

        if (_scores != null && _scoreUsers != null && _range.from > 0)
        {
            if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Previous Range"))
            {
                // Steps back one page, clamping at 0: from 16 gives 8, and from 8 gives 0.
                _range = new Range(_range.from > ScorePageSize ? _range.from - ScorePageSize : 0, ScorePageSize);
                DoLoadScores();
            }
            y += background;
        }

        // A full page suggests more entries, so Next is offered when the last load filled the
        // range; a short page ends forward paging.
        if (_scores != null && _scoreUsers != null && _scores.Length >= _range.count)
        {
            if (GUI.Button(new Rect(x, y, 250, buttonHeight), "Next Range"))
            {
                _range = new Range(_range.from + ScorePageSize, ScorePageSize);
                DoLoadScores();
            }
            y += background;
        }

        if (_scores != null && _scoreUsers != null)
        {
            int i = 0;
            foreach (IScore score in _scores)
            {
                // Assumes the users array has an entry for each score in the same order, as
                // requested through GetUserIDs.
                GUI.DrawTexture(new Rect(x, y, background, background), _scoreUsers[i].image);
                // rank is shown plus one, treating it as zero-based.
                GUI.Label(new Rect(x + background + 20, y, 350, 30), "> " + (score.rank + 1) + ". " + score.formattedValue);
                GUI.Label(new Rect(x + background + 20, y + background / 2, 350, 30), _scoreUsers[i].userName);
                i++;
                y += background;
            }
        }
    }

    /// <summary>
    /// Linear search by id; returns null when achievements aren't loaded or none matches.
    /// </summary>
    private IAchievement GetAchievement(string id)
    {
        if (_achievements == null)
            return null;
        foreach (var achievement in _achievements)
        {
            if (achievement.id == id)
                return achievement;
        }
        return null;
    }

    private string FindNonCompletedAchievementID()
    {
        if (_achievements == null)
            return null;
        foreach (var achievement in _achievements)
        {
            if (!achievement.completed)
                return achievement.id;
        }
        return null;
    }

    /// <summary>
    /// Collects user ids in score order so the loaded users line up with _scores by index; null or
    /// empty input gives an empty array.
    /// </summary>
    private static string[] GetUserIDs(IScore[] scores)
    {
        if (scores == null || scores.Length == 0)
            return new string[] {};

        string[] result = new string[scores.Length];
        int i = 0;
        foreach (var score in scores)
        {
            result[i] = score.userID;
            Debug.Log("Adding user: " + score.userID);
            i++;
        }
        return result;
    }

    private void DoLoadScores()
    {
        // A new leaderboard object is built for each request, with the fixed id Global and the
        // current page range.
        var globalLeaderboard = Social.Active.CreateLeaderboard();
        globalLeaderboard.id = "Global";
        globalLeaderboard.range = _range;
        Social.Active.LoadScores(globalLeaderboard,
            result =>
            {
                _lastError = result ? string.Empty : "Failed to load scores";
                if (result)
                {
                    // No local score, or a negative rank, means the user is unranked; otherwise
                    // the rank is shown one-based against maxRange.
                    _loadedRanking = globalLeaderboard.localUserScore == null || globalLeaderboard.localUserScore.rank < 0 ? "Not on the leaderboard." : "Rank: " + (globalLeaderboard.localUserScore.rank + 1) + " of " + globalLeaderboard.maxRange;
                    _scores = globalLeaderboard.scores;
                    if (_scores != null && _scores.Length > 0)
                    {
                        // Cleared so the score list hides until users for the new page arrive.
                        _scoreUsers = null;
                        // Load users for scores
                        Social.Active.LoadUsers(GetUserIDs(_scores), users =>
                        {
                            _lastError = users != null ? string.Empty : "Failed to load users for scores";
                            _scoreUsers = users;
                            Debug.Log("Scores: " + _scores.Length + ", Users: " + (users != null ? users.Length : 0));
                        });
                    }
                }
                else
                {
                    // On failure the scores are dropped, which hides the list and all paging
                    // buttons.
                    _scores = null;
                }
            });
    }
}
