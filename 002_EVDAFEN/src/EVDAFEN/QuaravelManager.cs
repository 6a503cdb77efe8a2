using UnityEngine;
using Quaravel;

namespace EVDAFEN
{
    /// <summary>
    /// Singleton class for managing Quaravel connect interaction with game
    /// </summary>
    public class QuaravelManager
    {
        #region Fields

        // reference to connect API object
        protected Quaravel.Connect _connection;

        // has connector be initialized
        protected bool _initialized;

        // local quaravel user info
        protected UserInfo _userInfo;

        /// <summary>
        /// Read only through ConnectToQuaravelBonus, which checks IsConsistent and resets the value
        /// to 10 when the check fails.
        /// </summary>
        private SecureInt _connectToQuaravelBonus;

        /// <summary>
        /// Read only through UpgradeAccountBonus, with the same consistency check and reset to 10.
        /// </summary>
        private SecureInt _upgradeAccountBonus;

        #endregion
        #region Constructors

        /// <summary>
        /// Protected, so the single instance comes from Instance, which creates it on first access.
        /// </summary>
        protected QuaravelManager()
        {
            // choose server from build settings
            switch (CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.TargetServer)
            {
                case QuaravelServer.Production:
                    _connection = new Quaravel.Connect(
                        Quaravel.HostConfiguration.ProductionHost,
                        Quaravel.Connect.Options.None                        
                        );
                    break;
                case QuaravelServer.Test:
                    _connection = new Quaravel.Connect(
                        Quaravel.HostConfiguration.TestHost,
                        Quaravel.Connect.Options.None                        
                        );
                    break;
                case QuaravelServer.Development:
                    _connection = new Quaravel.Connect(
                        Quaravel.HostConfiguration.DevelopmentHost,
                        Quaravel.Connect.Options.None                        
                        );
                    break;
            }

            // Logged as a warning so the chosen server stands out in the log.
            Debug.LogWarning("Using Quaravel Server: " + CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.TargetServer.ToString());

            // The bonuses start at the build settings' rewards; the shop may override them later.
            _connectToQuaravelBonus = CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardConnect;
            _upgradeAccountBonus = CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardUpgrade;
        }

        #endregion

        #region Signleton

        private static QuaravelManager _instance = null;
        /// <summary>
        /// Bonus goal for connecting to Quaravel.
        /// </summary>
        public int ConnectToQuaravelBonus
        {
            get
            {
                // When the stored value fails its consistency check, the failure is reported
                // through ItcMetrics and the bonus goes back to 10. The getter never returns an
                // inconsistent value.
                if( !_connectToQuaravelBonus.IsConsistent )
                {
                    ItcMetrics.LogHack( "Connect to quaravel bonus" ); 
                    _connectToQuaravelBonus = 10; 
                }

                return _connectToQuaravelBonus.Value;
            } 
            set 
            {
                _connectToQuaravelBonus = value;
            }
        }

        /// <summary>
        /// Bonus goal for upgrading your account.
        /// </summary>
        public int UpgradeAccountBonus
        {
            get 
            {
                if( !_upgradeAccountBonus.IsConsistent )
                {
                    ItcMetrics.LogHack( "Upgrade quaravel account bonus" ); 
                    _upgradeAccountBonus = 10; 
                }

                return _upgradeAccountBonus.Value;
            } 
            set 
            {
                _upgradeAccountBonus = value;
            }
        }

        public Quaravel.Connect Connection
        {
            get
            {
                return _connection;
            }
        }

        public bool Initialized
        {
            get
            {
                return _initialized;
            }
        }

        public UserInfo UserInfo
        {
            get
            {
                return _userInfo;
            }
        }

        public bool IsAuthorized
        {
            get
            {
                return _connection.IsAuthorized;
            }
        }

        public static QuaravelManager Instance
        {
            get
            {
                // Created lazily on first use. The constructor picks the server at that point.
                if ( _instance == null )
                {
                    _instance = new QuaravelManager();
                }

                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Checks if quaravel connection is authorized, and if the user is already connected to quaravel, loads the local user info
        /// Quaravel UI will not be shown when the connect is initialized this way
        /// </summary>
        public void Initialize()
        {
            // Initialize runs once per instance. Disconnect does not reset this flag, so a later
            // call does nothing even after signing out.
            if( _initialized )
            { return; }

            // Set before the async requests start, so a repeated call cannot start a second
            // lookup.
            _initialized = true;

            // With no existing authorization nothing is loaded and no sign-in UI is shown. The
            // manager is still marked initialized.
            if ( _connection.IsAuthorized )
            {
                _connection.Users.GetLocalUser().Wait( 
                    delegate( User pUser )
                    {
                        if ( pUser != null )
                        {
                            pUser.GetUserInfo().Wait( 
                            delegate( UserInfo userInfo )
                            {
                                // User info is cached before the friends' scores and the profile
                                // menu refresh, because the refresh may read UserInfo.
                                _userInfo = userInfo;

                                //Load friends' scores.
                                QuaravelFriendsManager.Instance.LoadQuaravelFriendScores();

                                //If the player's menu is loaded...
                                MenuProfile profile = GameObject.FindObjectOfType<MenuProfile>();
                                // The profile menu is rebuilt only if it is in the loaded scene.
                                // Otherwise nothing is refreshed here.
                                if ( profile != null )
                                {
                                    //...rebuild the profile.
                                    profile.Rebuild();
                                }
                            } );
                        }
                    } );
            }
        }

        /// <summary>
        /// Connects to Quaravel Users API and Caches local user info (in local user is available)
        /// </summary>
        public Async<AuthorizationResult> Connect()
        {
            // Completed on every path the switch handles, so callers can wait on it for any of
            // these results.
            Async<AuthorizationResult> connectAsync = new Async<AuthorizationResult>() ;

            QuaravelLoadingScreen loader = GameObject.FindObjectOfType<QuaravelLoadingScreen>();

            if( loader != null )
            {
                // Each handled path clears this flag again before or as the result is reported.
                loader.Loading = true;
            }

            _connection.Authorize().Wait( 
                delegate( AuthorizationResult result )
                {
                    Debug.Log( "Authorize Callback: " + result );

                    switch ( result )
                    {
                        case AuthorizationResult.Granted:

                            _connection.Users.GetLocalUser()
                                .Wait( delegate( User pUser )
                                    {
                                        if ( pUser != null )
                                        {
                                            pUser.GetUserInfo().Wait( 
                                                delegate( UserInfo userInfo )
                                                {
                                                    _userInfo = userInfo;
                                                    if( loader != null )
                                                    {
                                                        // The loader is hidden before any reward popup, so
                                                        // the popup does not appear under the loading
                                                        // screen.
                                                        loader.Loading = false;
                                                    }

                                                    // Equal first and last connection times mean this is
                                                    // the account's first connection. The reward popup
                                                    // is shown, and completion waits until it finishes.
                                                    // On later connections the reward is only stored,
                                                    // and completion happens at once.
                                                    if( _userInfo.FirstConnectedUTC == _userInfo.LastConnectedUTC )
                                                    {
                                                        QuaravelRewardPopup.Show( QuaravelRewardPopup.Goals.Connected ).Wait( () => connectAsync.Complete( AuthorizationResult.Granted ) );
                                                    }
                                                    else
                                                    {
                                                        QuaravelRewardPopup.StoreReward( QuaravelRewardPopup.Goals.Connected );
                                                        connectAsync.Complete( AuthorizationResult.Granted );
                                                    }
                                                } );
                                        }
                                        else
                                        {
                                            // Authorization succeeded but no local user was
                                            // returned, so the caller receives Error, not
                                            // Granted.
                                            connectAsync.Complete( AuthorizationResult.Error );
                                            if( loader != null ){ loader.Loading = false; }
                                        }

                                    } );
                            break;

                        case AuthorizationResult.Denied:
                            Debug.LogError( "Quaravel Authorization: Denied" );
                            if( loader != null ){ loader.Loading = false; }
                            connectAsync.Complete( result );
                            break;

                        case AuthorizationResult.ClientNotInstalled:
                            Debug.LogError( "Quaravel Authorization: Client not installed" );
                            if( loader != null ){ loader.Loading = false; }
                            connectAsync.Complete( result );
                            break;

                        case AuthorizationResult.Error:
                            Debug.LogError( "Quaravel Authorization: Error" );
                            if( loader != null ){ loader.Loading = false; }
                            connectAsync.Complete( result );
                            break;
                    }

                } );

            return connectAsync;
        }

        /// <summary>
        /// Async. Upgrades simple signup account to a full quaravel account
        /// </summary>
        public Async<SimpleSignupUpgradeResult> UpgradeSimpleSignupAccount()
        {
            Async<SimpleSignupUpgradeResult> upgradeAsync = new Async<SimpleSignupUpgradeResult>();

            QuaravelLoadingScreen loader = GameObject.FindObjectOfType<QuaravelLoadingScreen>();
            if( loader != null )
            {
                loader.Loading = true;
            }

            _connection.Users.UpgradeSimpleSignupAccount().Wait( (result) =>
                {
                    if( loader != null )
                    {
                        // Hidden before the result is handled, so the reward popup is not covered
                        // by the loading screen.
                        loader.Loading = false;
                    }

                    // Only Succeeded shows the Upgraded reward, and completion waits for the popup.
                    // Any other result is passed straight through.
                    if( result == SimpleSignupUpgradeResult.Succeeded )
                    {
                        QuaravelRewardPopup.Show( QuaravelRewardPopup.Goals.Upgraded ).Wait( () => upgradeAsync.Complete( result ) );
                    }
                    else
                    {
                        upgradeAsync.Complete( result );
                    }
                } );

            return upgradeAsync;
        }

        /// <summary>
        /// Disconnects local user, resets user info
        /// </summary>
        public void Disconnect()
        {
            // UserInfo is null after this. The initialized flag stays set.
            _connection.Deauthorize();
            _userInfo = null;
        }

        /// <summary>
        /// ASYNC: Requests entries from leader board, complete when requests are completed
        /// </summary>
        public Async<System.Collections.Generic.List<LeaderboardEntry>> GetScores( HighscoreCategory category, LeaderboardViewType viewType )
        {
            // The leaderboard is chosen by category.LeaderboardId. viewType controls which entries
            // are requested.
            return _connection.GetLeaderboard( category.LeaderboardId ).GetScores( viewType );
        }

        /// <summary>
        /// ASYNC: Submits local user score to category and reports result
        /// </summary>
        public Async<SubmitScoreResult> SubmitScore( HighscoreCategory category, int score )
        {
            // The score is submitted for the local user to the leaderboard named by
            // category.LeaderboardId.
            return _connection.GetLeaderboard( category.LeaderboardId ).SubmitScore( score );
        }

        /// <summary>
        /// Award Achievement.
        /// </summary>
        public void AwardAchievementID( int pID )
        {
            // This is the only method here that checks _connection for null before using it.
            if( _connection != null )
            {
                _connection.AwardAchievement( pID );
            }
        }

        /// <summary>
        /// ASYNC: Request user info for a certain user, completes when data is received
        /// </summary>
        public Async<UserInfo> GetUserInfo( string userId )
        {
            // This lookup does not touch the cached local UserInfo.
            return _connection.Users.GetUser( userId ).GetUserInfo();
        }

        /// <summary>
        /// ASYNC: Gets the local user's avatar, completes when the image has been received
        /// </summary>
        public Async<TextureContainer> GetLocalUserAvatar()
        {
            Async<TextureContainer> avatarAsync = new Async<TextureContainer>();

            _connection.Users.GetLocalUser().Wait( 
                delegate( User pLocalUser )
                {
                    // With no local user the result completes with null, so callers must handle a
                    // null avatar.
                    if ( pLocalUser != null )
                    {
                        pLocalUser.GetAvatar().Wait( 
                            delegate( TextureContainer pAvatar )
                            {
                                avatarAsync.Complete( pAvatar );
                            } );
                    }
                    else
                    {
                        avatarAsync.Complete( null );
                    }
                } );

            return avatarAsync;
        }

        /// <summary>
        /// Opens up quaravel if installed, otherwise its App Store page 
        /// </summary>
        public void OpenQuaravel()
        {
            // Falls back to the app store page when the Quaravel client is not installed.
            if ( _connection.IsClientInstalled )
            {
                _connection.OpenQuaravel();
            }
            else
            {
                _connection.OpenAppStore();
            }
        }
    }
}
