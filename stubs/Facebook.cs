// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: init succeeds, and login succeeds as one local
// user of this machine. App requests (invites) reach no one: there are no friends here to invite.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IAppRequestResult : IResult { IEnumerable<string> To { get; } }

	public class AccessToken
	{
		public string UserId { get; private set; }
		public string TokenString { get; private set; }
		public static AccessToken CurrentAccessToken { get; internal set; }
		internal AccessToken(string userId) { UserId = userId; TokenString = "local-" + userId; }
	}

	class Result : ILoginResult, IAppRequestResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public IEnumerable<string> To { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			// This stub ignores the permissions and uses the OS user name as the user id, with a
			// token string built from it. In the real SDK, Facebook issues both the user id and
			// the token.
			AccessToken.CurrentAccessToken = new AccessToken(Environment.UserName);
			if (callback != null) callback(new Result { AccessToken = AccessToken.CurrentAccessToken });
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			if (callback != null) callback(new Result { To = new List<string>() });
		}
	}
}
