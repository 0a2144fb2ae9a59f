/*
 * Collects arbitrary objects and, when Print is called from OnGUI, draws their ToString text as
 * red 45-point labels stacked down from the top-left.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUILogger
{
    private List<object> messages = new List<object>();
    private GUIStyle style;

    public GUILogger()
    {
        style = new GUIStyle();
        style.normal.textColor = new Color(1, 0, 0);
        style.fontSize = 45;
    }

    public void AddMessage(object message)
    {
        messages.Add(message);
    }

    public void ClearMessages()
    {
        messages.Clear();
    }

    public void Print()
    {
        Vector2 offset = new Vector2(10, 10);
        Vector2 step = new Vector2(0, 45);
        for (int i = 0; i < messages.Count; i++)
        {
            // Each row sits 45 pixels below the previous one, starting at (10,10); the third
            // message (i = 2) draws at y = 100.
            Vector2 currentOffset = offset + step * i;
            Rect rect = new Rect(currentOffset.x, currentOffset.y, 300, 45);
            GUI.Label(rect, messages[i].ToString(), style);
        }
    }
}
