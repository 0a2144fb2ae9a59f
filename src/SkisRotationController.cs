/*
 * Tilts the left ski bone of a Spine skeleton against the jumper's z rotation while flying, and
 * holds the right foot at a fixed rotation. Update caches the rotation each frame.
 * startSkisRotaion and stopSkisRotation add and remove UpdateFootsRotation on the skeleton's
 * UpdateLocal callback, so Start must have run before they are called.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class SkisRotationController : MonoBehaviour {
    protected JumperController _jumperController;
    protected SkeletonAnimation  _skeletonAnimation;
    [SpineBone]
    [SerializeField]
    protected string leftFootName;
    [SpineBone]
    [SerializeField]
    protected string rightFootName;
    protected Vector3 _jumperRotation; 
    private Bone _leftFoot;
    private Bone _rightFoot;
    private float leftFootRotation;
    public float orginalRotationOffset;
    private float rotationRatio=1;
    public float targetRightRotation;
    public float minimalOrginalRotationOffset = -30;
    public float maximalOrginalRotationOffset = 28;

    void Start () {
        _jumperController = GetComponent<JumperController>();
        _skeletonAnimation = GetComponent<SkeletonAnimation>();
        _jumperRotation = _jumperController.transform.rotation.eulerAngles;
        _leftFoot = _skeletonAnimation.skeleton.FindBone(leftFootName);
        _rightFoot = _skeletonAnimation.skeleton.FindBone(rightFootName);
        leftFootRotation = _leftFoot.rotation;
    }
    private void Update()
    {
        _jumperRotation = _jumperController.transform.rotation.eulerAngles;
     }
    void UpdateFootsRotation(ISkeletonAnimation animated)
    {        
        if (!_jumperController.IsFlying())
        {
            return;        
        }
        UpdateLeftFoot();
        // Recomputes world transforms so the new bone rotations apply this frame.
        _skeletonAnimation.skeleton.UpdateWorldTransform();

    }

    private void UpdateLeftFoot()
    {
        var target = _leftFoot.WorldToLocalRotation(_leftFoot.rotation) ;
        // The foot angle follows the jumper tilt, held within target+minimal to target+maximal
        // offset around the bone's own local rotation.
        var limit = Mathf.Clamp(orginalRotationOffset + target - rotaionClamped(), target+minimalOrginalRotationOffset, target+maximalOrginalRotationOffset);
        // Moves a fraction of deltaTime × 2 toward the limit each frame, about 3% at 60 fps, which
        // smooths the motion.
        leftFootRotation = Mathf.Lerp(leftFootRotation, limit, Time.deltaTime * 2);
        _leftFoot.rotation = leftFootRotation;
        _rightFoot.rotation = targetRightRotation;

    }

    private float rotaionClamped() { 
        // Turns the 0..360 euler angle into a signed one, so 350 becomes -10 when rotationRatio is
        // 1.
        if(_jumperRotation.z  < 180)
        {
            return _jumperRotation.z *rotationRatio;

        }
        return  rotationRatio * _jumperRotation.z - 360;
    }
   public void stopSkisRotation()
    {
        _skeletonAnimation.UpdateLocal -= UpdateFootsRotation;
    }
    public void startSkisRotaion()
    {
        _skeletonAnimation.UpdateLocal += UpdateFootsRotation;
    }
}
