using Quaravel.JSON;

namespace Quaravel
{
	/// <summary>
	/// Signifies a user as member of a group.
	/// </summary>
	public class GroupMemberInfo
	{
		/// <summary>
		/// The User ID.
		/// </summary>
		private string _userID;
		
		/// <summary>
		/// The User's game unique identifier.
		/// </summary>
		private string _gameUniqueIdentifier;
		
		/// <summary>
		/// The group wide nickname.
		/// </summary>
		private string _nickname;
		
		/// <summary>
		/// Is the user banned from this group?
		/// </summary>
		private bool _isBanned;
		
		/// <summary>
		/// Is the user a moderator in the Quaravel group?
		/// </summary>
		private bool _isModerator;
		
		/// <summary>
		/// Is the user an administrator over the Quaravel group?
		/// </summary>
		private bool _isAdministrator;
		
		/// <summary>
		/// Has the user silenced the group?
		/// </summary>
		private bool _hasSilenced;
		
		/// <summary>
		/// Creates an empty member whose fields are expected to be set through the internal
		/// setters.
		/// </summary>
		internal GroupMemberInfo()
		{
		}
		
		internal GroupMemberInfo( JValue pMemberData )
		{
			// A missing id becomes "-1", which is turned into null below. A null UserId makes
			// Group's dictionary throw.
			_userID = string.Concat( pMemberData["id"].LongValue ?? -1 );
			_nickname = pMemberData["nickname"].StringValue;
			// A missing hash becomes an empty string, while a missing nickname stays null.
			_gameUniqueIdentifier = pMemberData["hash"].StringValue ?? string.Empty;
			_isBanned = pMemberData["banned"].BoolValue ?? false;
			_isModerator = pMemberData["mod"].BoolValue ?? false;
			_isAdministrator = pMemberData["admin"].BoolValue ?? false;
			_hasSilenced = pMemberData["silenced"].BoolValue ?? false;

			if( _userID == "-1" )
			{
				_userID = null;
				
				UnityEngine.Debug.LogError( "Bad group member data" );
			}
		}
		
		public string UserId
		{
			get
			{
				return _userID;
			}
			internal set
			{
				_userID = value;
			}
		}
		
		public string GameUniqueIdentifier
		{
			get
			{
				return _gameUniqueIdentifier;
			}
			internal set
			{
				_gameUniqueIdentifier= value;
			}
		}
		
		public string Nickname
		{
			get
			{
				return _nickname;
			}
			internal set
			{
				_nickname = value;
			}
		}
		
		public bool IsBanned
		{
			get
			{
				return _isBanned;
			}
			internal set
			{
				_isBanned = value;
			}
		}
		
		public bool IsAdministrator
		{
			get
			{
				return _isAdministrator;
			}
			internal set
			{
				_isAdministrator = value;
			}
		}
		
		public bool IsModerator
		{
			get
			{
				return _isModerator;
			}
			internal set
			{
				_isModerator = value;
			}
		}
		
		public bool HasSilenced
		{
			get
			{
				return _hasSilenced;
			}
			internal set
			{
				_hasSilenced = value;
			}
		}
	}
}
