/*
 * Builds the global best-players list under the Content child from a network list, keeping the
 * list's own order. Entry 0 gets the large best-player prefab, entries 1 and 2 the podium prefab,
 * and the rest the normal prefab, each told its 1-based position. Spacer prefabs follow entry 0
 * and entry 2. InitializeRanking stores the top player and then calls SetSpineSkin, which dresses
 * the ranking character in that player's profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestPlayersRankingController : MonoBehaviour
{
    private Transform contentTransform;
    private NetworkRanksRankingPlayer bestPlayerInRanking;

    private string bestPlayerPrefabName = "BestPlayersRanking/BestPlayerInRankingElement";
    private string podiumPlayerPrefabName = "BestPlayersRanking/PodiumPlayerInRankingElement";
    private string normalPlayerPrefabName = "BestPlayersRanking/PlayerInRankingElement";
    private string gridSpacePrefabName = "BestPlayersRanking/RankingGridSpace";

    /// <summary>
    /// Content must be found before InitializeRanking adds children to it.
    /// </summary>
    private void Awake()
    {
        DefineConnections();
    }

    private void DefineConnections()
    {
        contentTransform = transform.FindDeepChild("Content");
    }

    public void InitializeRanking(NetworkBestPlayersList playersList)
    {
        var userPreferences = FindObjectOfType<UserPreferences>();
        // The list is not sorted here, and the shown position is index plus one; for example,
        // index 3 appears as 4.
        for (int i = 0; i < playersList.best_players.Count; i++)
        {
            if(i == 0)
            {
                var obj = Instantiate(Resources.Load(bestPlayerPrefabName), contentTransform) as GameObject;
                obj.GetComponent<BestPlayerInRankingElement>().InitializePanel(playersList.best_players[i], false);
                bestPlayerInRanking = playersList.best_players[i];

                Instantiate(Resources.Load(gridSpacePrefabName), contentTransform);
            }
            else if (i == 1 || i == 2)
            {
                var obj = Instantiate(Resources.Load(podiumPlayerPrefabName), contentTransform) as GameObject;
                obj.GetComponent<PodiumPlayerInRankingElement>().InitializePanel(i + 1, playersList.best_players[i], false);

                // The second spacer closes the podium block, so a list with only two players never
                // gets it.
                if(i == 2)
                {
                    Instantiate(Resources.Load(gridSpacePrefabName), contentTransform);
                }
            }
            else
            {
                var obj = Instantiate(Resources.Load(normalPlayerPrefabName), contentTransform) as GameObject;
                obj.GetComponent<PlayerInRankingElement>().InitializePanel(i + 1,playersList.best_players[i], false);
            }
        }

        SetSpineSkin();
    }

    /// <summary>
    /// Does nothing for an empty list, because bestPlayerInRanking is set only at index 0.
    /// Otherwise it applies the head using the player's gender, then the torso and foot, to the
    /// object named RankingSpineCharacter.
    /// </summary>
    public void SetSpineSkin()
    {
        if(bestPlayerInRanking != null)
        {
            var spineController = GameObject.Find("RankingSpineCharacter").GetComponent<SpineAttachmentController>();

            spineController.SetHelmet(bestPlayerInRanking.profile.head, (Globals.GENDER)bestPlayerInRanking.gender);
            spineController.SetAttachment(bestPlayerInRanking.profile.torso, SkinParts.TORSO);
            spineController.SetAttachment(bestPlayerInRanking.profile.foot, SkinParts.FOOT);
        }
    }
}
