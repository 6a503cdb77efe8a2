/*
 * A lightweight handle for one user id that delegates info and avatar lookups to the UserManager,
 * which returns them as Async results.
 */
using System;
using UnityEngine;

namespace Quaravel {
    public class User {
        private UserManager _userManager;
        private string _userId;

        internal User(UserManager pUserManager, string pUserId) {
            _userManager = pUserManager;
            _userId = pUserId;
        }

        public Async<UserInfo> GetUserInfo() {
            return _userManager.GetUserInfo(_userId);
        }

        public Async<TextureContainer> GetAvatar() {
            return _userManager.GetUserAvatar(_userId);
        }

        public override string ToString() {
            // Example: id 42 formats as [UserId: 42].
            return String.Format("[UserId: {0}]", _userId);
        }
    }
}
