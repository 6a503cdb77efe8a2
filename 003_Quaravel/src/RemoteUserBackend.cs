/*
 * Fetches a user's profile, contacts, group memberships and avatar from a remote host, building
 * each request path from the host configuration's subscriber path and the given identifier. Each
 * method makes one request through the injected remote and maps the response in a continuation, so
 * the caller receives an Async that resolves to the mapped value. Profile, contacts and groups use
 * the authenticated fetch and need a successful JSON response, while the avatar uses a plain fetch
 * and needs a texture. A failed or wrong-kind response resolves to null rather than to an empty
 * result.
 */
using System.Collections.Generic;
using Quaravel;
using Quaravel.JSON;

namespace Quaravel
{
    internal class RemoteUserBackend : IUserBackend
    {
        /// <summary>
        /// Supplies both request methods; held for the backend's lifetime.
        /// </summary>
        private IRemote _remote;
        /// <summary>
        /// Read on every call for the subscriber path prefix, so later changes to it affect later
        /// requests.
        /// </summary>
        private HostConfiguration _hostConfig;

        public RemoteUserBackend(IRemote pRemote, HostConfiguration pHostConfig)
        {
            _remote = pRemote;
            _hostConfig = pHostConfig;
        }

        public Async<UserInfo> FetchUserInformation(string userIdOrToken)
        {
            // The identifier is inserted as given; with subscriber path "subs" and id "42" the
            // path is "subs/42".
            string infoPath = string.Format("{0}/{1}", _hostConfig.SubscriberPath, userIdOrToken);
            return _remote.FetchAuthenticated(infoPath)
                .Then(infoResponse =>
                      {
                          // A non-success or non-JSON response yields null, so callers must check
                          // for null instead of expecting an exception.
                          if (!infoResponse.IsSuccessful || !infoResponse.IsJson)
                              return null;

                          return new UserInfo(infoResponse.Payload);
                      });
        }

        public Async<List<UserInfo>> FetchUserContacts(string pUserIdOrToken)
        {
            string infoPath = string.Format("{0}/{1}/contacts", _hostConfig.SubscriberPath, pUserIdOrToken);
            return _remote.FetchAuthenticated(infoPath)
                .Then(infoResponse =>
                {
                    if (!infoResponse.IsSuccessful || !infoResponse.IsJson)
                        return null;

                    var returnValue = new List<UserInfo>();

                    // Each payload element becomes one UserInfo, so an empty payload gives an
                    // empty list, which differs from the null returned on failure.
                    foreach (var jValue in infoResponse.Payload)
                    {
                        returnValue.Add(new UserInfo(jValue));
                    }

                    return returnValue;
                });
        }

        public Async<List<UserGroupResponse>> FetchUserGroups(string pUserId)
        {
            string groupsPath = string.Format("{0}/{1}/groups", _hostConfig.SubscriberPath, pUserId);
            return _remote.FetchAuthenticated(groupsPath)
                .Then(infoResponse =>
                      {
                          if (!infoResponse.IsSuccessful || !infoResponse.IsJson)
                              return null;
                          var returnValue = new List<UserGroupResponse>();

                          // A missing or non-numeric id falls back to -1 and becomes the text
                          // "-1".
                          string masterUserId = (infoResponse.Payload["id"].LongValue ?? -1).ToString();
                          string masterGameHash = infoResponse.Payload["hash"].StringValue;
                          string masterNickname = infoResponse.Payload["nickname"].StringValue;
                          // The user's id, hash and nickname are read once above and copied into
                          // every group entry, so each entry describes the same user in a
                          // different group.
                          foreach (var jValue in infoResponse.Payload["groups"])
                          {
                              string groupId = (jValue["id"].LongValue ?? -1).ToString();
                              string groupName = jValue["name"].StringValue;
                              // Absent or non-boolean flags count as false.
                              bool groupDiscoverable = (jValue["discoverable"].BoolValue ?? false);
                              bool mod = (jValue["mod"].BoolValue ?? false);
                              bool admin = (jValue["admin"].BoolValue ?? false);
                              bool banned = (jValue["banned"].BoolValue ?? false);
                              bool silenced = (jValue["silenced"].BoolValue ?? false);
                              GroupInfo groupInfo = new GroupInfo(groupId, groupName, -1, groupDiscoverable);
                              GroupMemberInfo fromGroupMemberInfo = new GroupMemberInfo();
                              fromGroupMemberInfo.UserId = masterUserId;
                              fromGroupMemberInfo.GameUniqueIdentifier = masterGameHash;
                              fromGroupMemberInfo.Nickname = masterNickname;
                              fromGroupMemberInfo.IsModerator = mod;
                              fromGroupMemberInfo.IsAdministrator = admin;
                              fromGroupMemberInfo.IsBanned = banned;
                              fromGroupMemberInfo.HasSilenced = silenced;
                              UserGroupResponse rv = new UserGroupResponse(groupInfo, fromGroupMemberInfo);
                              returnValue.Add(rv);
                          }
                          return returnValue;
                      });
        }

        public Async<TextureContainer> FetchUserAvatar(string userId)
        {
            // The avatar segment comes before the id, unlike the other paths: "subs/avatar/42".
            string avatarPath = string.Format("{0}/avatar/{1}", _hostConfig.SubscriberPath, userId);
            // Uses the unauthenticated fetch with a fixed size of 64.
            return _remote.Fetch(avatarPath, new Dictionary<string, string> { { "size", "64" } })
                .Then<TextureContainer>(avatarResponse =>
                                        {
                                            // Both checks must pass, so a successful response that
                                            // isn't a texture still gives null.
                                            if (avatarResponse.IsSuccessful && avatarResponse.IsTexture)
                                            {
                                                return avatarResponse.TextureContainer;
                                            }
                                            else
                                            {
                                                return null;
                                            }
                                        });
        }
    }
}
