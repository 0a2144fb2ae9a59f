using UnityEngine;

/// <summary>
/// The slide-in shared by the main menu panels: a panel starts offset by GetMotionValues and moves to
/// its laid-out place while its own PanelMotionTween(float) gets the progress from 0 to 1.
/// </summary>
public static class UnifiedPanelAnimation
{
    private const float motionTime = 0.3f;

    public static Vector3 GetMotionValues()
    {
        return new Vector3(0f, -100f, 0f);
    }

    public static void StartMotion(GameObject panel)
    {
        iTween.ValueTo(panel, iTween.Hash("from", 0f, "to", 1f, "time", motionTime, "easetype", iTween.EaseType.easeOutCubic, "onupdate", "PanelMotionTween"));
    }

    public static Vector3 CalculateMotion(Vector3 from, Vector3 to, float progress)
    {
        return from + (to - from) * progress;
    }
}
