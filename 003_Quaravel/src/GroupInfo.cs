/*
 * Holds one group's id, name, subscriber count and discoverability, filled either from parsed JSON
 * fields or from explicit values, along with a flag saying whether the subscriber count is known.
 */
using Quaravel.JSON;

namespace Quaravel
{
	public class GroupInfo
	{
		private string _groupID;
		
		private string _groupName;
		
		private int _numberOfSubscribers;
		
		private bool _isDiscoverable;
		
		private bool _isNumberOfSubscribersSet = false;
		
		internal GroupInfo( JValue pGroupData )
		{
			UpdateGroupInfo( pGroupData );
		}
		
		internal GroupInfo( string pGroupID, string pGroupName, int pNumberOfSubscribers, bool pIsDiscoverable )
		{
			_groupID = pGroupID;
			_groupName = pGroupName;
			_numberOfSubscribers = pNumberOfSubscribers;
			_isDiscoverable = pIsDiscoverable;
			
			// Here -1 means the count is unknown, and only in that case does the flag stay false.
			if( _numberOfSubscribers != -1 )
			{
				_isNumberOfSubscribersSet = true;
			}
		}
		
		public string GroupID
		{
			get
			{
				return _groupID;
			}
		}
		
		public string GroupName
		{
			get
			{
				return _groupName;
			}
		}
		
		internal int NumberOfSubscribers
		{
			get
			{
				return _numberOfSubscribers;
			}
		}
		
		internal bool IsNumberOfSubscribersSet
		{
			get
			{
				return _isNumberOfSubscribersSet;
			}
		}
		
		public bool IsDiscoverable
		{
			get
			{
				return _isDiscoverable;
			}
		}
		
		internal void UpdateGroupInfo( JValue pGroupData )
		{
			// Missing JSON fields fall back to defaults. A missing id becomes -1, which Concat
			// turns into the string "-1" and which is then cleared to null below. The flag is set
			// to true even when subscribers was missing and the count is -1.
			_groupID = string.Concat( pGroupData["id"].LongValue ?? -1 );
			_groupName = pGroupData["name"].StringValue;
			_numberOfSubscribers = pGroupData["subscribers"].IntValue ?? -1;
			_isDiscoverable = pGroupData["discoverable"].BoolValue ?? false;
			_isNumberOfSubscribersSet = true;

			if( _groupID == "-1" )
			{
				_groupID = null;
				
				UnityEngine.Debug.LogError( "Bad group info" );
			}
		}
		
		public override string ToString()
		{
			return string.Format( "[GroupInfo: GroupID={0}, GroupName={1}, NumberOfSubscribers={2}, IsDiscoverable={3}]", GroupID, GroupName, NumberOfSubscribers, IsDiscoverable );
		}
	}
}
