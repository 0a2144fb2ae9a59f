/*
 * Marks the game as rated and saves it, then opens the rating link for Android or, on any other
 * platform, the iOS link.
 */
using UnityEngine;

public class RateAppPressed : MonoBehaviour
{
   public void OnRateAppPressed()
   {
      var g = FindObjectOfType<Globals>();
      var userPreferences = FindObjectOfType<UserPreferences>();

      // The flag is saved before the Globals check, so it is stored even when no link opens.
      userPreferences.playerData.gameRated = true;
      userPreferences.Save();

      if (g == null)
         return;

      if (Application.platform == RuntimePlatform.Android)
         Application.OpenURL(g.rateAppLink_Android);
      else
         Application.OpenURL(g.rateAppLink_iOS);
   }
}
