/// <summary>
/// Login outcomes; SUCCESS is 3, and the failure cases take 0 to 2.
/// </summary>
public enum LOGIN_RESPONSE {
	USER_NOT_EXISTS = 0,
	NETWORK_ERROR = 1,
	HTTP_ERROR = 2,
	SUCCESS = 3
};
