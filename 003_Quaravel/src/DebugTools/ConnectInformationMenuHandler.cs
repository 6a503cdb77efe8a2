using Quaravel.JSON;
using UnityEngine;

namespace Quaravel.DebugTools
{
	// MenuHandler Sealed Class
	///
	/// 
	/// Menu handlers are classes that control different sections of the DebugMenu, which drastically improves
	/// code readablity and organisation when compared to having the entirety of the DebugMenu code in one file.
	/// 
	/// If the connect object is not null the information items are created,
	/// otherwise a warning message is added instead.
	internal sealed class ConnectInformationMenuHandler
	{
		/// <summary>
		/// The information menu.
		/// </summary>
		private Menu _informationMenu;
		
		/// <summary>
		/// The _connect object.
		/// </summary>
		private Connect _connectObject;

		/// <summary>
		/// The object does nothing until Create is called with a parent menu.
		/// </summary>
		public ConnectInformationMenuHandler()
		{
		}

		/// <summary>
		/// Create the specified pParent and pConnectObject.
		/// </summary>
		/// <param name="pParent">P parent.</param>
		/// <param name="pConnectObject">P connect object.</param>
		public void Create( Menu pParent, Connect pConnectObject )
		{
			// Create the menu
			_informationMenu = pParent.AddMenu( "Connect Information" );
			
			// Create a connect object to use internally
			_connectObject = pConnectObject;

			// If connectObject it not null, proceed with creating this menu
			if( _connectObject != null )
			{
				// Only reached with a non-null connect object, because every item below reads from
				// it.
				CreateInformationMenu();
			}
			else
			{
				// ConnectObject not initialized, warn user
				_informationMenu.AddInformation( "Menu isn't initialized properly. You need to pass in a connect object to make it work." , string.Empty );
			}
		}
		
		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public void Destroy()
		{
			// Remove connect object reference
			_informationMenu = null; 
			// After this, OnAuthorizationInfoDraw would fail if the menu still drew, so the owner
			// must stop drawing first.
			_connectObject = null;
		}

		/// <summary>
		/// Creates the information menu.
		/// </summary>
		private void CreateInformationMenu()
		{
			_informationMenu.AddInformation( "Client ID:", _connectObject.ClientId ); 
			// Client ID and install state are captured once at creation and are not refreshed.
			_informationMenu.AddInformation( "Is Client Installed:", _connectObject.IsClientInstalled.ToString() ); 
			
			// Authorization can change while the menu is open, so this item alone is re-read on
			// every draw.
			_informationMenu.AddInformation( "Is Authorized: ", _connectObject.IsAuthorized.ToString(), OnAuthorizationInfoDraw );
		}
		
		/// <summary>
		/// Raises the authorization info draw event.
		/// </summary>
		/// <param name="pSettings">P settings.</param>
		private void OnAuthorizationInfoDraw( ComponentSettings pSettings )
		{
			pSettings.Description = _connectObject.IsAuthorized.ToString();
		}
	}
}
