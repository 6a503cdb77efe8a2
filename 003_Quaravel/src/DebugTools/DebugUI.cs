/*
 * Builds the root debug menu and drives its slide in and out. The menu is filled from the three
 * Connect menu handlers, plus store and authorization buttons when a Connect object exists. Open
 * and Close only set an animation direction and start time. OnGUI turns the eased progress into a
 * horizontal offset, draws the menu with it and, once a slide-out ends, hides the UI and fires
 * OnClose. While hidden, OnGUI instead labels the backend host in the bottom-left corner when it
 * differs from the production host.
 */
using UnityEngine;
using System;

namespace Quaravel.DebugTools
{
	public sealed class DebugUI
	{
		/// <summary>
		/// Starting the clock 100 seconds ahead keeps the eased progress at 0 until Open sets a
		/// real start time.
		/// </summary>
		private float _animationStartTime = Time.realtimeSinceStartup + 100;
		private bool _isVisible = false;
		private Menu _mainMenu;
		private Vector2 _offset = Vector2.zero;
		
		private int _animationDirection = 0;
		private string _versionText = "Version text missing";

		private Connect _connectObject;

		private Action _onOpen;
		private Action _onClose;

		ConnectSettingsMenuHandler _connectSettings;
		ConnectInformationMenuHandler _connectInformation;
		ConnectDeltaDNAMenuHandler _connectDeltaDNA;

		public DebugUI(Connect pConnectObject)
		{
			_connectObject = pConnectObject;

			Initialize();
		}

		public Action OnOpen { get { return _onOpen; } set { _onOpen = value; } }
		public Action OnClose { get { return _onClose; } set { _onClose = value; } }

		public string VersionText { get { return _versionText; } set { _versionText = value; } }
		public Menu MainMenu { get { return _mainMenu; } }

		public bool IsVisible { get { return _isVisible; } }

		private void Initialize()
		{
			_versionText = "SDK Version - " + Connect.SDKVersion.ToString() + "; Game Version - " + Connect.GameBundleVersion; 
			
			// The root has no parent, so its header shows no back button; the header's Close
			// button calls Close, which starts the slide-out.
			_mainMenu = new Menu("Quaravel Debug Menu", _versionText, null, OnClose, delegate { Close(); });
			_mainMenu.AddSubtitle("SoldeNo SDK");

			_connectInformation = new ConnectInformationMenuHandler();
			_connectInformation.Create(_mainMenu, _connectObject);

			_connectSettings = new ConnectSettingsMenuHandler();
			_connectSettings.Create(_mainMenu, _connectObject);

			_connectDeltaDNA = new ConnectDeltaDNAMenuHandler();
			_connectDeltaDNA.Create(_mainMenu, _connectObject);

			if(_connectObject != null)
			{
				_mainMenu.AddButton("Open App Store", delegate { _connectObject.OpenAppStore(); });
				_mainMenu.AddButton("Open Quaravel", delegate { _connectObject.OpenQuaravel(); });
				// The label chosen here covers only the first draw; OnAuthorizeButtonDraw rewrites
				// it on each draw so it follows the current authorization state.
				_mainMenu.AddButton(_connectObject.IsAuthorized ? "Deauthorize" : "Authorize", OnAuthorizeClick, OnAuthorizeButtonDraw);
			}
		}

		private void OnAuthorizeButtonDraw(ComponentSettings pSettings)
		{
			pSettings.Text = _connectObject.IsAuthorized ? "Deauthorize" : "Authorize";
		}

		private void OnAuthorizeClick()
		{
			if(_connectObject.IsAuthorized)
			{
				_connectObject.Deauthorize();
			}
			else
			{
				_connectObject.Authorize();
			}
		}

		/// <summary>
		/// Divides the longer screen side by 1536, e.g. 1920x1080 gives 1.25; every size in the
		/// menu is multiplied by it.
		/// </summary>
		public float Scale { get { return (Mathf.Max(Screen.height, Screen.width) / 1536.0f);  } }

		public void Open()
		{
			// _isVisible stays true until a slide-out finishes, so Open does nothing during a
			// close, and Close does nothing during an open because the direction is then 1.
			if(!_isVisible)
			{
				_isVisible = true;
				_animationDirection = 1;
				_animationStartTime = Time.realtimeSinceStartup;

				_mainMenu.OnDebugUIOpen();

				if(OnOpen != null)
				{
					OnOpen();
				}
			}
		}

		public void Close()
		{
			if(_isVisible && _animationDirection == 0)
			{
				_animationDirection = -1;
				_animationStartTime = Time.realtimeSinceStartup;
			}
		}

		public void Destroy()
		{
			_connectInformation.Destroy();
			_connectSettings.Destroy();
			_connectDeltaDNA.Destroy();

			_mainMenu.Destroy();

			_mainMenu = null;
			_connectInformation = null;
			_connectSettings = null;
			_connectDeltaDNA = null;
		}

		public void Update()
		{
			if(!_isVisible) { return; }

			_mainMenu.Update(Scale);
		}

		public void OnGUI()
		{
			if(!_isVisible)
			{
				if(_connectObject != null && _connectObject.BackendApiHost.Host != HostConfiguration.ProductionHost.Host)
				{
					float width = 300 * Scale;
					float height = 40 * Scale;
					Rect connectRect = new Rect(0, Screen.height - height, width, height);
					GUI.Box(connectRect, string.Empty);
					GUI.Label(connectRect, "<size=" + (int)(25 * Scale) + "> " + _connectObject.BackendApiHost.Host+"</size>");
				}
				return;
			}

			GUI.color = Color.white;

			float progress = Menu.GetEaseOutCurve(_animationStartTime);
			float currentValue = _animationDirection == -1 ? progress : 1 - progress;
			// Direction squared is 1, so the offset is Screen.width × currentValue: opening slides
			// from the right edge to 0, closing from 0 to the right edge; e.g. width 1080 and
			// progress 0.875 while opening gives 1080 × 0.125 = 135.
			_offset.x = Screen.width * _animationDirection * (currentValue * _animationDirection);

			// Visibility and OnClose change only here, after the ease reaches 1, so the menu stays
			// drawn for the whole slide-out.
			if(progress >= 1)
			{
				if(_animationDirection == -1)
				{
					_isVisible = false;
					_mainMenu.OnDebugUIClose();
					if(OnClose != null)
					{
						OnClose();
					}
				}
				_animationDirection = 0;
			}
			
			_mainMenu.Draw(Scale, Vector2.zero, _offset);
		}
	}
}
