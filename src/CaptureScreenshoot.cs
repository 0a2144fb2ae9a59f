using UnityEngine;

public static class CaptureScreenshoot
{
    /// <summary>
    /// A screen-sized sprite for the scene-change overlay.
    /// </summary>
    public static Sprite ScreenToSprite()
    {
        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
