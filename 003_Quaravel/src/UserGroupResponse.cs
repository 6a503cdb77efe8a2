using Quaravel.JSON;

namespace Quaravel
{
	/// <summary>
	/// Structure to hold group information and the users group member information within that group.
	/// </summary>
	public class UserGroupResponse
	{
		/// <summary>
		/// Group information.
		/// </summary>
		private GroupInfo _groupInformation;
		
		/// <summary>
		/// Group member information.
		/// </summary>
		private GroupMemberInfo _groupMemberInformation;
		
		/// <summary>
		/// Initializes a new user group information instance
		/// </summary>
		/// <param name="pGroupInfo">Group information</param>
		/// <param name="pGroupMemberInformation">Group member information</param>
		internal UserGroupResponse( GroupInfo pGroupInfo, GroupMemberInfo pGroupMemberInformation )
		{
			// Both values are stored as given; Group depends on neither being null.
			_groupInformation = pGroupInfo;
			_groupMemberInformation = pGroupMemberInformation;
		}
		
		/// <summary>
		/// Returns the group information
		/// </summary>
		public GroupInfo GroupInformation
		{
			get
			{
				return _groupInformation;
			}
		}
		
		/// <summary>
		/// Returns the group member information
		/// </summary>
		public GroupMemberInfo GroupMemberInformation
		{
			get
			{
				return _groupMemberInformation;
			}
		}
	}
}
