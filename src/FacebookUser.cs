/*
 * Serializable holder for a user's id, name, photo URL and downloaded photo sprite.
 */
using UnityEngine;

[System.Serializable]
public class FacebookUser
{
    public string userId;
    public string userName;
    public string userPhotoUrl;
    public Sprite userPhoto;
}
