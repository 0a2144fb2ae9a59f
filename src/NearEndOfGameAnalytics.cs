/*
 * Sends an analytics event when specific levels are finished: level 129 triggers the
 * first-level-in-last-world event and level 134 the last-level one. OnLevelFinished stores the id
 * in a field that the event builders read, so that field must be set before they run. Each event
 * is a JSON object with a single "event" string field, posted through the
 * LittleHttpNetworkRequester instance; no response is read here.
 */
using UnityEngine;

public class NearEndOfGameAnalytics : MonoBehaviour
{
    private const string firstLevelInLastWorldEventName = "first_level_last_world";
    private const string lastLevelInLastWorldEventName = "last_level_last_world";

    private int levelId;
    private string gameName = "ski_jump_challenge";

    private string address = "http://analytics.example/EventsLogger/EventsLogger.php";

    public void OnLevelFinished(int levelId)
    {
        this.levelId = levelId;
        // The two checks are independent, but they test different ids, so one call sends at most
        // one event.
        if (IsLevelFirstInLastWorld())
        {
            this.SendEvent(CreateFirstLevelInLastWorldEventData());
        }
        if (IsLevelLastInLastWorlds())
        {
            this.SendEvent(CreateLastLevelInLastWorldsEventData());
        }
    }

    private string CreateFirstLevelInLastWorldEventData()
    {
        JSONObject eventObject = JSONObject.Create();

        string languageString = LanguageController.instance.userLanguageString;
        string eventName = firstLevelInLastWorldEventName;
        string levelString = levelId.ToString();
        // With language "en" and level 129, this gives
        // "ski_jump_challenge_en-first_level_last_world-129": an underscore before the language
        // and hyphens after it.
        string eventString = gameName + "_" + languageString + "-" + eventName + "-" + levelString;
        eventObject.AddField("event", eventString);
        return eventObject.ToString();
    }

    private string CreateLastLevelInLastWorldsEventData()
    {
        JSONObject eventObject = JSONObject.Create();

        string languageString = LanguageController.instance.userLanguageString;
        string eventName = lastLevelInLastWorldEventName;
        string levelString = levelId.ToString();
        string eventString = gameName + "_" + languageString + "-" + eventName + "-" + levelString;
        eventObject.AddField("event", eventString);
        return eventObject.ToString();
    }

    private void SendEvent(string dataJson)
    {
        LittleRequester.LittleRequest littleRequest = new LittleRequester.LittleRequest();
        littleRequest.address = address;
        littleRequest.data = dataJson;
        LittleRequester.LittleHttpNetworkRequester.instance.SendRequest(littleRequest);
    }

    private bool IsLevelFirstInLastWorld()
    {
        if(levelId == 129)
        {
            return true;
        }
        return false;
    }

    private bool IsLevelLastInLastWorlds()
    {
        if(levelId == 134)
        {
            return true;
        }
        return false;
    }
}
