/// <summary>
/// Callbacks for login, registration and username-change results, each passed as its response enum.
/// </summary>
public interface IServerResponse {
	void OnLoginResponse (LOGIN_RESPONSE response);
	void OnRegisterResponse (REGISTER_RESPONSE response);
 	void OnUsernameChangeResponse (NEW_USERNAME_RESPONSE response);
}
