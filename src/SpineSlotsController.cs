/*
 * Cycles skins 1 and 2 through the helmet, torso and foot on the attached
 * SpineAttachmentController, switching every half second.
 */
using Spine.Unity;
using Spine.Unity.Examples;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpineAttachmentController))]
public class SpineSlotsController : MonoBehaviour
{
    #region PRIVATE_FIELDS
    SpineAttachmentController attachmentsController;
    #endregion PRIVATE_FIELDS

    #region UNITY_CALLBACKS
    void Awake()
    {
        this.attachmentsController = GetComponent<SpineAttachmentController>();
    }

    /// <summary>
    /// Start runs as a coroutine that loops forever: six changes half a second apart, so one full
    /// cycle takes three seconds. It ends only when the GameObject is deactivated or destroyed.
    /// </summary>
    IEnumerator Start()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.5f);

            // Skin 1 maps to the attachment folder "01/" through GenerateOffset.
            this.attachmentsController.SetAttachment(1, SkinParts.HELMET);

            yield return new WaitForSeconds(0.5f);

            this.attachmentsController.SetAttachment(2, SkinParts.HELMET);

            yield return new WaitForSeconds(0.5f);

            this.attachmentsController.SetAttachment(1, SkinParts.TORSO);

            yield return new WaitForSeconds(0.5f);

            this.attachmentsController.SetAttachment(2, SkinParts.TORSO);

            yield return new WaitForSeconds(0.5f);

            this.attachmentsController.SetAttachment(1, SkinParts.FOOT);

            yield return new WaitForSeconds(0.5f);

            this.attachmentsController.SetAttachment(2, SkinParts.FOOT);
        }
    }
    #endregion UNITY_CALLBACKS
}
