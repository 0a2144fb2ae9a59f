/*
 * Runs the loading scene against a test server for a new user, a known user with a newer server
 * profile, and an unreachable server, then checks the resulting scene, login request and saved
 * profile.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	/// <summary>
	/// Builds the loading scene and passes 600 to Run, returning the name of the scene it ends in.
	/// </summary>
	static string Start()
	{
		var canvas = LoadingScene.Build();
		return LoadingScene.Run(canvas, 600);
	}

	[Fact]
	public void NewUserIsSavedAndSentToProfileSetup()
	{
		Social.StandIn.UserId = "g555";
		Social.StandIn.UserName = "Ann";

		Assert.Equal("SelectAvatarAndNicknameScene", Start());

		// The id g555 goes out as 555, without its leading g.
		Assert.Contains(server.Requests, r => r.Path == "Login" && r.Body.Contains("\"user_id\":\"555\""));
		var data = Saved();
		Assert.Equal("555", data.userId);
		// The saved name is upper-cased, so Ann becomes ANN.
		Assert.Equal("ANN", data.playerName);
	}

	[Fact]
	public void KnownUserLogsInAndAdoptsNewerServerProfile()
	{
		Social.StandIn.UserId = "g777";
		var remote = new PlayerDataNew();
		remote.userId = "777";
		remote.playerName = "REMOTE";
		remote.money = 4321;
		// A save date one day ahead marks the server copy as newer, so the local profile adopts
		// it.
		remote.saveDate = System.DateTime.Now.AddDays(1).ToString();
		server.AddUser("777", "REMOTE", DES.EncryptToBase64(JsonUtility.ToJson(remote), "DES_KEY_"),
			DES.EncryptToBase64(JsonUtility.ToJson(new NetworkLocalRecords()), "DES_KEY_"));

		Assert.Equal("MainMenu", Start());

		Assert.True(Globals.instance.ServerLoggedIn);
		Assert.Equal(4321, UserPreferences.userPreferences.playerData.money);
		Assert.Equal("REMOTE", UserPreferences.userPreferences.playerData.playerName);
	}

	[Fact]
	public void ServerDownGoesToProfileSetupOnceThenMainMenu()
	{
		Social.StandIn.UserId = "g888";
		// With host mappings cleared, the server cannot be reached.
		UnityEngine.Networking.HostMapping.Clear();

		Assert.Equal("SelectAvatarAndNicknameScene", Start());
		Assert.False(Globals.instance.ServerLoggedIn);

		string dataPath = Application.persistentDataPath;
		// Resetting with the same data path lets the second run read what the first one saved.
		Engine.Reset(dataPath);
		Assert.Equal("MainMenu", Start());
	}
}
