// Stand-in for GooglePlayGames.BasicApi.ResponseStatus (only cast to int by the uncalled CommonTypesUtil).
namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus { }
}
