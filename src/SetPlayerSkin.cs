using UnityEngine;

/**
    Creates player skin game object, using current skin
 */
public class SetPlayerSkin : MonoBehaviour
{
    private SpineAttachmentController spine;

    /// <summary>
    /// Needs a SpineAttachmentController on the same GameObject. The skin is applied once, at
    /// Start.
    /// </summary>
    private void Start()
    {
        spine = GetComponent<SpineAttachmentController>();
        spine.SetCurrentPlayerSkin();
    }
}
