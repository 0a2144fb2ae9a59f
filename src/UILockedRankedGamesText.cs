/*
 * Fills this text with the localized unlock requirement, passing the minimum level for ranked
 * games as format argument {0}.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILockedRankedGamesText : MonoBehaviour {

    private void Start()
    {
        string stringWitMinLevel = Singleton<LanguageController>.instance.GetLocalizedString("UnlockRankGameRequirements");
        GetComponent<Text>().text = string.Format(stringWitMinLevel, Singleton<Globals>.instance.minLevelToUnlockRankedGames);
    }
}
