/*
 * Swaps the jumper's Spine ski attachments for separate physics objects, so the skis can fly off
 * on their own. The skin id comes from UserPreferences in Awake, or from SetSkisId, and it picks
 * the sprite from SkisContainer. SpawnSkis creates one ski at each foot bone and then clears the
 * skeleton's ski attachments. ResetSkis destroys every spawned ski.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class JumperSkisController : MonoBehaviour
{
  [SerializeField] GameObject skisPrefab;
  SkeletonRenderer skeleton;

  [SerializeField] SkisContainer skisContainer;

  UserPreferences userPreferences;

  [SpineBone()]
  [SerializeField] string leftSkisBoneName = "l_foot";
  [SpineBone()]
  [SerializeField] string rightSkisBoneName = "r_foot";
  string leftSkiAttachment = "c_l_ski";
  string rightSpineAttachment = "c_r_ski";

  List<GameObject> skisObjects = new List<GameObject>();
  /// <summary>
  /// Awake overwrites this value, so 10 only lasts until Awake runs.
  /// </summary>
  int skinId = 10;

  void Awake()
  {
    skeleton = GetComponent<SkeletonRenderer>();
    userPreferences = FindObjectOfType<UserPreferences>();
    skinId = userPreferences.playerData.jumperData.foot;
  }

  [ContextMenu("Spawn Skis")]
  public void SpawnSkis()
  {
    // When the container has no sprite for this id, no skis are spawned and the skeleton keeps its
    // own attachments.
    if(skisContainer.GetSkis(skinId) != null)
    {
      Spine.Bone leftSkisBone = skeleton.skeleton.FindBone(leftSkisBoneName);
      Spine.Bone rightSkisBone = skeleton.skeleton.FindBone(rightSkisBoneName);

      SpawnSkiAtBone(leftSkisBone, skinId);
      SpawnSkiAtBone(rightSkisBone, skinId);

      // Setting the attachments to null hides the skis drawn on the skeleton, so they do not
      // appear twice next to the spawned objects.
      skeleton.skeleton.SetAttachment(leftSkiAttachment, null);
      skeleton.skeleton.SetAttachment(rightSpineAttachment, null);
    }
  }

  public void SetSkisId(bool isLocal, int id = 1)
  {
    if (isLocal)
    {
      // With no preferences object, a local call leaves the current id unchanged.
      if(userPreferences != null)
      {
        skinId = userPreferences.playerData.jumperData.foot;
      }
    } else
    {
      skinId = id;
    }
  }

  private void SpawnSkiAtBone(Spine.Bone bone, int skinId)
  {
    GameObject skisObject = Instantiate(skisPrefab);
    // Bone world coordinates are relative to the skeleton, so they are turned into scene space
    // through this transform and then raised by 0.15.
    skisObject.transform.position = transform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0)) + new Vector3(0, 0.15f, 0);
    skisObject.transform.rotation = bone.GetQuaternion();

    SpriteRenderer spriteRenderer = skisObject.GetOrAddComponent<SpriteRenderer>();
    spriteRenderer.sprite = skisContainer.GetSkis(skinId);

    BoxCollider2D collider = skisObject.GetOrAddComponent<BoxCollider2D>();
    Rigidbody2D rigidbody = skisObject.GetOrAddComponent<Rigidbody2D>();
    // Takes 20% of the jumper's x speed and -10% of its y speed, so a falling jumper throws the
    // skis slightly upward.
    rigidbody.velocity = Vector2.Scale(gameObject.GetComponent<Rigidbody2D>().velocity, new Vector2(0.2f, -0.1f));

    skisObjects.Add(skisObject);
  }

  public void ResetSkis()
  {
    foreach (GameObject skisObject in skisObjects)
    {
      Destroy(skisObject);
    }

    skisObjects.Clear();
  }
}
