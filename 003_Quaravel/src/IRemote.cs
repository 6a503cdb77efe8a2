/*
 * Declares the remote transport contract: write-only AccessToken and ClientId setters, then Fetch
 * and Submit overloads plus their Authenticated twins. Each overload takes an endpoint and,
 * depending on the overload, a JValue payload, a string parameter dictionary or both, and returns
 * an Async<RemoteResponse>.
 */
using System.Collections.Generic;
using Quaravel.JSON;

namespace Quaravel
{
	public interface IRemote
	{
		AccessToken AccessToken
		{
			set;
		}

		string ClientId
		{
			set;
		}

		/// <summary>
		/// No overload here declares default values, so callers pick the overload that matches the
		/// payload and parameters they actually have.
		/// </summary>
		Async<RemoteResponse> Fetch(string endpoint);

		Async<RemoteResponse> Fetch(string endpoint, Dictionary<string, string> parameters);

		Async<RemoteResponse> Submit(string endpoint);

		Async<RemoteResponse> Submit(string endpoint, JValue payload);

		Async<RemoteResponse> Submit(string endpoint, Dictionary<string, string> parameters);

		Async<RemoteResponse> Submit(string endpoint, JValue payload, Dictionary<string, string> parameters);

		Async<RemoteResponse> FetchAuthenticated(string endpoint);

		Async<RemoteResponse> FetchAuthenticated(string endpoint, Dictionary<string, string> parameters);

		Async<RemoteResponse> SubmitAuthenticated(string endpoint);

		Async<RemoteResponse> SubmitAuthenticated(string endpoint, JValue payload);

		Async<RemoteResponse> SubmitAuthenticated(string endpoint, Dictionary<string, string> parameters);

		Async<RemoteResponse> SubmitAuthenticated(string endpoint, JValue payload, Dictionary<string, string> parameters);
	}
}
