/*
 * Shows a leaderboard entry's score and portrait. Setting Entry writes the score, shows the
 * default portrait and requests the user's avatar.
 */
using UnityEngine;
using Quaravel;

public class FriendScoreIndicator : MonoBehaviour
{
    public MeshRenderer Portrait;
    public tk2dTextMesh ScoreText;
    public Texture2D DefaultPortrait;
    private LeaderboardEntry _entry;

    public LeaderboardEntry Entry
    {
        get { return _entry; }
        set
        {
            _entry = value;
            ScoreText.text = _entry.Score.ToString();
            ScoreText.Commit();
            Portrait.material.mainTexture = DefaultPortrait;
            LeaderboardEntry requested = _entry;
            EVDAFEN.QuaravelManager.Instance.Connection.Users.GetUser(_entry.User.UserId).GetAvatar().Wait((pAvatar) =>
            {
                // The check against the captured entry drops an avatar that arrives after this
                // indicator has been given a different entry.
                if (_entry == requested && pAvatar != null && pAvatar.HasTexture)
                {
                    Portrait.material.mainTexture = pAvatar.Texture;
                }
            });
        }
    }
}
