/*
 * Turns game-service requests into calls on an IRemote and builds each URL from a configured base
 * path plus the client id or a caller-supplied id. Every call returns an Async whose Then
 * continuation converts the RemoteResponse into a typed result. Failure comes back as a value, not
 * an exception: null, false, an empty list, AccessToken.EmptyToken or a default
 * LeaderboardScoresResult, depending on the method. The ClientId and AccessToken setters copy each
 * value into the remote as well as keeping it here. The group, user and contact fetches check the
 * local token before sending anything.
 */
using System;
using System.Collections.Generic;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// The backend where communication to the web api will take place.
	/// 
	/// Technically this is the backend to be used with the Connect class,
	/// and from that point of view the class is not really a remote as such,
	/// but rather it is a communication node between the Connect class and the web api.
	/// </summary>
	public class RemoteBackend : IBackend
	{
	
		// accesses resources on the remote
		private IRemote _remote;
		
		// current access token, used to access static resources on the remote
		private AccessToken _accessToken;
		
		// the current client id
		private string _clientId;
		
		/// <summary>
		/// Supplies the base paths (auth, group, achievement, leaderboard, subscriber, payment)
		/// that are prefixed to every URL built below.
		/// </summary>
		private HostConfiguration _hostConfig;
		
		/// <summary>
		/// Neither constructor copies a client id or token into the remote; that happens only when
		/// the ClientId and AccessToken properties are assigned.
		/// </summary>
		public RemoteBackend (HostConfiguration configuration, IRemote remote)
		{
			_hostConfig = configuration;
			
			_remote = remote;
		}
		
		public RemoteBackend (HostConfiguration configuration)
		{
			_hostConfig = configuration;
			
			// The global:: qualifier names the top-level Quaravel.HttpRemote type regardless of
			// nested names in scope.
			_remote = new global::Quaravel.HttpRemote(configuration.Host, configuration.UriScheme);
		}

		/// <summary>
		/// Checked only by the group, user and contact fetches; the achievement, leaderboard and
		/// payment methods send their requests without it.
		/// </summary>
		bool IsAuthorized
		{
			get { return _accessToken.IsValid; }
		}
		
		public string ClientId
		{
			get
			{
				return _clientId;
			}
			
			// The null check lets the property be set even if the first constructor was given a
			// null remote.
			set
			{
				_clientId = value;
				
				if (_remote != null)
					_remote.ClientId = _clientId;
			}
		}
		
		public AccessToken AccessToken
		{
			get
			{
				return _accessToken;
			}
			
			set
			{
				_accessToken = value;
				
				if (_remote != null)
					_remote.AccessToken = _accessToken;
			}
		}
		
		// IBackend implementations
		public Async<AccessToken> RefreshAccessToken()
		{
			// Without a valid current token this logs an error and returns an already completed
			// EmptyToken without contacting the remote.
			if (!_accessToken.IsValid)
			{
				Debug.LogError("need a valid existing access token before it can be refreshed");
				return Async<AccessToken>.MakePrecompleted(AccessToken.EmptyToken);
			}
			
			// The grant type and refresh token go to Fetch as its string dictionary; how they
			// travel on the wire is up to the IRemote implementation.
			var headers = new Dictionary<string, string>() 
			{ 
				{ "grant_type", "refresh_token" },
				{ "refresh_token", _accessToken.RefreshTokenString }
			};
			
			// This is an unauthenticated Fetch to AuthPath plus "/token". The refreshed token is
			// only returned, not stored; assigning it to AccessToken is what updates this backend
			// and the remote.
			return _remote
				.Fetch(_hostConfig.AuthPath + "/token", headers)
				.Then<AccessToken>((arg) =>
				{ 
					if (!arg.IsSuccessful)
					{
						Debug.LogError("failed to refresh access token");
						return AccessToken.EmptyToken;
					}
					
					return new AccessToken(arg.Payload);
				});
		}
			
		public Async<GroupInfo> FetchGroupInformation(string pGroupID)
		{
			// Without a valid token this returns an already completed null, and no request is
			// made.
			if (!IsAuthorized)
				return Async<GroupInfo>.MakePrecompleted(null);
			
			// For example, a GroupPath of "groups" and an id of "42" give "groups/42".
			var url = string.Format("{0}/{1}", _hostConfig.GroupPath, pGroupID);
			
			return _remote
				.FetchAuthenticated(url)
				.Then<GroupInfo>(infoResponse => 
				{
					if (!infoResponse.IsSuccessful || !infoResponse.IsJson)
						return null;
					
					return new GroupInfo(infoResponse.Payload);
				});
		}
		
		public Async<List<GroupMemberInfo>> FetchGroupMembersInformation(string pGroupID)
		{
			if (!IsAuthorized)
				return Async<List<GroupMemberInfo>>.MakePrecompleted(null);
				
			var url = string.Format("{0}/{1}/subscribers", _hostConfig.GroupPath, pGroupID);
			
			return _remote
				.FetchAuthenticated(url)
				.Then<List<GroupMemberInfo>>(infoResponse => 
				{
					if (!infoResponse.IsSuccessful || !infoResponse.IsJson)
						return null;
					
					// The response id is read as a long (or -1 if absent) and compared as text to
					// the requested id. Requesting "042" therefore fails, because 42 prints as
					// "42"; a mismatch logs an error and returns null.
					if (infoResponse.Payload["id"].LongValue.GetValueOrDefault(-1).ToString() != pGroupID)
					{
						Debug.LogError("Mismatch in groupID request and response!");
						return null;
					}
					
					var list = new List<GroupMemberInfo>();
					// Each element of "members" becomes one GroupMemberInfo, in response order.
					foreach (var memberInfo in infoResponse.Payload["members"])
					{
						list.Add(new GroupMemberInfo(memberInfo));
					}
					return list;
				});
		}
	
		/// <summary>
		/// There is no authorization guard here, and an unset _clientId formats as an empty
		/// segment, so the URL ends in "/".
		/// </summary>
		public Async<List<int>> GetAchievements()
		{
			var url = string.Format("{0}/{1}", _hostConfig.AchievementPath, _clientId);
			
			return _remote
				.FetchAuthenticated(url)
				.Then<List<int>>(
					(arg) =>
					{
						// The list is created before the status check, so a failed request yields
						// an empty list rather than null, the same as a player with no
						// achievements.
						var ids = new List<int>();
						
						if (arg.IsSuccessful && arg.IsJson)
						{
							foreach (var item in arg.Payload)
							{
								var id = item["id"].IntValue;
								
								if (id.HasValue)
								{
									ids.Add(id.Value);
								}
								else
								{
									// When "id" is not an integer, the value's text form is parsed
									// instead; entries that fail both ways are skipped silently.
									int idParseResult;
									
									// try to parse the value as an int
									if (int.TryParse(item["id"].ToString(), out idParseResult))
									{
										ids.Add(idParseResult);
									}
								}
							}
						}
						
						return ids;
					});
		}
		
		public Async<AchievementInfo> GetAchievementInfo(int pAchievementID)
		{
			var url = string.Format("{0}/desc/{1}", _hostConfig.AchievementPath, pAchievementID);
			
			return _remote
				.FetchAuthenticated(url)
				.Then<AchievementInfo>( pResponse => 
				{
					// Only the status is checked, not IsJson, so AchievementInfo may receive a
					// null payload.
					if (pResponse.IsSuccessful)
						return new AchievementInfo(pResponse.Payload);
					else
						return null;
				});
		}
		
		public Async<bool> AwardAchievement(int achievementId)
		{
			// currently checks status code, ignoring payload
			{
				// The request POSTs an empty JSON object to
				// AchievementPath/clientId/achievementId; only the status code decides the result.
				var url = string.Format("{0}/{1}/{2}", 
				                        _hostConfig.AchievementPath, 
				                        _clientId, 
				                        achievementId);
				
				return _remote
					.SubmitAuthenticated(url, JValue.CreateObject())
					.Then(
						arg =>
						{
							return arg.IsSuccessful;
						});
			}
		}

		/// <summary>
		/// Batchs the award achievements.
		/// </summary>
		/// <param name="pAchievements">P achievements.</param>
		public Async<bool> BatchAwardAchievements(List<int> pAchievements)
		{
			// A null or empty list short-circuits to an already completed false with no request.
			if (pAchievements == null || pAchievements.Count == 0)
			{
				return Async<bool>.MakePrecompleted(false);
			}
			
			{
				var url = string.Format("{0}/batch/{1}", _hostConfig.AchievementPath, _clientId);
				
				// The body has the shape {"achievements": [ids...]}.
				var payload = new JValue()
				{{ "achievements", new JValue(pAchievements) }};
				

				return _remote
					.SubmitAuthenticated(url, payload)
					.Then(
						obj =>
						{
							return obj.IsSuccessful;
						});
			}
		}
		
		/// <summary>
		/// Submits the flexi achievement.
		/// </summary>
		/// <returns>The flexi achievement.</returns>
		/// <param name="achievementId">Achievement identifier.</param>
		public Async<bool> AwardFlexiAchievement(int achievementId)
		{
			// currently checks status code, ignoring payload
			{
				// This matches AwardAchievement except for the extra "flexi" path segment.
				var url = string.Format("{0}/flexi/{1}/{2}", 
				                        _hostConfig.AchievementPath, 
				                        _clientId, 
				                        achievementId);
				
				return _remote
					.SubmitAuthenticated(url, JValue.CreateObject())
					.Then(
						arg =>
						{
							return arg.IsSuccessful;
						});
			}
		}
		

		public Async<List<LeaderboardEntry>> GetLeaderboardRanks()
		{
			var url = string.Format("{0}/{1}", _hostConfig.LeaderboardPath, _clientId);
			
			return _remote.FetchAuthenticated(url).Then<List<LeaderboardEntry>>(
				(response) => 
			{
				// A failed or non-JSON response gives null, but a response whose "levels" is not
				// enumerable gives an empty list.
				if (response.IsSuccessful && response.IsJson)
				{
					var leaderboardArray = response.Payload["levels"];
					
					var scores = new List<LeaderboardEntry>();
					
					if (leaderboardArray.IsEnumerable)
					{
						foreach (var leaderbord in response.Payload["levels"])
						{
							// Each level's "levelPath" is used as the leaderboard id for every
							// rank listed under that level.
							var leaderboardId = leaderbord["levelPath"].StringValue;
							
							foreach (var rank in leaderbord["ranks"])
							{
								scores.Add(LeaderboardEntry.FromRankInfo(leaderboardId, rank));
							}
						}
					}
					
					return scores;
				}
				
				return null;
			});
		}
		
		public Async<LeaderboardScoresResult> GetLeaderboardScores(string leaderboardId, LeaderboardViewType view, int start, int limit)
		{
			var url = string.Format("{0}/{1}/{2}", _hostConfig.LeaderboardPath, _clientId, leaderboardId);
			// The view type is always sent. Start and limit are added only when non-negative, so
			// passing -1 omits them.
			var options = new Dictionary<string, string>() { { "type", Leaderboard.ViewTypeToString(view) } };
			
			if (start >= 0) options.Add("start", start.ToString());
			if (limit >= 0) options.Add("limit", limit.ToString());
			
			Async<RemoteResponse> responseTask;
			// Only the Contacts view uses the authenticated fetch; every other view is requested
			// without authentication.
			if (view == LeaderboardViewType.Contacts)
			{
				responseTask = _remote.FetchAuthenticated(url, options);
			}
			else
			{
				responseTask = _remote.Fetch(url, options);
			}

			return responseTask.Then(r => 
			{
				if (r.IsSuccessful)
				{
					return new LeaderboardScoresResult(leaderboardId, view, r.Payload);
				}
				else
				{
					// Failure yields a default-constructed result, not null, so callers always
					// receive an object.
					return new LeaderboardScoresResult();
				}
			});
		}
		
		public Async<List<LeaderboardEntry>> SubmitLeaderboardScore(string leaderboardId, int score, int secondaryScore)
		{
			var url = string.Format("{0}/{1}/{2}", _hostConfig.LeaderboardPath, _clientId, leaderboardId);
			
			// The body has the shape {"score": {"primary": score, "secondary": secondaryScore}}.
			var data = new JValue()
			{{ "score", new JValue()
				{
					{ "primary", score },
					{ "secondary", secondaryScore }
				}
			}};
			
			return _remote.SubmitAuthenticated(url, data).Then<List<LeaderboardEntry>>(
				response =>
			{
				if (response.IsSuccessful && response.IsJson)
				{
					var scores = new List<LeaderboardEntry>();
					
					// Every returned rank is tagged with the leaderboardId that was submitted, not
					// with an id read from the response.
					foreach (var rank in response.Payload["ranks"])
					{
						scores.Add(LeaderboardEntry.FromRankInfo(leaderboardId, rank));
					}
					
					return scores;
				}
				return null;
			});
		}
		
		public Async<List<LeaderboardEntry>> SubmitLeaderboardScores(ScoreBundle scores)
		{
			// A null bundle returns an already completed null without sending anything.
			if (scores == null)
				return Async<List<LeaderboardEntry>>.MakePrecompleted(null);
			
			var url = string.Format("{0}/{1}", _hostConfig.LeaderboardPath, _clientId);

			var data = new JValue()
			{{ "scores", scores.ToJson() }};

			// The URL and formatted body are logged only when debug logging is enabled on Connect.
			if (Connect.EnableDebugLogging)
				Debug.Log(string.Format("Submitting to {0}: {1}", url, data.Format()));

			
			return _remote.SubmitAuthenticated(url, data).Then<List<LeaderboardEntry>>(
				
				arg =>
			{
				if (arg.IsSuccessful && arg.IsJson)
				{
					var entries = new List<LeaderboardEntry>();
					
					// The response is grouped by level as in GetLeaderboardRanks, but here
					// "levels" is iterated without an IsEnumerable check.
					foreach (var leaderbord in arg.Payload["levels"])
					{
						var leaderboardId = leaderbord["levelPath"].StringValue;
						
						foreach (var rank in leaderbord["ranks"])
						{
							entries.Add(LeaderboardEntry.FromRankInfo(leaderboardId, rank));
						}
					}
					
					return entries;
				}

				return null;
			});
		}
		
		
		/// <summary>
		/// Two requests are chained: the user record first, then its avatar.
		/// </summary>
		public Async<UserInfo> FetchUserInformation(string userIdOrToken)
		{
			if (!IsAuthorized)
				return Async<UserInfo>.MakePrecompleted(null);
			
			var url = string.Format("{0}/{1}", _hostConfig.SubscriberPath, userIdOrToken);
			
			return _remote
				.FetchAuthenticated(url)
				.Then<UserInfo>(infoResponse => 
				{
					// Both branches return an Async<UserInfo>, so this continuation chains an
					// inner operation; the failure branch supplies one that has already completed
					// with null.
					if (!infoResponse.IsSuccessful || !infoResponse.IsJson)
						return Async<UserInfo>.MakePrecompleted(null);
					
					// _payload could be invalid,
					// e.g. if the response is an error message, not user info
					var info = new UserInfo(infoResponse.Payload);
					
					// The avatar is fetched by the parsed UserId. If that fetch fails, Avatar
					// becomes null but the user info is still returned.
					return FetchUserAvatar(info.UserId)
					.Then<UserInfo>(avatar => 
						{
							info.Avatar = avatar;
							return info;
						});
				});
		}
		
		public Async<List<UserInfo>> FetchUserContacts(string pUserIdOrToken)
		{
			if (!IsAuthorized)
				return Async<List<UserInfo>>.MakePrecompleted(null);
				
			var url = string.Format("{0}/{1}/contacts", _hostConfig.SubscriberPath, pUserIdOrToken);
			
			return _remote
				.FetchAuthenticated(url)
				.Then<List<UserInfo>>(infoResponse => 
				{
					if (!infoResponse.IsSuccessful || !infoResponse.IsJson)
						return null;

					var contacts = new List<UserInfo>();
					// The payload itself is the array of contacts. Unlike FetchUserInformation, no
					// avatars are fetched here.
					foreach (var userInfo in infoResponse.Payload)
					{
						contacts.Add(new UserInfo(userInfo));
					}
					return contacts;
				});
		}
		
		public Async<List<UserGroupResponse>> FetchUserGroups(string pUserId)
		{
			if (!IsAuthorized)
				return Async<List<UserGroupResponse>>.MakePrecompleted(null);
				
			var url = string.Format("{0}/{1}/groups", _hostConfig.SubscriberPath, pUserId);
			
			return _remote
				.FetchAuthenticated(url)
				.Then<List<UserGroupResponse>>(
				
				infoResponse => 
				{
					if (!infoResponse.IsSuccessful || !infoResponse.IsJson)
						return null;
				
					// The user-level fields are read once from the top of the payload and copied
					// into every group's membership record. A missing id becomes "-1".
					var userID = infoResponse.Payload["id"].LongValue.GetValueOrDefault(-1).ToString();
					var uniqueID = infoResponse.Payload["hash"].StringValue;
					var nickname = infoResponse.Payload["nickname"].StringValue;
				
					var userGroups = new List<UserGroupResponse>();
					foreach (var groupInfo in infoResponse.Payload["groups"])
					{
						var groupID = groupInfo["id"].LongValue.GetValueOrDefault(-1).ToString();
						var groupName = groupInfo["name"].StringValue;
						// Missing flags default to false for the discoverable, moderator, admin,
						// banned and silenced values.
						var groupDiscoverable = groupInfo["discoverable"].BoolValue.GetValueOrDefault(false);
						
						var isModInGroup = groupInfo["mod"].BoolValue.GetValueOrDefault(false);
						var isAdminInGroup = groupInfo["admin"].BoolValue.GetValueOrDefault(false);
						var isBannedInGroup = groupInfo["banned"].BoolValue.GetValueOrDefault(false);
						var isSilencedInGroup = groupInfo["silenced"].BoolValue.GetValueOrDefault(false);
						var group = new GroupInfo(groupID, groupName, -1, groupDiscoverable);
						var userMemberships = new GroupMemberInfo()
						{
							UserId = userID,
							GameUniqueIdentifier = uniqueID,
							Nickname = nickname,
							IsModerator = isModInGroup,
							IsAdministrator = isAdminInGroup,
							IsBanned = isBannedInGroup,
							HasSilenced = isSilencedInGroup
						};

						var response = new UserGroupResponse(group, userMemberships);
						userGroups.Add(response);
					}
			
					return userGroups;
				});
		}
		
		/// <summary>
		/// This is an unauthenticated fetch that requests size 128. A texture is returned only when
		/// the response succeeded and actually holds one; otherwise the result is null.
		/// </summary>
		public Async<Texture2D> FetchUserAvatar(string userId)
		{
			var url = string.Format("{0}/avatar/{1}", _hostConfig.SubscriberPath, userId);
			
			return _remote
				.Fetch(url, new Dictionary<string, string> { { "size", "128" } })
				.Then<Texture2D>(avatarResponse => 
				{
					if (avatarResponse.IsSuccessful && avatarResponse.IsTexture)
						return avatarResponse.TextureContainer.Texture;
					else
						return null;
				});
		}
		
		public Async<List<Product>> GetProductList()
		{
			var url = string.Format("{0}/{1}", _hostConfig.PaymentPath, _clientId);
			return _remote.FetchAuthenticated(url)
				.Then<List<Product>>(pResponse =>
				{
					// Only the status is checked. On success, each element of the payload array
					// becomes a Product.
					if (pResponse.IsSuccessful == true)
					{
						List<Product> products = new List<Product>();
						foreach (JValue product in pResponse.Payload)
						{
							products.Add(new Product(product));
						}
						
						return products;
					}
					else
					{
						return null;
					}
				});
		}
		
		public Async<bool> VerifyAndroidIAP (string pJSONData, string pSignature, string pGoogleBillingVersion)
		{
			var url = string.Format("{0}/android/verifyreceipt/{1}", _hostConfig.PaymentPath, _clientId);
		
			// The receipt data, signature and billing version go to Fetch as its string
			// dictionary; the result reflects only the request status.
			var requestHeaders = new Dictionary<string, string>()
			{
				{ "data", pJSONData },
				{ "signature", pSignature },
				{ "version", pGoogleBillingVersion }
			};
			
			return _remote.FetchAuthenticated(url, requestHeaders)
				.Then(pResponse =>
				{
					return pResponse.IsSuccessful;
				});
		}
		
		public Async<bool> ProcessAndroidIAP (string pUserId, string pJSONData, string pSignature, string pGoogleBillingVersion)
		{
			var url = string.Format("{0}/android/processreceipt/{1}", _hostConfig.PaymentPath, _clientId);
			
			// The "data" field is parsed into nested JSON rather than sent as a string.
			// Convert.ToInt64 throws on a non-numeric user id before any request is made, and
			// turns a null id into 0.
			var postData = new JValue(
				new Dictionary<string, JValue>()
				{
					{ "data", JValue.Parse(pJSONData) },
					{ "signature", new JValue(pSignature) },
					{ "version", new JValue(pGoogleBillingVersion) },
					{ "subscriber_id", new JValue(System.Convert.ToInt64(pUserId)) }
				});
			
			return _remote.SubmitAuthenticated(url, postData)
				.Then(pResponse =>
				{
					if (pResponse.IsSuccessful && pResponse.IsJson)
					{
						// A missing transactionStatus reads as -1, and only the value 18 counts as
						// success.
						var transactionStatus = pResponse.Payload["transactionStatus"].IntValue.GetValueOrDefault(-1);
						
						return transactionStatus == 18;
					}
					else
					{
						return false;
					}
				});
		}
		
		public Async<bool> VerifyIOSIAP(string pReceipt)
		{
			var url = string.Format("{0}/ios/verifyreceipt/{1}", _hostConfig.PaymentPath, _clientId);
		
			// The receipt travels as a Fetch dictionary entry, and only the status code is
			// returned.
			var requestHeaders = new Dictionary<string, string>()
			{
				{ "receipt", pReceipt }
			};
			
			return _remote.FetchAuthenticated(url, requestHeaders)
				.Then(pResponse =>
				{
					return pResponse.IsSuccessful;
				});
		}
		
		public Async<bool> ProcessIOSIAP(string pUserId, string pReceipt, string pTargetID, string pAppleCurrencyCode, float pPrice, long pAppleTransactionID)
		{
			var url = string.Format("{0}/ios/processreceipt/{1}", _hostConfig.PaymentPath, _clientId);
			// The body combines the price, currency, target, receipt and transaction id with the
			// numeric subscriber id, which is converted the same way as in ProcessAndroidIAP.
			var postData = new JValue(
				new Dictionary<string, JValue>()
				{
					{ "currency", new JValue(pAppleCurrencyCode) },
					{ "price", new JValue(pPrice) },
					{ "target_id", new JValue(pTargetID) },
					{ "receipt", new JValue(pReceipt) },
					{ "subscriber_id", new JValue(System.Convert.ToInt64(pUserId)) },
					{ "transaction_id", new JValue(pAppleTransactionID) }
				});
			
			return _remote.SubmitAuthenticated(url, postData)
				.Then(pResponse =>
					{
						return pResponse.IsSuccessful;
					});
		}
	}
}
