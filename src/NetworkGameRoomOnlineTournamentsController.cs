/*
 * Online tournament room controller that adds no members and keeps the friends match room
 * behavior.
 */
using UnityEngine;
using UnityEngine.UI;


public class NetworkGameRoomOnlineTournamentsController : NetworkGameRoomFriendsController
{

}
