/*
 * Attaches the summary-screen controller that matches the game type, then removes itself. On Awake
 * it reads the shared GameInfo from the Globals object and hands it to CreateObject, which adds
 * one controller subclass per GameType to this GameObject, calls Init with the game info and
 * destroys the factory component. MockupData builds a hot-seat game with a hundred bot scores,
 * creates the controller the same way, waits one frame and then fades in and shows the summary
 * with that list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummaryScreenInGameFactory : MonoBehaviour
{
    private void Awake() 
    {
        GameInfo info = FindObjectOfType<Globals>().gameInfo;
        CreateObject(info, gameObject);
    }
    
    private IEnumerator MockupData()
    {
        List<PlayerScore> playersList = new List<PlayerScore>();
        List<string> names = new List<string>();

        for (int i = 1; i <= 100; i++) 
        {
            string name = "player_" + i ;
            string avatar = "shop_helmet_3_male";
            BotScore score = new BotScore(
                -i,
                name,
                avatar, null, null
            );
            
            // Positions run 1 to 100 in list order, matching the loop counter.
            score.position = i;

            playersList.Add(score);
            names.Add(name);
        }
        
        List<string> hills = new List<string>()
        {
          "2",  
          "5",  
        };

        List<string> players = new List<string>()
        {
            "player_10"
        };

        GameInfo info = new GameInfo(
            GameType.HOTSEAT,
            hills,
            players,
            false
        );
        
        info.generateBotData();

        CreateObject(info, gameObject);

        yield return new WaitForEndOfFrame();

        FindObjectOfType<SummaryScreenInGameController>().FadeIn();

        FindObjectOfType<SummaryScreenInGameController>().Show(
            playersList,
            string.Empty,
            40,
            RoundType.ELIMINATIONS,
            15
        );
    }

    private void CreateObject(GameInfo gameInfo, GameObject attachToGameObject)
    {
        SummaryScreenInGameController controller = null;

        // A game type with no case here leaves controller null, so nothing is added or initialised
        // and only the factory is removed.
        switch (gameInfo.gameType) 
        {
            case GameType.SINGLEPLAYER :
                controller = attachToGameObject.AddComponent<SummaryScreenInGameControllerSinglePlayer>();
            break;

            case GameType.HOTSEAT:
                controller = attachToGameObject.AddComponent<SummaryScreenInGameControllerHotSeat>();
            break;

            case GameType.TOURNAMENT :
                controller = attachToGameObject.AddComponent<SummaryScreenInGameControllerTournament>();
            break;

            case GameType.FAST_GAME :
                controller = attachToGameObject.AddComponent<SummaryScreenInGameControllerFastGame>();
            break;

            case GameType.FRIENDS_GAME :
                controller = attachToGameObject.AddComponent<SummaryScreenInGameControllerFriendsGame>();
            break;
            
            case GameType.ONLINE_TOURNAMENT :
                controller = attachToGameObject.AddComponent<SummaryScreenInGameControllerOnlineTournament>();
            break;
        }

        if (controller != null) 
        {
            // Init is called right after AddComponent, so the controller's Awake has already run
            // but its Start has not.
            controller.Init(gameInfo);
        }

        // Removes the factory from its own GameObject, which is the same object passed as
        // attachToGameObject by both callers; Unity defers the removal to the end of the frame.
        Destroy(gameObject.GetComponent<SummaryScreenInGameFactory>());
    }
}
