using Quaravel.JSON;
using UnityEngine;
using Quaravel.Marketing;

namespace Quaravel.DebugTools
{
	// MenuHandler Sealed Class
	/// <summary>
	/// This class creates the Delta DNA information section of the debug menu.
	/// 
	/// Menu handlers are classes that control different sections of the DebugMenu, which drastically improves
	/// code readablity and organisation when compared to having the entirety of the DebugMenu code in one file.
	/// 
	/// If the connect object is not null the menu items are created and the events registered,
	/// otherwise a warning message is added instead.
	/// </summary>
	internal sealed class ConnectDeltaDNAMenuHandler
	{
		/// <summary>
		/// The delta m enu.
		/// </summary>
		private Menu _deltaMenu;

		/// <summary>
		/// The _connect object.
		/// </summary>
		private Connect _connectObject;

		/// <summary>
		/// The _debug logging toggle.
		/// </summary>
		private MCToggleButton _debugLoggingToggle;

		/// <summary>
		/// The DeltaDNA analytics.
		/// </summary>
		private DeltaDNAAnalytics _DNAAnalytics;

		public ConnectDeltaDNAMenuHandler()
		{
		}

		/// <summary>
		/// Create the specified pParent and pConnectObject.
		/// </summary>
		/// <param name="pParent">P parent.</param>
		/// <param name="pConnectObject">P connect object.</param>
		public void Create( Menu pParent, Connect pConnectObject )
		{

			// The cast assumes Analytics is a DeltaDNAAnalytics whenever a connect object is
			// given; it stays null otherwise, and nothing below reads it in that case.
			this._DNAAnalytics = pConnectObject != null ? (DeltaDNAAnalytics)pConnectObject.Analytics : null;
			
			// Create the menu
			_deltaMenu = pParent.AddMenu( "Delta DNA Information" );
			
			// Create a connect object to use internally
			_connectObject = pConnectObject;

			// If connectObject it not null, proceed with creating this menu
			if( _connectObject != null )
			{
				// Every item built here reads _DNAAnalytics, so it is only reached when the
				// connect object is present.
				CreateDeltaMenu();
			}
			else
			{
				// ConnectObject not initialized, warn user
				_deltaMenu.AddInformation( "Menu isn't initialized properly. You need to pass in a connect object to make it work." , string.Empty );
			}
		}
		
		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public void Destroy()
		{
			// Remove connect object reference
			_deltaMenu = null; 
			// The draw callbacks read _connectObject, so once this is null they must not run
			// again.
			_connectObject = null;
			
			// Verify that the toggle is actually created
			if( _debugLoggingToggle != null )
			{
				// De-Register event monitoring
				_debugLoggingToggle.ValueChangedEvent -= DebugLoggingToggleChanged;
			}
		}

		/// <summary>
		/// Raises the draw quaravel env key event.
		/// </summary>
		/// <param name="pSettings">P settings.</param>
		private void OnDrawQuaravelEnvKey( ComponentSettings pSettings )
		{
			// Any host other than production, including the test host, is labelled "Dev".
			string test = _connectObject.BackendApiHost.Host == HostConfiguration.ProductionHost.Host ? "Live" : "Dev";
			
			pSettings.Text = "Quaravel (" + test +")";
			
			// The cast is repeated on every draw so that the label follows the current analytics
			// object rather than the one cached at creation.
			DeltaDNAAnalytics DNAAnalytics = (DeltaDNAAnalytics)_connectObject.Analytics;
			
			string isEnabled = string.Empty;
			
			// When analytics is disabled the key is hidden, even though the key was shown when the
			// item was created.
			if( DNAAnalytics.DeltaDNAEnabled )
			{
				isEnabled = DNAAnalytics.QuaravelEnvironmentKey;
			} 
			else 
			{
				isEnabled = "Not enabled";
			}
			
			pSettings.Description = isEnabled;
		}
		
		/// <summary>
		/// Raises the draw game env key event.
		/// </summary>
		/// <param name="pSettings">P settings.</param>
		private void OnDrawGameEnvKey( ComponentSettings pSettings )
		{
			string test = _connectObject.BackendApiHost.Host == HostConfiguration.ProductionHost.Host ? "Live" : "Dev";
			
			pSettings.Text = "Game (" + test +")";
			
			DeltaDNAAnalytics DNAAnalytics = (DeltaDNAAnalytics)_connectObject.Analytics;
			
			string isEnabled = string.Empty;
			
			if( DNAAnalytics.DeltaDNAEnabled )
			{
				isEnabled = DNAAnalytics.GameEnvironmentKey;
			} 
			else 
			{
				isEnabled = "Not enabled";
			}
			
			pSettings.Description = isEnabled;
		}

		/// <summary>
		/// Creates the delta menu.
		/// </summary>
		private void CreateDeltaMenu()
		{
			// The label is worked out once here; the draw callbacks recompute it so that it
			// follows a host switch made from the settings menu.
			string test = _connectObject.BackendApiHost.Host == HostConfiguration.ProductionHost.Host ? "Live" : "Dev";

			_deltaMenu.AddInformation( "Quaravel (" + test + ")", _DNAAnalytics.QuaravelEnvironmentKey, OnDrawQuaravelEnvKey );
			
			_deltaMenu.AddInformation( "Game (" + test + ")", _DNAAnalytics.GameEnvironmentKey, OnDrawGameEnvKey );	
			
			// The creation label for this item is replaced by "User id: " as soon as OnDrawUserID
			// runs.
			_deltaMenu.AddInformation( "Game (" + test + ")", _DNAAnalytics.GetUserId() , OnDrawUserID );

			_debugLoggingToggle = _deltaMenu.AddToggleButton( "Enable Debug Logging", _DNAAnalytics.EnableDebugLogging );
			
			// Register to receive event when the value of the toggle button changes
			_debugLoggingToggle.ValueChangedEvent += DebugLoggingToggleChanged;
		}
		
		/// <summary>
		/// Reads the user id on every draw, because it can change after the menu is built.
		/// </summary>
		private void OnDrawUserID( ComponentSettings pSettings )
		{
			var userID = _DNAAnalytics.GetUserId();

            pSettings.Text = "User id: ";
            pSettings.Description = userID;
		}

		/// <summary>
		/// Debugs the logging toggle changed event.
		/// </summary>
		/// <param name="pChangedValue">P changed value.</param>
		private void DebugLoggingToggleChanged( bool pChangedValue )
		{
			// Writes straight to the analytics object, so the change takes effect at once with no
			// apply step.
			_DNAAnalytics.EnableDebugLogging = pChangedValue;
		}

		/// <summary>
		/// Raises the authorization info draw event.
		/// </summary>
		/// <param name="pSettings">P settings.</param>
		private void OnAuthorizationInfoDraw( ComponentSettings pSettings )
		{
			// Nothing in this class registers this callback.
			pSettings.Description = _connectObject.IsAuthorized.ToString();
		}
	}
}
