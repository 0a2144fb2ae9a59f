// Stand-in for GooglePlayGames' PlayGamesPlatform (plain: Activate does nothing; sign-in is UnityEngine.Social's stand-in).
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static void Activate() { }
	}
}
