/*
 * Places pooled markers for contacts' floor scores, each lined up with its floor as seen through
 * the game camera. Reset, which also runs on every game restart, recycles all markers and, when
 * authorized, requests contacts' FLOOR scores sorted in ascending order. Each Update, RefillIcons
 * takes entries in order until PreviewStackCount markers sit in the preview stack.
 * UpdateIndicatorPositions then places and scales the markers and recycles those at the front
 * whose world Y drops below -1.5.
 */
using System;
using System.Collections.Generic;
using EVDAFEN;
using Quaravel;
using UnityEngine;

public class FriendScoreOrganizer : MonoBehaviour
{
    public float PreviewStackSpacing = 1.5f;
    public float PreviewStackMargin = 1.5f;
    /// <summary>
    /// The number of markers the preview stack holds; each stacked marker moves the shrink amount
    /// on by 1 / PreviewStackCount.
    /// </summary>
    public int PreviewStackCount = 2;
    public Camera MenuCamera;
    public GameController GameController;
    public FriendScoreIndicator IndicatorPrefab;
    public AnimationCurve PreviewStackCurve;
    LinkedList<FriendScoreIndicator> _activeIndicators = new LinkedList<FriendScoreIndicator>();
    PrefabPool _pool;

    void Start()
    {
        _pool = new PrefabPool(IndicatorPrefab, 5);
        GameController.GameRestarted += Reset;
    }

    List<LeaderboardEntry> _allSortedEntries;
    int _nextEntryToGenerate;
    public void Reset()
    {
        if (QuaravelManager.Instance.IsAuthorized)
        {
            // Set to null until the scores arrive, so RefillIcons adds nothing in the meantime.
            _allSortedEntries = null;
            QuaravelManager.Instance.GetScores(HighscoreCategory.FLOOR, LeaderboardViewType.Contacts).Wait((List<LeaderboardEntry> entries) =>
            {
                _allSortedEntries = entries;
                _allSortedEntries.Sort((LeaderboardEntry a, LeaderboardEntry b) =>
                {
                    return a.Score.CompareTo(b.Score);
                });
            });
        }
        else
        {
            _allSortedEntries = new List<LeaderboardEntry>();
        }

        // Recycles every marker and restarts generation from the lowest score.
        foreach (var indicator in _activeIndicators)
        {
            _pool.Recycle(indicator);
        }
        _activeIndicators.Clear();
        _nextEntryToGenerate = 0;
    }

    void Update()
    {
        RefillIcons();
        UpdateIndicatorPositions();
    }

    void RefillIcons()
    {
        if (_allSortedEntries != null)
        {
            // Fill in missing icons.
            int indicatorsNeeded = PreviewStackCount;
            // Counts the markers already in the stack, stopping once enough are found.
            foreach (var indicator in _activeIndicators)
            {
                if (WouldIconBeInPreviewStack(indicator.Entry))
                {
                    indicatorsNeeded--;

                    if (indicatorsNeeded <= 0)
                        break;
                }
            }

            // Ends when the stack is full or the entries run out, and entries already taken are
            // never revisited until Reset.
            while (indicatorsNeeded > 0 && _nextEntryToGenerate < _allSortedEntries.Count)
            {
                var entry = _allSortedEntries[_nextEntryToGenerate];
                _nextEntryToGenerate++;

                if (entry.Score <= 0)
                    continue; // Don't show zero or negative scores.

                FriendScoreIndicator indicator = _pool.Take() as FriendScoreIndicator;
                indicator.Entry = entry;
                // Parenting to the organizer makes local positions relative to it.
                indicator.transform.parent = transform;
                _activeIndicators.AddLast(indicator);

                if (WouldIconBeInPreviewStack(entry))
                {
                    indicatorsNeeded--;
                }
            }
        }
    }

    bool WouldIconBeInPreviewStack(LeaderboardEntry pEntry)
    {
        // True when the marker would sit in the preview stack, by UpdateIndicatorPositions' test.
        return GetInterfacePointForEntry(pEntry) > -PreviewStackSpacing;
    }

    /// <summary>
    /// Maps the floor's world height to the screen through the game camera, then into menu-camera
    /// space, and returns its Y relative to this object.
    /// </summary>
    float GetInterfacePointForEntry(LeaderboardEntry pEntry)
    {
        Vector3 userFloorPos = new Vector3(0, GameController.LevelGenerator.FloorNumberToWorldHeight(pEntry.Score));
        Vector3 iconScreenPos = GameController.Camera.GetComponent<Camera>().WorldToScreenPoint(userFloorPos);
        Vector3 indicatorInterfacePos = MenuCamera.ScreenToWorldPoint(iconScreenPos);
        return indicatorInterfacePos.y - transform.position.y;
    }

    void UpdateIndicatorPositions()
    {
        const float zSpacing = 1f;

        float z = 0;
        float inPreviewStackAmount = 0;
        for (LinkedListNode<FriendScoreIndicator> node = _activeIndicators.First; node != null; node = node.Next)
        {
            FriendScoreIndicator ind = node.Value;
            float interfacePos = GetInterfacePointForEntry(ind.Entry);

            // Clamped so no marker sits higher than -PreviewStackSpacing, which is where the stack
            // begins.
            ind.transform.localPosition = new Vector3(0, Mathf.Min(-PreviewStackSpacing, interfacePos), z);
            if (interfacePos > -PreviewStackSpacing)
            {
                // If Evaluate(t) = t, the first stacked marker gets scale 1 at -1.5, the second (t
                // = 0.5) gets scale 0.8 at -0.75, and the third gets scale 0.6 at 0.
                float scaled = PreviewStackCurve.Evaluate(Mathf.Clamp01(inPreviewStackAmount));
                float scale = 0.6f + (1 - scaled) * 0.4f;
                inPreviewStackAmount = Mathf.Clamp01(inPreviewStackAmount + 1.0f / PreviewStackCount);
                ind.transform.localScale = new Vector3(scale, scale, 1);
                ind.transform.localPosition = new Vector3(0, -PreviewStackSpacing * (1 - scaled), z);
            }
            else
            {
                // Way above. No scale.
                ind.transform.localScale = Vector3.one;

                // Animate nicely
                inPreviewStackAmount = (1 - Mathf.Clamp01((-PreviewStackSpacing - interfacePos) / PreviewStackMargin)) / PreviewStackCount;
            }

            // Each marker gets its own depth, so overlapping markers draw in list order.
            z += zSpacing;
        }

        // Remove icons at the bottom.
        const float iconDestroyPoint = -1.5f;
        // Only the front is checked, because the list runs from the lowest score upward.
        while (_activeIndicators.First != null && _activeIndicators.First.Value.transform.position.y < iconDestroyPoint)
        {
            _pool.Recycle(_activeIndicators.First.Value);
            _activeIndicators.RemoveFirst();
        }
    }
}
