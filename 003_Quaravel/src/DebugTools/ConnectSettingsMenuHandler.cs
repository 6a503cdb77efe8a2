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
	/// If the connect object is not null the settings items are created and the events registered,
	/// otherwise a warning message is added instead.
	internal sealed class ConnectSettingsMenuHandler
	{
		/// <summary>
		/// The _connect object.
		/// </summary>
		private Connect _connectObject;
		
		/// <summary>
		/// The _production host toggle.
		/// </summary>
		private MCToggleButton _productionHostToggle;
		
		/// <summary>
		/// The _development host toggle.
		/// </summary>
		private MCToggleButton _developmentHostToggle;
		
		/// <summary>
		/// The _test host toggle.
		/// </summary>
		private MCToggleButton _testHostToggle;

		/// <summary>
		/// The _current host config.
		/// </summary>
		private HostConfiguration _currentHostConfig;
		
		/// <summary>
		/// The _debug logging toggle.
		/// </summary>
		private MCToggleButton _debugLoggingToggle;

		/// <summary>
		/// The settings m enu.
		/// </summary>
		private Menu _settingsMenu;

		/// <summary>
		/// The _host config m enu.
		/// </summary>
		private Menu _hostConfigMenu;

		/// <summary>
		/// Create must be called before any toggle exists; Destroy is safe to call even if Create
		/// was not.
		/// </summary>
		public ConnectSettingsMenuHandler()
		{
		}


		/// <summary>
		/// Create the specified pConnectObject.
		/// </summary>
		/// <param name="pMainMenu">P main menu.</param>
		/// <param name="pConnectObject">P connect object.</param>
		public void Create( Menu pMainMenu, Connect pConnectObject )
		{
			// Create the menu
			_settingsMenu = pMainMenu.AddMenu( "Settings" );
			
			// Create a connect object to use internally
			_connectObject = pConnectObject;
			
			// If connectObject it not null, proceed with creating this menu
			if( _connectObject != null )
			{
				// Create the debug logging toggle
				_debugLoggingToggle = _settingsMenu.AddToggleButton( "Enable Debug Logging", Connect.EnableDebugLogging );			
				
				// Register to receive event when the value of the toggle button changes
				_debugLoggingToggle.ValueChangedEvent += DebugLoggingToggleChanged;

				// Create the host menu
				CreateHostMenu();
			} 
			else 
			{
				// ConnectObject not initialized, warn user
				_settingsMenu.AddInformation( "Debug Menu isn't initialized properly. You need to pass in a connect object to make it work." , string.Empty );
			}
		}
		
		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public void Destroy()
		{
			// Remove connect object reference
			_connectObject = null; 
			
			// Verify that the toggle is actually created
			if( _debugLoggingToggle != null )
			{
				// De-Register event monitoring
				_debugLoggingToggle.ValueChangedEvent -= DebugLoggingToggleChanged;
			}
			
			// Verify that the host toggles were created
			if( _productionHostToggle != null )
			{
				// Unregister from the events
				_productionHostToggle.ValueChangedEvent -= OnProductionToggleChanged;
				// All three host toggles are created together in CreateHostMenu, so checking the
				// production toggle is enough to cover the other two.
				_developmentHostToggle.ValueChangedEvent -= OnDevelopmentToggleChanged;
				_testHostToggle.ValueChangedEvent -= OnTestToggleChanged;
			}
			
			// Remove any menu items created
			_debugLoggingToggle = null;
			_settingsMenu = null; 
			// Only references are dropped here; the menu items stay in whatever parent menu holds
			// them.
			_hostConfigMenu = null; 
			
			// Remove the host toggles
			_productionHostToggle = null;
			_developmentHostToggle = null;
			_testHostToggle = null;
		}

		/// <summary>
		/// Creates the host menu.
		/// </summary>
		private void CreateHostMenu()
		{
			// Get the current host config from Connect
			var hostConfig = _connectObject.BackendApiHost;
			
			// Create the host configuration menu
			_hostConfigMenu = _settingsMenu.AddMenu( "Host Configuration" );
			
			// Create all the menu items and their respective behaviors/toggles
			_productionHostToggle = _hostConfigMenu.AddToggleButton( "https://" + HostConfiguration.ProductionHost.Host, hostConfig.Host == HostConfiguration.ProductionHost.Host );
			// Each toggle starts on only if its host matches the current one, so a custom host
			// leaves all three off.
			_developmentHostToggle = _hostConfigMenu.AddToggleButton( "https://" + HostConfiguration.DevelopmentHost.Host, hostConfig.Host == HostConfiguration.DevelopmentHost.Host );
			_testHostToggle = _hostConfigMenu.AddToggleButton( "https://" + HostConfiguration.TestHost.Host, hostConfig.Host == HostConfiguration.TestHost.Host );
			
			// Register to receive event when the value of the toggle button changes
			_productionHostToggle.ValueChangedEvent += OnProductionToggleChanged;
			_developmentHostToggle.ValueChangedEvent += OnDevelopmentToggleChanged;
			_testHostToggle.ValueChangedEvent += OnTestToggleChanged;
			
			// Records the starting host so that SwitchHost can skip re-initializing when the same
			// host is chosen again.
			_currentHostConfig = _connectObject.BackendApiHost;
		}

		/// <summary>
		/// Debugs the logging toggle changed.
		/// </summary>
		/// <param name="pChangedValue">P changed value.</param>
		private void DebugLoggingToggleChanged( bool pChangedValue )
		{
			// This sets a static flag, so the change affects every Connect instance, not only this
			// one.
			Connect.EnableDebugLogging = pChangedValue;
		}

		/// <summary>
		/// Raises the production toggle changed event.
		/// </summary>
		/// <param name="pChangedValue">P changed value.</param>
		private void OnProductionToggleChanged( bool pChangedValue )
		{
			// Turning a toggle off does nothing, so the group acts like radio buttons: only
			// switching one on changes the host.
			if( pChangedValue == true )
			{
				// Setting the other toggles to false may raise their change events; those handlers
				// ignore false, so this cannot recurse.
				_developmentHostToggle.ToggleValue = false;
				_testHostToggle.ToggleValue = false;
				
				SwitchHost( HostConfiguration.ProductionHost );
			}
		}
		
		/// <summary>
		/// Raises the development toggle changed event.
		/// </summary>
		/// <param name="pChangedValue">P changed value.</param>
		private void OnDevelopmentToggleChanged( bool pChangedValue )
		{
			if( pChangedValue == true )
			{
				_productionHostToggle.ToggleValue = false;
				_testHostToggle.ToggleValue = false;
				
				SwitchHost( HostConfiguration.DevelopmentHost );
			}
		}
		
		/// <summary>
		/// Raises the test toggle changed event.
		/// </summary>
		/// <param name="pChangedValue">P changed value.</param>
		private void OnTestToggleChanged( bool pChangedValue )
		{
			if( pChangedValue == true )
			{
				_developmentHostToggle.ToggleValue = false;
				_productionHostToggle.ToggleValue = false;
				
				SwitchHost( HostConfiguration.TestHost );
			}
		}

		/// <summary>
		/// Switchs the host.
		/// </summary>
		/// <param name="pHostConfigToSwitch">P host config to switch.</param>
		private void SwitchHost( HostConfiguration pHostConfigToSwitch )
		{
			// Hosts are compared by name only, so two configurations with the same host but
			// different paths count as the same.
			if( pHostConfigToSwitch.Host != _currentHostConfig.Host )
			{
				Debug.Log( "Switching SoldeNo Host to:" + pHostConfigToSwitch.Host );
				// Reinitializes the connection with the current options; the three callbacks are
				// passed as null.
				_connectObject.Initialize( pHostConfigToSwitch, _connectObject.CurrentOptions, null, null, null );
				_currentHostConfig = pHostConfigToSwitch;
			}
		}
	}
}
