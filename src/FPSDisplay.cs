/*
 * Shows a smoothed frame time and frame rate in the top-left corner, coloured by speed. Update
 * folds each unscaled frame time into a running average, and OnGUI draws it with a style sized
 * from the screen height in Start.
 */
using UnityEngine;


public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    Rect rect;
    GUIStyle style;

    Color greenColor;
    Color yellowColor;
    Color orangeColor;
    Color redColor;


    void Start()
    {
        style = new GUIStyle();
        int w = Screen.width, h = Screen.height;

        // Integer division: a 1080-pixel-high screen gives a 21-pixel label rect and a 64-point
        // font.
        rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 6 / 100;

        greenColor = Color.green;
        yellowColor = new Color(.949f, 1f, 0f);
        orangeColor = new Color(1f, .647f, 0f);
        redColor = Color.red;
    }

    void Update()
    {
        // Exponential moving average moving 10% toward each new value; 0.02 followed by a 0.03
        // frame gives 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

        // 60 fps or more is green, 50 up to 60 yellow, 30 up to 50 orange, below 30 red; a 20 ms
        // average gives 50 fps and yellow.
        if (fps >= 60)
        {
            style.normal.textColor = greenColor;
        }
        else if (fps >= 50)
        {
            style.normal.textColor = yellowColor;
        }
        else if (fps >= 30)
        {
            style.normal.textColor = orangeColor;
        }
        else
        {
            style.normal.textColor = redColor;
        }
        GUI.Label(rect, text, style);
    }
}
