/*
 * Lays pages out in a horizontal row PageSpacing apart with the current page at x = 0, and moves
 * between them by index. AddPage and RemovePage relayout instantly, while GoToPage, the Next and
 * Prev handlers and the CurrentPageIndex setter tween every page over PageFlipTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PaginatedMenu : MonoBehaviour
{
	public float PageFlipTime = 0.2f;
	public float PageSpacing = 4f;
	
	List<Transform> _pages = new List<Transform>();
	int _currentPageIndex;
	
	public Transform CurrentPage
	{
		get
		{
			// With no pages the index is 0, which equals the count, so this returns null.
			if (_currentPageIndex < _pages.Count)
			{
				return _pages[_currentPageIndex];
			}
			return null;
		}
	}
	
	public int CurrentPageIndex
	{
		get
		{
			return _currentPageIndex;
		}
		set
		{
			// Passing false makes the setter animate the move.
			GoToPage(value, false);
		}
	}
	
	Vector3 GetDesiredPositionForPage(int pIndex, int pCenterPageIndex)
	{
		// Example: spacing 4 with page 1 current puts page 0 at x = -4, page 1 at 0 and page 2 at
		// 4.
		return Vector3.right * (pIndex - pCenterPageIndex) * PageSpacing;
	}
	
	void TouchNext()
	{
		OnButton("Next");
	}
	
	void TouchPrev()
	{
		OnButton("Prev");
	}
	
	void OnButton(string pId)
	{
		if (pId == "Next")
		{
			if (_currentPageIndex < _pages.Count - 1)
			{
				GoToPage(_currentPageIndex + 1, false);
			}
		}
		else if (pId == "Prev")
		{
			if (_currentPageIndex > 0)
			{
				GoToPage(_currentPageIndex - 1, false);
			}
		}
	}

	public void AddPage(Transform pPage)
	{
		_pages.Add(pPage);
		LayoutPages(true);
	}
	
	public void RemovePage(Transform pPage)
	{
		_pages.Remove(pPage);
		// The index stays on an existing page and the pages left snap into place.
		_currentPageIndex = Mathf.Max(0, Mathf.Min(_currentPageIndex, _pages.Count - 1));
		LayoutPages(true);
	}
	
	void LayoutPages(bool pInstantly)
	{
		if (pInstantly)
		{
			for (int i = 0; i < _pages.Count; ++i)
			{
				_pages[i].localPosition = GetDesiredPositionForPage(i, _currentPageIndex);
			}
		}
		else
		{
			for (int i = 0; i < _pages.Count; ++i)
			{
				Go.to(_pages[i], PageFlipTime, new GoTweenConfig().localPosition(GetDesiredPositionForPage(i, _currentPageIndex)));
			}
		}
	}
	
	public void GoToPage(int pIndex, bool pInstantly)
	{
		// An out-of-range index only logs a warning, and moving to the current page returns
		// without a relayout.
		if (pIndex < 0 || pIndex >= _pages.Count)
		{
			Debug.LogWarning("Invalid page index " + pIndex);
			return;
		}
		
		if (_currentPageIndex == pIndex)
		{
			return;
		}
		
		_currentPageIndex = pIndex;
		LayoutPages(pInstantly);
	}
}
