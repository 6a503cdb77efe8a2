/*
 * Resolves users for the signed-in session through a backend and keeps user info and avatar
 * textures in two caches keyed by ID. Lookups return Async values that complete at once on a cache
 * hit or when there is no authorization, and otherwise after a backend fetch whose result goes
 * into the caches. The two caches stay linked: fetched info picks up a cached avatar texture, and
 * a fetched avatar is written into cached info. Clear drops the local user and both caches and
 * destroys the cached avatar textures.
 */
using System.Collections.Generic;
using UnityEngine;

using Quaravel.Marketing;

namespace Quaravel
{
    public class UserManager
    {
        IUserBackend _userBackend;
        Connect _connect;
        UserInfo _localUser;

        /// <summary>
        /// Entries use Cache's default expiry, so they stay until cleared.
        /// </summary>
        Cache<UserInfo> _userInfoCache = new Cache<UserInfo>();
        /// <summary>
        /// The cache owns these textures: they are destroyed when a duplicate is discarded or the
        /// cache is cleared.
        /// </summary>
        Cache<TextureContainer, string> _avatarCache = new Cache<TextureContainer, string>();

        ISimpleSignupUpgrade _simpleSignupUpgrade;
        MarketingEventDispatcher _marketingEventDispatcher;

        internal UserManager(Connect pConnect, IUserBackend pUserBackend, ISimpleSignupUpgrade pSimpleSignupUpgrade, MarketingEventDispatcher pMarketingDispatcher)
        {
            _userBackend = pUserBackend;
            _connect = pConnect;
            _simpleSignupUpgrade = pSimpleSignupUpgrade;
            _marketingEventDispatcher = pMarketingDispatcher;
        }

        private bool IsAuthorized { get { return _connect.IsAuthorized; } }
        internal bool HasLocalUserInfo { get { return _localUser != null; } }

        internal IUserBackend UserBackend { get { return _userBackend; } set { _userBackend = value; } }

        //Local user

        public Async<User> GetLocalUser()
        {
            // Once the local user's info is known, no fetch happens; only a new User is built for
            // the stored ID.
            if (HasLocalUserInfo)
            {
                return Async<User>.MakePrecompleted(GetUser(_localUser.UserId));
            }

            if (IsAuthorized)
            {
                // The access token string goes where GetUserInfo expects a user ID, so it serves
                // as the cache and fetch key, while the fetched info is cached under its own
                // UserId.
                return GetUserInfo(_connect.AccessToken.TokenString)
                .Then<User>((UserInfo userInfo) =>
                {
                    // A null result is logged and the call resolves with null; _localUser stays
                    // unset, so the next call fetches again.
                    if (userInfo == null)
                    {
                        Debug.LogError("Null user info");
                        return null;
                    }
                    _localUser = userInfo;
                    // The user data switch happens only on this successful fetch; later calls take
                    // the cached path above.
                    _connect.SwitchUserData(userInfo.GameUniqueIdentifier);
                    return GetUser(_localUser.UserId);
                });
            }

            return Async<User>.MakePrecompleted(null);
        }

        //Local user account actions

        public Async<SimpleSignupUpgradeResult> UpgradeSimpleSignupAccount()
        {
            // The checks run in order: no authorization gives Cancelled, an already verified local
            // account gives Failed, and a missing upgrade module gives Cancelled.
            if (!IsAuthorized)
            {
                Debug.LogError("There's no authorized user available. Cannot upgrade account. Cancelling.");
                return Async<SimpleSignupUpgradeResult>.MakePrecompleted(SimpleSignupUpgradeResult.Cancelled);
            }

            if (_localUser != null && _localUser.AccountType == UserAccountType.Verified)
            {
                Debug.LogError("There's no authorized user already has an upgraded account. Failing.");
                return Async<SimpleSignupUpgradeResult>.MakePrecompleted(SimpleSignupUpgradeResult.Failed);
            }

            
            if (_simpleSignupUpgrade != null)
            {
                return _simpleSignupUpgrade.UpgradeUsingWebView(_connect.AccessToken, _connect.ClientId, _connect.UrlSuffix)
                .Then<SimpleSignupUpgradeResult>((SimpleSignupUpgradeResult pResult) => {

                    //Marketing event: tried to upgrade account
                    _marketingEventDispatcher.Dispatch(MarketingEventType.SimpleSignupUpgradeAttempt, new SimpleSignupUpgradeEventArgs(pResult));
                    
                    // On success the local user's info is marked Verified in the background; the
                    // returned Async resolves with pResult without waiting for that.
                    if (pResult == SimpleSignupUpgradeResult.Succeeded)
                    {
                        GetLocalUser().Wait((User pLocalUser) => {
                            if (pLocalUser != null)
                            {
                                pLocalUser.GetUserInfo().Wait((UserInfo pLocalUserInfo) => {
                                    if (pLocalUserInfo != null)
                                    {
                                        pLocalUserInfo.AccountType = UserAccountType.Verified;
                                    }
                                });
                            }
                        });
                    } 
                    
                    return pResult;
                });
            }

            Debug.Log("There's no upgrade module available. Cannot upgrade account. Cancelling.");
            return Async<SimpleSignupUpgradeResult>.MakePrecompleted(SimpleSignupUpgradeResult.Cancelled);
        }

        //Remote user info

        public Async<List<User>> GetLocalUserContacts()
        {
            if (!IsAuthorized){
                return Async<List<User>>.MakePrecompleted(null);
            }

            return GetUserContacts(_connect.AccessToken.TokenString);
        }

        public Async<List<Group>> GetLocalUserGroups()
        {
            return _connect.GetUserGroups(_connect.AccessToken.TokenString);
        }

        public Async<List<User>> GetUserContacts(string pUserId)
        {
            if (!IsAuthorized)
            {
                return Async<List<User>>.MakePrecompleted(null);
            }

            // pUserId is passed to the backend unchanged; GetLocalUserContacts passes the access
            // token string here.
            var fetchUserContactsAsync = _userBackend.FetchUserContacts(pUserId);
            return fetchUserContactsAsync.Then<List<User>>((List<UserInfo> pContacts) =>
            {
                if (pContacts == null)
                {
                    return null;
                }

                var contacts = new List<User>();
                for (var i = 0; i < pContacts.Count; i++)
                {
                    // Each contact's info is cached first, so later GetUserInfo calls for these
                    // IDs are answered from the cache without a fetch.
                    _userInfoCache.Update(pContacts[i].UserId, pContacts[i]);
                    contacts.Add(this.GetUser(pContacts[i].UserId));
                }
                return contacts;
            });
        }

        public User GetUser(string pUserId)
        {
            // Builds a new User on every call, so two calls for the same ID give separate objects.
            return new User(this, pUserId);
        }

        public void ClearUserCache()
        {
            Clear();
        }

        //Backend interface

        internal Async<UserInfo> GetUserInfo(string userId)
        {
            if (!IsAuthorized)
            {
                return Async<UserInfo>.MakePrecompleted(null);
            }

            // Get yields null on a miss or an expired entry, so null here means the info must be
            // fetched.
            var localCachedInfo = _userInfoCache.Get(userId);
            if (localCachedInfo != null)
            {
                //Make sure info data is also fully updated for avatar
                if (localCachedInfo.Avatar == null)
                {
                    // Cached info can lack its avatar if the avatar arrived after the info; in
                    // that case it is filled from the avatar cache.
                    var localAvatarData = _avatarCache.Get(userId);
                    if (localAvatarData != null)
                    {
                        localCachedInfo.Avatar = localAvatarData.Texture;
                    }
                }
                return Async<UserInfo>.MakePrecompleted(localCachedInfo);
            }

            var fetchUserInformationAsync = _userBackend.FetchUserInformation(userId);
            return fetchUserInformationAsync.Then<UserInfo>((UserInfo info) =>
            {
                if (info != null)
                {
                    var localAvatarData = _avatarCache.Get(userId);
                    if (localAvatarData != null)
                    {
                        info.Avatar = localAvatarData.Texture;
                    }

                    // Stored under the returned UserId, which need not equal the requested key.
                    _userInfoCache.Update(info.UserId, info);
                }

                return info;
            });
        }

        internal Async<TextureContainer> GetUserAvatar(string pUserId)
        {
            if (!IsAuthorized){
                return Async<TextureContainer>.MakePrecompleted(null);
            }

            var localAvatarData = _avatarCache.Get(pUserId);
            if (localAvatarData != null)
            {
                return Async<TextureContainer>.MakePrecompleted(localAvatarData);
            }

            return _userBackend.FetchUserAvatar(pUserId)
            .Then<TextureContainer>((TextureContainer pAvatar) =>
            {
                var containerToUpdate = pAvatar;
                if (containerToUpdate != null)
                {
                    // Another fetch for the same ID may have finished while this one was pending;
                    // the container already cached wins and this one's textures are destroyed, so
                    // each ID keeps one container.
                    var localAvatarDataMaybeUpdated = _avatarCache.Get(pUserId);
                    if (localAvatarDataMaybeUpdated == null)
                    {
                        _avatarCache.Update(pUserId, containerToUpdate);
                    }
                    else
                    {
                        pAvatar.DestroyTextures();
                        containerToUpdate = localAvatarDataMaybeUpdated;
                    }

                    //Make sure that local user info is also fully updated for avatar
                    var localCachedUserInfo = _userInfoCache.Get(pUserId);
                    if (localCachedUserInfo != null)
                    {
                        // If that info has no avatar, UpdateUserInfo calls GetUserAvatar again,
                        // which now hits the avatar cache synchronously and attaches the texture.
                        UpdateUserInfo(localCachedUserInfo);
                    }
                }

                return containerToUpdate;
            });
        }

        /// <summary>
        /// Caches info, first attaching an avatar if it has none. In that case the cache write
        /// waits for the avatar lookup, and a null avatar still caches the info unchanged.
        /// </summary>
        internal void UpdateUserInfo(UserInfo info)
        {
            if (info.Avatar == null)
            {
                GetUserAvatar(info.UserId).Wait(avatar => {

                    if (avatar != null)
                    {
                        info.Avatar = avatar.Texture;
                    }

                    _userInfoCache.Update(info.UserId, info);
                });
            }
            else
            {
                _userInfoCache.Update(info.UserId, info);
            }
        }

        /// <summary>
        /// Avatar references in cached info and the local user are dropped first; after that,
        /// ClearAvatarCache destroys the textures themselves.
        /// </summary>
        internal void Clear()
        {
            ClearLocalUserCache();
            ClearLocalUser();
            ClearAvatarCache();
        }

        internal void ClearLocalUser(){
            // Only the reference is cleared; ClearAvatarCache destroys the texture itself.
            if (_localUser != null && _localUser.Avatar != null){
                _localUser.Avatar = null;
            }
            _localUser = null;
        }

        internal void ClearLocalUserCache()
        {
            // The textures belong to the avatar cache, so here only the references are nulled
            // before the entries are dropped.
            foreach (var info in _userInfoCache)
            {
                info.Avatar = null;
            }
            _userInfoCache.Clear();
        }

        internal void ClearAvatarCache()
        {
            // Enumeration includes entries that have expired, so their textures are destroyed too.
            foreach (var container in _avatarCache)
            {
                container.DestroyTextures();
            }
            _avatarCache.Clear();
        }
    }
}
