using UnityEngine;

/// <summary>
/// Script which allows Sprites to fit into height of the cameras - keeps size ratios of the sprites.
/// Sprite will completely cover camera rect.
/// </summary>
public class ResizeToScreenSize : MonoBehaviour
{

    private void Awake()
    {
        ResizeSpriteToScreen();
    }

    [ContextMenu("Resize")]
    void ResizeSpriteToScreen() {

        var sr = GetComponent<SpriteRenderer>();
        // Nothing happens without a SpriteRenderer. A missing sprite or main camera throws.
        if (sr == null) return;

        transform.localScale = new Vector3(1, 1, 1);

        var width = sr.sprite.bounds.size.x;
        var height = sr.sprite.bounds.size.y;

        var worldScreenHeight = Camera.main.orthographicSize * 2.0f;
        var worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;


        // Max picks the larger factor so the sprite covers both axes and crops the other. With a
        // 10x17.78 view (16:9) and a 10x10 sprite, the scale is 1.778.
        var scale = Mathf.Max(worldScreenWidth / width, worldScreenHeight / height);

        transform.localScale = new Vector3(scale, scale, 1f);
    }

}
