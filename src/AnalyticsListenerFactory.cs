/// <summary>
/// Each call returns a new UnityAnalyticsListener.
/// </summary>
public static class AnalyticsListenerFactory
{
    public static IAnalyticsListener Create()
    {
        return new UnityAnalyticsListener();
    }
}
