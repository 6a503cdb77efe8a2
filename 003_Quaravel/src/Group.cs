using System.Collections.Generic;
using Quaravel.JSON;

namespace Quaravel
{
	/// <summary>
	/// Signifies a specific group on Quaravel with all group operations but only if the user has authorized the game.
	/// </summary>
	public class Group
	{
		/// <summary>
		/// The group manager used to query group information.
		/// </summary>
		private GroupManager _groupManager;
		
		/// <summary>
		/// The specific Quaravel group ID.
		/// </summary>
		private string _groupID;
		
		/// <summary>
		/// The information about the group.
		/// </summary>
		private GroupInfo _groupInfo;
		
		/// <summary>
		/// Local member storage.
		/// </summary>
		private Dictionary<string, GroupMemberInfo> _members = new Dictionary<string, GroupMemberInfo>();
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Quaravel.Group"/> class by group ID.
		/// </summary>
		/// <param name="pGroupManager">The group manager to use for group queries.</param>
		/// <param name="pGroupID">The group ID to query information about</param>
		internal Group ( GroupManager pGroupManager, string pGroupID )
		{
			// This object has no cached info, so the first info request goes to the server.
			_groupManager = pGroupManager;
			_groupID = pGroupID;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Quaravel.Group"/> class by passing in the group info and a list of members.
		/// </summary>
		/// <param name="pGroupManager">The group manager to use for group queries.</param>
		/// <param name="pGroupInfo">The group info.</param>
		/// <param name="pGroupMemberInformation">The group member information.</param>
		internal Group( GroupManager pGroupManager, GroupInfo pGroupInfo, GroupMemberInfo pGroupMemberInformation )
		{
			_groupManager = pGroupManager;
			_groupInfo = pGroupInfo;
			
			// With null info, _groupID stays null and later queries pass null on to the manager.
			if( _groupInfo == null )
			{
				UnityEngine.Debug.LogError( "Bad group information!" );
			}
			else
			{
				// Update the cache
				_groupID = _groupInfo.GroupID;
			}
			
			// The caller's own membership is cached right away; this throws if the member info is
			// null.
			AddMemberInternal( pGroupMemberInformation );
		}
		
		/// <summary>
		/// Query for group information.
		/// </summary>
		public Async<GroupInfo> GetGroupInfo()
		{
			// If there is group information, just dispatch it cached
			if( _groupInfo != null )
			{
				// Cached info is returned without a request, so it can be stale.
				return Async<GroupInfo>.MakePrecompleted( _groupInfo );
			}
			
			// Trigger retrieval, cache and return result
			return _groupManager.GetGroupInfo( _groupID ).Then( ( GroupInfo obj ) => {
				_groupInfo = obj; 
				return obj;
			});
		}
		
		/// <summary>
		/// Get the number of group subscribers.
		/// </summary>
		public Async<int> GetNumberOfSubscribers()
		{
			Async<int> subscriberAsyncRequest = new Async<int>();
			if( _groupInfo != null && _groupInfo.IsNumberOfSubscribersSet )
			{
				// Cached info, return that
				subscriberAsyncRequest.Complete( _groupInfo.NumberOfSubscribers );
			}
			else
			{
				// No subscribers cached, query it
				_groupManager.GetGroupInfo( _groupID ).Wait( ( GroupInfo obj ) =>
				{
					if( obj == null )
					{
						// -1 means the lookup failed or the user is not authorized.
						subscriberAsyncRequest.Complete( -1 );
					}
					else
					{
						subscriberAsyncRequest.Complete( obj.NumberOfSubscribers );
						_groupInfo = obj;
					}
				});
			}
			
			return subscriberAsyncRequest;
		}
		
		/// <summary>
		/// Get and cache members in this group.
		/// </summary>
		public Async<List<GroupMemberInfo>> GetMembers()
		{
			Async<List<GroupMemberInfo>> asyncResponse = new Async<List<GroupMemberInfo>>();
			
			// Check if the group information has been cached
			if( _groupInfo == null )
			{
				GetGroupInfo().Wait( (GroupInfo obj) => {
					if( obj == null )
					{
						asyncResponse.Complete( null );
					}
					else
					{
						// Reads the field rather than obj, which works because GetGroupInfo caches
						// the result before this callback runs.
						CompleteFetchGroupMembersCall( asyncResponse, _groupInfo );
					}
				});
			}
			else
			{
				CompleteFetchGroupMembersCall( asyncResponse, _groupInfo );
			}
			
			return asyncResponse;
		}
		
		/// <summary>
		/// Completes the fetch group members call by returning the GroupMemberInfo collection
		/// </summary>
		/// <param name="pAsyncResponse">Structure to signal when the response is in</param>
		/// <param name="pGroupInfo">Group information</param>
		private void CompleteFetchGroupMembersCall( Async<List<GroupMemberInfo>> pAsyncResponse, GroupInfo pGroupInfo )
		{
			// The members are fetched again whenever the cached count differs from the subscriber
			// count; one cached member in a group of 5 forces a fetch.
			if( pGroupInfo.NumberOfSubscribers != _members.Count )
			{
				_groupManager.GetGroupMembers( _groupID ).Wait( ( List<GroupMemberInfo> memberInfos ) => 
				{
					AddMembersInternal( memberInfos );
					// Returns the server list as it is, which may be null; the cache keeps earlier
					// entries.
					pAsyncResponse.Complete( memberInfos );
				});
			}
			else
			{
				pAsyncResponse.Complete( new List<GroupMemberInfo>( _members.Values ) );
			}
		}
		
		/// <summary>
		/// Adds the members to the member list
		/// </summary>
		/// <param name="pMemberInformation">List of GroupMemberInfo</param>
		private void AddMembersInternal( List<GroupMemberInfo> pMemberInformation )
		{
			if( pMemberInformation == null )
			{
				return;
			}
			
			for( int i = 0; i < pMemberInformation.Count; ++i )
			{
				GroupMemberInfo member = pMemberInformation[i];
				AddMemberInternal( member );
			}
		}
		
		/// <summary>
		/// Adds a member info object to the member list, or replaces if it exists
		/// </summary>
		/// <param name="pMemberInformation">P member information.</param>
		private void AddMemberInternal( GroupMemberInfo pMemberInformation )
		{
			// Keyed by UserId, so a repeated member replaces the earlier entry.
			if( _members.ContainsKey( pMemberInformation.UserId ) )
			{
				_members[pMemberInformation.UserId] = pMemberInformation;
			}
			else
			{
				_members.Add( pMemberInformation.UserId, pMemberInformation );
			}
		}
		
		/// <summary>
		/// Equality and hashing use only the group ID, so two Group objects for the same ID are
		/// equal. A null ID throws here.
		/// </summary>
		public override bool Equals( object obj )
		{
			// If parameter is null return false.
			if( obj == null )
			{
				return false;
			}

			// If parameter cannot be cast to Group return false.
			Group p = obj as Group;
			if( p == null )
			{
				return false;
			}

			// Return true if the fields match:
			return _groupID.Equals( p._groupID );
		}

		public bool Equals( Group p )
		{
			// If parameter is null return false:
			if ((object)p == null)
			{
				return false;
			}

			// Return true if the fields match:
			return _groupID.Equals( p._groupID );
		}

		public override int GetHashCode()
		{
			return _groupID.GetHashCode();
		}
	}
}
