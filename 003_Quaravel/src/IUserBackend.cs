/*
 * Declares user lookups by id or token (information, contacts, groups, avatar), each returning an
 * Async that carries the result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaravel
{
	public interface IUserBackend
	{
		Async<UserInfo> FetchUserInformation(string userIdOrToken);

		Async<List<UserInfo>> FetchUserContacts (string pUserIdOrToken);

		Async<List<UserGroupResponse>> FetchUserGroups(string pUserId);

		Async<TextureContainer> FetchUserAvatar(string userId);
	}
}
