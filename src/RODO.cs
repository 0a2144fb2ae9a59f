/*
 * Opens the consent info panel from Resources if the saved player data lacks consent; otherwise
 * reports the existing acceptance straight to Globals.
 */
using UnityEngine;
using UnityEngine.UI;

public static class RODO
{
    public static void TryOpenRODOPanel()
    {
		var userPrefernces = Object.FindObjectOfType<UserPreferences>();
        if (!userPrefernces.playerData.RODOAccepted)
        {
            GameObject obj = Object.Instantiate(Resources.Load("RODO_Info")) as GameObject;
        }
        else
        {
            Object.FindObjectOfType<Globals>().OnRodoAccepted();
        }
    }
}
