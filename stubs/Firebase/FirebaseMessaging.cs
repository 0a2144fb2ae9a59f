// Stand-in for Firebase.Messaging.FirebaseMessaging (plain: a TokenReceived subscriber gets the token set in StandIn.Token at once, none while it is null).
using System;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add { if (StandIn.Token != null) value(null, new TokenReceivedEventArgs(StandIn.Token)); }
			remove { }
		}

		public static class StandIn
		{
			public static string Token;
		}
	}
}
