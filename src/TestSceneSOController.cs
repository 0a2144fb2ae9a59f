using UnityEngine;

public class TestSceneSOController : MonoBehaviour {
	// Update is called once per frame
	void Update()
	{
		// Each Space press creates a new sender and sends the friends list again.
		if(Input.GetKeyDown(KeyCode.Space))
		{
			SendFacebookFriendsToServer sendFacebookFriendsToServer = new SendFacebookFriendsToServer();
			sendFacebookFriendsToServer.SendFriendsToServer();
		}
	}

}
