// Stand-in for Facebook.Unity's FB (sign-in stand-in: log-in result, user and friends are set through FB.StandIn; FB.API answers "me" and "me/friends" from them).
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		/// <summary>
		/// Calls back at once, with none of the real FB.Init's asynchronous setup.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		/// <summary>
		/// Empty in this stub; the real FB.ActivateApp logs an app-launch event.
		/// </summary>
		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// No log-in dialog is shown and the permissions are ignored; success comes only from
			// StandIn.LoginSucceeds.
			if (StandIn.LoginSucceeds) AccessToken.CurrentAccessToken = new AccessToken(StandIn.User.Id);
			callback?.Invoke(StandIn.LoginSucceeds ? new Result(null, null) : new Result("Log-in failed", null));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			string path = query.Split('?')[0];
			Result result;
			if (!IsLoggedIn) result = new Result("Not logged in", null);
			else if (path == "me") result = new Result(null, StandIn.User.ToGraph());
			else if (path == "me/friends") result = new Result(null, new Dictionary<string, object> { { "data", StandIn.Friends.ConvertAll(f => (object)f.ToGraph()) } });
			else result = new Result("Unsupported path: " + path, null);
			callback?.Invoke(result);
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
			{
				// Reports success at once without the invite dialog the real AppInvite opens.
				callback?.Invoke(new Result(null, null));
			}
		}

		public static class StandIn
		{
			public static bool LoginSucceeds;
			public static Person User;
			public static List<Person> Friends = new List<Person>();

			public static void Reset()
			{
				LoginSucceeds = false;
				User = null;
				Friends = new List<Person>();
				IsInitialized = false;
				AccessToken.CurrentAccessToken = null;
			}
		}

		public class Person
		{
			public string Id, Name, PictureUrl;

			public Person(string id, string name, string pictureUrl = null)
			{
				Id = id;
				Name = name;
				PictureUrl = pictureUrl;
			}

			internal Dictionary<string, object> ToGraph()
			{
				var graph = new Dictionary<string, object> { { "id", Id }, { "name", Name } };
				if (!string.IsNullOrEmpty(PictureUrl))
					graph["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", PictureUrl } } } };
				return graph;
			}
		}

		class Result : ILoginResult, IGraphResult, IAppInviteResult
		{
			public Result(string error, IDictionary<string, object> resultDictionary)
			{
				Error = error;
				ResultDictionary = resultDictionary;
			}

			public string Error { get; }
			public IDictionary<string, object> ResultDictionary { get; }
		}
	}

	public class AccessToken
	{
		internal AccessToken(string userId) { UserId = userId; }

		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; }
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult { }

	public interface IAppInviteResult : IResult { }
}
