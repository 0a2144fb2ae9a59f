/*
 * Reports game events to Unity Analytics, each as a custom event with one parameter. Every method
 * builds a one-entry dictionary and sends it under a fixed event name. Enum arguments are sent as
 * their member names through ToString.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class UnityAnalyticsListener : IAnalyticsListener
{
    public void OnLevelUp(int characterLevel)
    {
        // Event names and parameter keys are the labels the data is recorded under, so changing
        // one records later events apart from earlier ones.
        string eventName = "Awans poziomu";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Poziom", characterLevel);

        Analytics.CustomEvent(eventName, parameters);
    }

    public void OnHillUnlocked(int hillId)
    {
        string eventName = "Osiagniecie skoczni";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Odblokowany poziom", hillId);

        Analytics.CustomEvent(eventName, parameters);
    }

    public void OnChestBought(LootBoxType boxType)
    {
        string eventName = "Kupno Skrzyni";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The value is the fixed prefix followed by the box type's member name, so both chest
        // events share one value format.
        parameters.Add("Typ", "Skrzynia_" + boxType.ToString());

        Analytics.CustomEvent(eventName, parameters);
    }

    public void OnChestOpened(LootBoxType boxType)
    {
        string eventName = "Otwarcie Skrzyni";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Typ", "Skrzynia_" + boxType.ToString());

        Analytics.CustomEvent(eventName,parameters);
    }

    public void GameModeEvents(AnalyticsController.GameModeEvent eventType)
    {
        string eventName = "Rozgrwyka";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Every game mode event shares this one event name and is told apart only by the Typ
        // value.
        parameters.Add("Typ", eventType.ToString());

        Analytics.CustomEvent(eventName, parameters);
    }

    public void PlayerDevelopementEvents(AnalyticsController.PlayerDevelopementEvent eventType)
    {
        string eventName = "Rozwoj Postaci";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Typ", eventType.ToString());

        Analytics.CustomEvent(eventName, parameters);
    }

    public void PlayerJumpedEvent(AnalyticsController.JumpType jumpType)
    {
        string eventName = "Wybicie";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Typ", jumpType.ToString());

        Analytics.CustomEvent(eventName, parameters);
    }
}
