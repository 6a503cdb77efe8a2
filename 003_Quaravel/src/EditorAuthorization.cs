/*
 * In the editor, reads a stored username and password hash from a file and passes them to the
 * password-based base class as prehashed credentials during construction.
 */
using System;
using System.IO;
using UnityEngine;

namespace Quaravel
{
	public class EditorAuthorization : PasswordAuthorization
	{
		public static string CredentialsFilePath = ".quaravelEditorCredentials";

		public EditorAuthorization(HostConfiguration authHost, string clientId) : base(authHost, clientId) {

			string username;
			string passwordHash;
			if (LoadCredentials(out username, out passwordHash))
			{
				SetPrehashedCredentials(username, passwordHash);
			}
		}

		public static bool LoadCredentials(out string username, out string passwordHash)
		{
			if (Application.isEditor)
			{
				try
				{
					string credentials = File.ReadAllText(CredentialsFilePath);
					if (!string.IsNullOrEmpty(credentials))
					{
						// The file must hold exactly one colon, as username:hash; any other shape,
						// or a read failure, returns false with both outputs null.
						string[] userInfo = credentials.Split(':');
						if (userInfo.Length == 2)
						{
							username = userInfo[0];
							passwordHash = userInfo[1];
							return true;
						}
					}
				}
				catch (Exception)
				{
					// nothing to do here.
				}
			}
			username = null;
			passwordHash = null;
			return false;
		}
	}
}
