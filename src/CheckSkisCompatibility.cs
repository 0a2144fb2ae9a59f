/*
 * Holds inspector references to a Spine skeleton asset and a skis container; Awake has an empty
 * body.
 */
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;

public class CheckSkisCompatibility : MonoBehaviour
{
    [SerializeField]
    private SkeletonDataAsset playerSkeleton;
    [SerializeField]
    private SkisContainer skisContainter;

    private void Awake()
    {

    }
}
