/*
 * Pairs an AuthorizationResult with an error message for an authorization failure. Both are set at
 * construction and read-only afterwards.
 */
using System;

namespace Quaravel.Marketing
{
	class AuthorizationFailureEventArgs : EventArgs
	{
		private AuthorizationResult _authResult;
		private string _errorMessage;

        public AuthorizationFailureEventArgs(AuthorizationResult pAuthResult, string pErrorMsg)
		{
			_authResult = pAuthResult;
			_errorMessage = pErrorMsg;
		}

		public AuthorizationResult AuthResult { get { return _authResult; } }
		public string ErrorMessage { get { return _errorMessage; } }

	}
}
