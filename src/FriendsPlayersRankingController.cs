/*
 * Builds the Facebook friends ranking. If the list has entries, it sorts them by rank_score,
 * highest first, and lays them out like the global list: one large entry, two podium entries,
 * normal rows for the rest, and spacers after places 1 and 3. An empty list instead shows the
 * no-friends text and turns off the scroll view's image and mask. InitializeRanking does not call
 * SetSpineSkin here, and SetSpineSkin acts only after InitializeRanking has stored the top friend.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendsPlayersRankingController : MonoBehaviour
{
    private Transform contentTransform;
    private Image scrollImage;
    private Mask scrollMask;
    private GameObject noFriendsText;

    private NetworkRanksRankingPlayer bestPlayerInRanking;

    private string bestPlayerPrefabName = "BestPlayersRanking/BestPlayerInRankingElement";
    private string podiumPlayerPrefabName = "BestPlayersRanking/PodiumPlayerInRankingElement";
    private string normalPlayerPrefabName = "BestPlayersRanking/PlayerInRankingElement";
    private string gridSpacePrefabName = "BestPlayersRanking/RankingGridSpace";

    private void Awake()
    {
        DefineConnections();
    }

    private void DefineConnections()
    {
        contentTransform = transform.FindDeepChild("Content");
        // The Image and Mask are taken from this object itself, not from a child, and they are
        // what the empty case disables.
        scrollImage = GetComponent<Image>();
        scrollMask = GetComponent<Mask>();
        noFriendsText = transform.FindDeepChild("NoFriendsText").gameObject;
    }

    private bool IsAnyFriend(NetworkFriendsPlayersList friends)
    {
        if(friends.friends_ranking.Count > 0)
        {
            return true;
        }

        return false;
    }

    public void InitializeRanking(NetworkFriendsPlayersList players)
    {
        if(IsAnyFriend(players))
        {
            // Sorting empties players.friends_ranking, so after this line only sortedPlayers holds
            // the entries.
            var sortedPlayers = SortPlayersList(players);

            var userPreferences = FindObjectOfType<UserPreferences>();

            // Every panel gets fbMode true, so names come from Facebook whenever its controller
            // exists.
            for (int i = 0; i < sortedPlayers.friends_ranking.Count; i++)
            {
                if (i == 0)
                {
                    var obj = Instantiate(Resources.Load(bestPlayerPrefabName), contentTransform) as GameObject;
                    obj.GetComponent<BestPlayerInRankingElement>().InitializePanel(sortedPlayers.friends_ranking[i], true);
                    bestPlayerInRanking = sortedPlayers.friends_ranking[i];

                    Instantiate(Resources.Load(gridSpacePrefabName), contentTransform);
                }
                else if (i == 1 || i == 2)
                {
                    var obj = Instantiate(Resources.Load(podiumPlayerPrefabName), contentTransform) as GameObject;
                    obj.GetComponent<PodiumPlayerInRankingElement>().InitializePanel(i + 1, sortedPlayers.friends_ranking[i], true);

                    if (i == 2)
                    {
                        Instantiate(Resources.Load(gridSpacePrefabName), contentTransform);
                    }
                }
                else
                {
                    var obj = Instantiate(Resources.Load(normalPlayerPrefabName), contentTransform) as GameObject;
                    obj.GetComponent<PlayerInRankingElement>().InitializePanel(i + 1, sortedPlayers.friends_ranking[i], true);
                }
            }
        }
        else
        {
            noFriendsText.SetActive(true);
            scrollImage.enabled = false;
            scrollMask.enabled = false;
        }

    }

    /// <summary>
    /// Selection sort: each pass scans the remaining list for the highest rank_score, appends that
    /// player and removes it, until the input is empty. Because the test is &gt;=, a tie goes to
    /// the last of the tied players still in the list. For scores [5, 9, 9], the first pass takes
    /// the second 9, the next pass the first 9, then 5. The work grows with the square of the list
    /// length.
    /// </summary>
    private NetworkFriendsPlayersList SortPlayersList(NetworkFriendsPlayersList playersList)
    {
        var sortedPlayers = new List<NetworkRanksRankingPlayer>();

        NetworkRanksRankingPlayer maxPlayer;

        while(playersList.friends_ranking.Count > 0)
        {
            maxPlayer = playersList.friends_ranking[0];

            for (int i = 0; i < playersList.friends_ranking.Count; i++)
            {
                if(playersList.friends_ranking[i].rank_score >= maxPlayer.rank_score)
                {
                    maxPlayer = playersList.friends_ranking[i];
                }
            }

            sortedPlayers.Add(maxPlayer);
            playersList.friends_ranking.Remove(maxPlayer);
        }

        // A new list object is returned, and the caller's object is left with an empty
        // friends_ranking.
        var finalList = new NetworkFriendsPlayersList();
        finalList.friends_ranking = sortedPlayers;

        return finalList;
    }

    /// <summary>
    /// Needs an object named RankingSpineCharacter in the scene; the stored gender is cast to
    /// Globals.GENDER for the helmet.
    /// </summary>
    public void SetSpineSkin()
    {
        if (bestPlayerInRanking != null)
        {
            var spineController = GameObject.Find("RankingSpineCharacter").GetComponent<SpineAttachmentController>();

            spineController.SetHelmet(bestPlayerInRanking.profile.head, (Globals.GENDER)bestPlayerInRanking.gender);
            spineController.SetAttachment(bestPlayerInRanking.profile.torso, SkinParts.TORSO);
            spineController.SetAttachment(bestPlayerInRanking.profile.foot, SkinParts.FOOT);
        }
    }
}
