/// <summary>
/// Username-change outcomes; the four failures take 0 to 3, and SUCCESS is 4.
/// </summary>
public enum NEW_USERNAME_RESPONSE {
	NETWORK_ERROR = 0,
	HTTP_ERROR = 1,
	BAD_WORDS = 2,
	NICKNAME_TAKEN = 3,
	SUCCESS = 4
}
