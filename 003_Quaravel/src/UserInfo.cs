/*
 * Holds one user's profile, built either from a server JSON object or, with placeholder values,
 * from a bare id. The JSON constructor turns missing numbers into fallbacks: -1 for the id and
 * timestamps, 0 for reputation. Timestamps stay null when absent, and a missing id ends with
 * UserId null and an error logged. Reputation is kept as a float whose whole part is the level and
 * whose fraction is the progress.
 */
using UnityEngine;
using System;
using Quaravel.JSON;

namespace Quaravel {
    public class UserInfo {
        private float _reputation;
        private string _gameUniqueIdentifier;
        private DateTime? _firstConnectedUTC;
        private DateTime? _lastConnectedUTC;
        private TextureContainer _avatar;
        private UserAccountType _accountType;

        /// <summary>
        /// A temporary constructor for Profanity Callbacks
        /// </summary>
        /// <param name="userId"></param>
        public UserInfo(string userId) {
            UserId = userId;
            // This constructor leaves reputation at 0, both timestamps null and the account type
            // at the enum's default value.
            GameUniqueIdentifier = userId;
            Nickname = String.Format("<User {0}>", userId);
        }

        public UserInfo(JValue userData) {
            UserId = (userData["id"].LongValue ?? -1).ToString();
            Nickname = userData["nickname"].StringValue;
            GameUniqueIdentifier = userData["hash"].StringValue ?? string.Empty;
            _reputation = userData["repLevel"].FloatValue ?? 0.0f;
            long firstConnection = userData["first_connection"].LongValue ?? -1;
            long lastConnection = userData["last_connection"].LongValue ?? -1;
            if (firstConnection != -1) {
                _firstConnectedUTC = firstConnection.JavaTimeStampToDateTime();
            }
            if (lastConnection != -1) {
                _lastConnectedUTC = lastConnection.JavaTimeStampToDateTime();
            }
            if (userData["account_type"].StringValue != null) {
                // Parsing ignores case; a string that names no UserAccountType member makes
                // Enum.Parse throw.
                _accountType = (UserAccountType)Enum.Parse(typeof(UserAccountType), userData["account_type"].StringValue, true);
            } else {
                Debug.LogError("UserInfo did not contain an account type. Setting to Unverified");
                _accountType = UserAccountType.Unverified;
            }

            // "-1" here comes from the missing-id fallback above; the id is dropped but the object
            // is kept.
            if (UserId == "-1") {
                UserId = null;
                Debug.LogError("Bad user data");
            }
        }

        public string UserId { get; private set; }
        public string Nickname { get; private set; }
        public string GameUniqueIdentifier {
            get {
                return _gameUniqueIdentifier;
            }
            private set {
                _gameUniqueIdentifier = value;
            }
        }

        public int ReputationLevel {
            get {
                // Example: reputation 3.75 gives level 3 and ProgressToNextLevel 0.75. Floor
                // rounds down, so -0.5 gives level -1 and progress 0.5.
                return (int)Mathf.Floor(_reputation);
            }
        }

        public float ProgressToNextLevel {
            get {
                return _reputation - ReputationLevel;
            }
        }

        [Obsolete("Use User.GetAvatar()")]
        public Texture2D Avatar {
            get {
                if (_avatar != null) {
                    return _avatar.Texture;
                }
                return null;
            }
            // A null texture still creates a container, with no texture and a size of 0 by 0, so
            // the getter then returns null.
            set {
                int width = 0;
                int height = 0;
                if (value != null) {
                    width = value.width;
                    height = value.height;
                }
                _avatar = new TextureContainer(value, width, height);
            }
        }

        public UserAccountType AccountType {
            get {
                return _accountType;
            }
            internal set {
                _accountType = value;
            }
        }

        public DateTime? FirstConnectedUTC {
            get {
                return _firstConnectedUTC;
            }
        }

        public DateTime? LastConnectedUTC {
            get {
                return _lastConnectedUTC;
            }
        }

        public override string ToString() {
            // Arguments are numbered out of order: the nickname fills the first slot and the id
            // follows in brackets after #.
            return String.Format("[UserInfo: {1} (#{0}), Reputation={2}, GameUniqueIdentifier={3}]",
                UserId, Nickname, _reputation, GameUniqueIdentifier);
        }
    }
}
