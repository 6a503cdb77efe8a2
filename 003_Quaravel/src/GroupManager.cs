using System.Collections.Generic;
using Quaravel.JSON;

namespace Quaravel
{
	/// <summary>
	/// Exposes all group related functionality but only if the user has authroized.
	/// </summary>
	internal class GroupManager
	{
		/// <summary>
		/// The soldeno object to perform requests against.
		/// </summary>
		private Connect _connectObject;
		
		/// <summary>
		/// Instantiates a group manager.
		/// </summary>
		/// <param name="pConnectObject">The Soldeno object.</param>
		internal GroupManager( Connect pConnectObject )
		{
			// Every request goes through this connect object's authorization state.
			_connectObject = pConnectObject;
		}
		
		/// <summary>
		/// Gets a quaravel group instance that can perform operations on the group the game is a part of or not part of.
		/// <remarks>
		/// Will not perform any requests over the Quaravel API.
		/// </remarks>
		/// </summary>
		/// <returns>The group instance.</returns>
		/// <param name="pGroupID">Quaravel group ID.</param>
		public Group GetGroup( string pGroupID )
		{
			// Makes no request; the group's info is loaded lazily on first use.
			return new Group( this, pGroupID );
		}
		
		/// <summary>
		/// Gets the groups the user is subscribed to and has joined through the game currently.
		/// </summary>
		/// <returns>List of groups the user has currently joined through the game.</returns>
		/// <param name="pUserID">The Quaravel user ID</param>
		public Async<List<Group>> GetUserGroups( string pUserID )
		{
			if( _connectObject.IsAuthorized == false )
			{
				// When not authorized, the result completes at once with null instead of an error.
				return Async<List<Group>>.MakePrecompleted( null );
			}
			
			Async<List<Group>> groupListResponse = new Async<List<Group>>();
			
			_connectObject.Users.UserBackend.FetchUserGroups( pUserID ).Wait( ( List<UserGroupResponse> obj ) => { 
				if( obj == null )
				{
					groupListResponse.Complete( null );
				}
				else
				{
					List<Group> responseContainer = new List<Group>();
					for( int i = 0; i < obj.Count; ++i )
					{
						var singleGroup = obj[ i ];
						// Each group starts out knowing its info and the user's own membership.
						responseContainer.Add( new Group( this, singleGroup.GroupInformation, singleGroup.GroupMemberInformation ) );
					}
					
					groupListResponse.Complete( responseContainer );
				}
			});
			
			return groupListResponse;
		}
		
		/// <summary>
		/// Get all information about a group. Number of subscribers, description, disoverability, etc
		/// </summary>
		/// <returns>GroupInfo</returns>
		/// <param name="pGroupID">Quaravel group ID.</param>
		public Async<GroupInfo> GetGroupInfo( string pGroupID )
		{
			if( _connectObject.IsAuthorized == false )
			{
				return Async<GroupInfo>.MakePrecompleted( null );
			}
			
			return _connectObject.Backend.FetchGroupInformation( pGroupID );
		}
		
		/// <summary>
		/// Gets all members who have joined a specific Quaravel group via the game.
		/// </summary>
		/// <returns>The members.</returns>
		/// <param name="pGroupID">Quaravel group ID.</param>
		public Async<List<GroupMemberInfo>> GetGroupMembers( string pGroupID )
		{
			if( _connectObject.IsAuthorized == false )
			{
				return Async<List<GroupMemberInfo>>.MakePrecompleted( null );
			}
			
			return _connectObject.Backend.FetchGroupMembersInformation( pGroupID );
		}
	}
}
