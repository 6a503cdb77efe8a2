/*
 * A scrollable page of rows that can hold child pages, forming a tree under the debug UI's main
 * menu. The Add methods append rows in draw order, and AddMenu also creates a child page and a row
 * that opens it. Only one child is shown at a time: _subMenu marks it, and _animationDirection
 * with _animationStartTime drive its slide in (1) or out (-1). Update scrolls the page in view
 * from mouse drags and recurses into the shown child. Draw stacks the rows below the header,
 * records their total height for the next Update, then draws the child on top.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Quaravel.DebugTools
{
	public sealed class Menu
	{
		private string _name;

		private Action OnBackCallback;
		private Action OnCloseCallback;

		private MCHeader _header; 
		private MCBackground _background = new MCBackground();
		private MCFooter _footer = new MCFooter(string.Empty);

		private Menu _subMenu;
		private List<Menu> _subMenus = new List<Menu>();
		private Menu _parent;
		private List<MenuComponent> _components = new List<MenuComponent>();
		/// <summary>
		/// Holds only the row of the most recently added submenu, which is the only row
		/// MenuButtonTexture changes.
		/// </summary>
		private MCMenuButton _menuButton;

		private int _animationDirection = 0;
		/// <summary>
		/// Starting 100 seconds ahead keeps progress at 0, so an idle menu draws unshifted until a
		/// slide starts.
		/// </summary>
		private float _animationStartTime = Time.realtimeSinceStartup + 100;

		public Texture2D MenuButtonTexture { set { if(_menuButton != null) { _menuButton.Settings.Texture = value; } } }
		
		public Menu(string pHeader, string pFooter, Menu pParent, Action pOnBackCallback, Action pOnCloseCallback)
		{
			_name = pHeader;
			
			_parent = pParent;
			OnBackCallback = pOnBackCallback;
			OnCloseCallback = pOnCloseCallback;

			_header = new MCHeader(pHeader, OnBackCallback, OnCloseCallback, _parent != null);
			_footer = new MCFooter(pFooter);
		}

		private int _totalComponentHeight = 0;
		private float _scrollingPosition = 0;
		private float _wantedScrollingPosition = 0;
		/// <summary>
		/// Seconds of recent drag left: set to 0.1 while a drag is past the threshold and counted
		/// down after release; rows take no clicks while it is above 0.
		/// </summary>
		private float _isScrolling = 0;

		private float _touchOrigin = 0;
		private float _scrollOrigin = 0;
		
		private float _lastMousePosition = 0;
		private float _scrollDelta = 0;
		private float _scrollEase = 0;

		private void SetAnimationDirection(int pDirection)
		{
			_animationDirection = pDirection;
			_animationStartTime = Time.realtimeSinceStartup;
		}

		internal static float GetEaseOutCurve(float pTimeToMeasureFrom, float pSpeed = 0.33f)
		{
			float currentTime = Mathf.Clamp01((Time.realtimeSinceStartup - pTimeToMeasureFrom) / pSpeed);
			// Cubic ease-out over pSpeed seconds, e.g. half the time gone gives 1 − 0.5³ = 0.875;
			// before the start time it is 0, and after pSpeed it is 1.
			return 1 - Mathf.Pow(1 - currentTime, 3);
		}

		public string Name { get { return _name; } }

		public void Clear()
		{
			for (int i = 0; i < _components.Count; i++) 
			{
				_components[i].Destroy();
			}
			for (int i = 0; i < _subMenus.Count; i++) 
			{
				_subMenus[i].Destroy();
			}
			
			_components.Clear();
			_subMenus.Clear();
			_subMenu = null;
		}

		internal void Destroy()
		{
			Clear();

			_parent = null;
			OnBackCallback = null;
			OnCloseCallback = null;
		}

		internal void OnDebugUIOpen()
		{
			for (int i = 0; i < _subMenus.Count; i++) 
			{
				_subMenus[i].OnDebugUIOpen();
			}

			// Opening always starts at the root page scrolled to the top, with every child reset
			// the same way.
			_subMenu = null;

			ResetScroll();
		}

		internal void OnDebugUIClose()
		{
			for (int i = 0; i < _subMenus.Count; i++) 
			{
				_subMenus[i].OnDebugUIClose();
			}

			// On close only the root forgets its shown child and its scroll; child pages keep
			// theirs until the next open resets them.
			if(_parent == null)
			{
				_subMenu = null;

				ResetScroll();
			}
		}

		private void ResetScroll()
		{
			_scrollingPosition = _wantedScrollingPosition = _scrollDelta = _isScrolling = 0;
		}

		public void AddSubtitle(string pText)
		{
			AddSubtitle(pText, null);
		}

		public void AddSubtitle(string pText, Action<ComponentSettings> pOnDrawCallback)
		{
			MenuComponent component = new MCSubtitle(pText);
			component.OnDrawCallback = pOnDrawCallback;

			_components.Add(component);
		}

		public void AddImage(string pText, Texture2D pTexture, Action<ComponentSettings> pOnDrawCallback)
		{
			MenuComponent component = new MCImage(pText);
			component.Settings.Texture = pTexture;
			component.OnDrawCallback = pOnDrawCallback;
			
			_components.Add(component);
		}

		public void AddButton(string pText, Action pOnClickCallback)
		{
			AddButton(pText, pOnClickCallback, null);
		}

		public void AddButton(string pText, Action pOnClickCallback, Action<ComponentSettings> pOnDrawCallback)
		{
			MCButton button = new MCButton(pText);
			button.OnClickCallback = pOnClickCallback;
			button.OnDrawCallback = pOnDrawCallback;

			_components.Add(button);
		}

		internal MCToggleButton AddToggleButton(string pText, bool pToggleValue)
		{
			MCToggleButton toggleButton = new MCToggleButton(pText, pToggleValue);
			_components.Add(toggleButton);
			return toggleButton;
		}

		public void AddInformation(string pText, string pDescription)
		{
			AddInformation(pText, pDescription, null);
		}
		
		public void AddInformation(string pText, string pDescription, Action<ComponentSettings> pOnDrawCallback)
		{
			MCInformation information = new MCInformation(pText, pDescription);
			information.OnDrawCallback = pOnDrawCallback;

			_components.Add(information);
		}

		public Menu AddMenu(string pText)
		{
			return AddMenu(pText, null);
		}

		public Menu AddMenu(string pText, Action pOnClickCallback)
		{
			// The child's back callback slides this menu's child out, its footer repeats this
			// footer's text, and it shares this menu's close callback.
			Menu newMenu = new Menu(pText, _footer.Settings.Text, this, delegate { SetAnimationDirection(-1); }, OnCloseCallback);

			_menuButton = new MCMenuButton(pText, newMenu);
			_menuButton.OnClickCallback = delegate
			{
				_subMenu = newMenu;
				SetAnimationDirection(1);
			};
			if(pOnClickCallback != null)
			{
				_menuButton.OnClickCallback += pOnClickCallback;
			}

			_subMenus.Add(newMenu);
			_components.Add(_menuButton);

			return newMenu;
		}

		public bool DeleteSubMenu(string pMenuName)
		{
			int best = -1;
			// Only the first page with that name is deleted.
			for (int i = 0; i < _subMenus.Count; i++) 
			{
				if(_subMenus[i].Name == pMenuName)
				{
					best = i;
					break;
				}
			}

			if(best != -1)
			{
				return DeleteSubMenu(_subMenus[best]);
			}

			return false;
		}

		public bool DeleteSubMenu(Menu pMenu)
		{
			// Walks backwards so RemoveAt does not skip the next entry; every row linking to pMenu
			// is removed.
			for (int i = _components.Count - 1; i >= 0; i--) 
			{
				if(_components[i] is MCMenuButton)
				{
					MCMenuButton button = _components[i] as MCMenuButton;
					if(button.Link == pMenu)
					{
						button.Destroy();
						_components.RemoveAt(i);
					}
				}
			}
			
			pMenu.Destroy();

			return _subMenus.Remove(pMenu);
		}

		internal void Update(float pScale)
		{
			// Only the page in view reads input; a parent whose child is fully shown still eases
			// toward its last target below.
			if(_subMenu == null || _animationDirection != 0)
			{
				// E.g. screen height 1920 at scale 1.25 leaves 1920 − (120 + 80) × 1.25 = 1670
				// pixels; _totalComponentHeight comes from the previous Draw.
				float viewableAreaHeight = Screen.height - ((_header.Height + _footer.Height) * pScale);
				bool canScroll = _totalComponentHeight > viewableAreaHeight;
				if(!canScroll)
				{
					_wantedScrollingPosition = 0;
				}
				else
				{
					if(Input.GetMouseButtonDown(0))
					{
						_touchOrigin = Input.mousePosition.y;
						_lastMousePosition = _touchOrigin;
						_scrollOrigin = _scrollingPosition;
					}
					if(Input.GetMouseButton(0)) 
					{
						// Integer threshold of a fiftieth of the screen height, e.g. 38 pixels at
						// 1920, before a press counts as a drag.
						if(Mathf.Abs(_touchOrigin - Input.mousePosition.y) > Screen.height / 50)
						{
							_isScrolling = 0.1f;
						}
						// Scroll positions are 0 at the top and negative further down.
						// Input.mousePosition.y grows upward, so dragging up makes the target more
						// negative and moves the rows up.
						_wantedScrollingPosition = _scrollOrigin - (Input.mousePosition.y - _touchOrigin);
						_scrollDelta = _lastMousePosition - Input.mousePosition.y;
						_lastMousePosition = Input.mousePosition.y;
					}
					if(!Input.GetMouseButton(0))
					{
						// After release, the last per-frame drag delta decays and keeps being
						// added, which gives inertia.
						_scrollDelta = Mathf.Lerp(_scrollDelta, 0, Time.deltaTime * 1);
						_wantedScrollingPosition += _scrollDelta;
						
						_isScrolling -= Time.deltaTime;
					}

					if(_wantedScrollingPosition > 0)
					{
						_wantedScrollingPosition = 0;
					}
					// E.g. content 2000 high in a 1670 area clamps the target to −330.
					if(_wantedScrollingPosition < viewableAreaHeight - _totalComponentHeight)
					{
						_wantedScrollingPosition = viewableAreaHeight - _totalComponentHeight;
					}
				}
			}

			// Follows the target quickly (rate near 32) while pressed and slowly (near 4)
			// otherwise.
			_scrollEase = Mathf.Lerp(_scrollEase, Input.GetMouseButton(0) ? 32 : 4, Time.deltaTime * 4);
			_scrollingPosition = Mathf.Lerp(_scrollingPosition, _wantedScrollingPosition, Time.deltaTime * _scrollEase);

			if(_subMenu != null)
			{
				_subMenu.Update(pScale);
			}
		}

		internal void Draw(float pScale, Vector2 pOffset, Vector3 pBaseOffset)
		{
			Vector2 elementOffset = Vector2.zero;
			Vector2 newSubMenuOffset = Vector2.zero;

			float progress = GetEaseOutCurve(_animationStartTime);
			float currentValue = _animationDirection == -1 ? progress : 1 - progress;
			// During slide-in the child moves from the right edge to 0 while this page moves left
			// by up to a fifth of the width; slide-out reverses both. E.g. width 1080 and progress
			// 0.875 on slide-in: child x 135, this page x −189.
			if(progress < 1)
			{
				newSubMenuOffset.x = Screen.width *currentValue;
				elementOffset.x = -(Screen.width / 5f) * (1-currentValue);
			}
			else
			{
				if(_animationDirection == -1)
				{
					// The child stays set through the slide-out so it keeps drawing, and is
					// dropped only once the slide ends.
					_subMenu = null;
				}
				_animationDirection = 0;
			}
			
			if(_subMenu == null || _animationDirection != 0)
			{
				GUI.color = Color.white;

				Vector2 actualOffset = new Vector2(pBaseOffset.x + pOffset.x + elementOffset.x, pBaseOffset.y + pOffset.y  + elementOffset.y + (_header.Height *pScale));

				_background.Draw(pScale, actualOffset);

				_totalComponentHeight = 0;
				int lastType = 0;
				for(int i = 0; i < _components.Count; i++)
				{
					// Consecutive Button and Image rows alternate white and light grey, starting
					// with white, and any other type resets the count; e.g. Subtitle, Button,
					// Button, Button draws white, white, grey, white.
					GUI.color = lastType %2 == 1 ? new Color(0.9f,0.9f,0.9f, 1) : Color.white;
					_components[i].CanInteract = _isScrolling <= 0 && _animationDirection == 0;
					Vector2 newOffset = new Vector2(actualOffset.x, actualOffset.y + Mathf.RoundToInt(_scrollingPosition));
					int heightUsed = _components[i].Draw(pScale, newOffset);
					actualOffset.y += heightUsed;
					_totalComponentHeight += heightUsed;
					lastType = (_components[i].Type == MenuComponentType.Button || _components[i].Type == MenuComponentType.Image) ? lastType + 1 : 0; 
				}

				GUI.color = Color.white;
				// Header and footer are drawn after the rows, so they cover rows scrolled beneath
				// them. They use only the base offset, so a child's header is drawn over the
				// parent's in place rather than sliding.
				_header.Draw(pScale, new Vector2(pBaseOffset.x, 0));
				_footer.Draw(pScale, new Vector2(pBaseOffset.x, Screen.height - (_footer.Height * pScale)));
			}
			if(_subMenu != null)
			{
				_subMenu.Draw(pScale, newSubMenuOffset, pBaseOffset);
			}
		}
	}
}
