/*
 * Builds a FacebookUser from graph data already parsed into nested string-keyed dictionaries,
 * reading the id and name first and then the nested picture URL. Static fields carry the input and
 * the user under construction between the helper steps and are cleared at the end of each call, so
 * calls must not overlap.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacebookUserDataParser
{
    private static Dictionary<string, object> userObjectGraph;
    private static FacebookUser facebookUserToCreate;

    public static FacebookUser CreateFacebookUserFromGraphData(object userGraphData)
    {
        userObjectGraph = (Dictionary<string, object>)userGraphData;
        facebookUserToCreate = new FacebookUser();
        ReadUserIdAndName();
        ReadUserPhotoUrl();
        FacebookUser newUser = facebookUserToCreate;
        ClearStaticFields();
        return newUser;
    }

    private static void ReadUserIdAndName()
    {
        // A missing id or name key, or a value that is not a string, throws out of the whole call.
        facebookUserToCreate.userId = (string)userObjectGraph["id"];
        facebookUserToCreate.userName = (string)userObjectGraph["name"];
    }

    private static void ReadUserPhotoUrl()
    {
        string userPhotoUrl;
        try
        {
            var allPictureData = (Dictionary<string, object>)userObjectGraph["picture"];
            var pictureData = (Dictionary<string, object>)allPictureData["data"];
            userPhotoUrl = (string)pictureData["url"];
        }
        catch
        {
            Debug.Log("No user photo url for user: " + facebookUserToCreate.userId);
            // Any failure along the picture, data and url path leaves an empty URL, which
            // DownloadPhotoForUser reports as a user with no photo.
            userPhotoUrl = string.Empty;
        }

        facebookUserToCreate.userPhotoUrl = userPhotoUrl;
    }

    private static void ClearStaticFields()
    {
        userObjectGraph = null;
        facebookUserToCreate = null;
    }
}
