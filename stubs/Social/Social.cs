// Stand-in for Unity's UnityEngine.Social and SocialPlatforms.ILocalUser (sign-in stand-in: Social.StandIn.UserId/UserName, from GAME_SIGNIN_USER/GAME_SIGNIN_NAME; no id = sign-in fails).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser();

		public static class StandIn
		{
			public static string UserId = Environment.GetEnvironmentVariable("GAME_SIGNIN_USER");
			public static string UserName = Environment.GetEnvironmentVariable("GAME_SIGNIN_NAME") ?? "";
		}

		class LocalUser : ILocalUser
		{
			public string id { get; private set; } = "";
			public string userName { get; private set; } = "";
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = StandIn.UserId != null;
				if (authenticated)
				{
					id = StandIn.UserId;
					userName = StandIn.UserName;
				}
				// Called before Authenticate returns; Unity calls back once sign-in ends.
				callback(authenticated);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		string userName { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}
