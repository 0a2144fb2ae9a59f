/*
 * Draws the jumper's shadow on the inrun and slope layers as a separate sprite object, which is
 * created in Awake and not parented to the jumper. Update hides it by setting alpha to 0 while
 * control is lost, and otherwise places it from raycasts. When the jumper counts as grounded, it
 * casts straight down along the jumper's own down axis. In the air, it casts along a fixed slanted
 * direction and also tilts and scales the shadow using two extra rays. Its transparency follows
 * the distance to the surface.
 */
using UnityEngine;

public class JumperShadowController : MonoBehaviour
{
  int layerMask;
  float maxCastShadowDistance = 20f;
  string spriteName = "SJC_Skoczek_Cien";
  GameObject shadow;
  SpriteRenderer shadowRenderer;

  float maxAlpha = 0.1f;
  /// <summary>
  /// maxAlpha is below minAlpha, so alphaDiffrence is -0.15. Alpha then runs from 0.25 at zero
  /// distance down to 0.1 at the 20-unit cast limit.
  /// </summary>
  float minAlpha = 0.25f;
  float alphaDiffrence;
  Vector2 onAirDirection = new Vector2(-0.1f, -1f);
  Vector2 shadowOffset = new Vector2(0.15f, 0f);
  JumperController jumperController;

  Vector3 rightRayOffset = new Vector3(1.4f, 0.2f, 0f);
  Vector3 leftRayOffset = new Vector3(-0.85f, 0.2f, 0f);

  void Awake()
  {
    layerMask = LayerMask.GetMask("Najazd", "Stok");
    alphaDiffrence = maxAlpha - minAlpha;

    jumperController = GetComponent<JumperController>();
    CreateShadow();
  }

  void Start()
  {
    SetShadowPosition();
  }

    void CreateShadow() {
      shadow = new GameObject("JumperShadow");
      shadowRenderer = shadow.AddComponent<SpriteRenderer>();
      shadowRenderer.sprite = Resources.Load<Sprite>(spriteName);
    }

    void Update() {
      if (jumperController.jumperState == JumperState.OnControllLost)
      {
        // Once alpha is 0 it stays hidden. Only a later call to SetShadowPosition, in a state
        // other than lost control, writes the alpha again.
        if (shadowRenderer.color.a != 0)
        {
          Color color = shadowRenderer.color;
          color.a = 0;
          shadowRenderer.color = color;
        }
      } else
      {
        SetShadowPosition();
      }
    }

    void SetShadowPosition() {
      Vector2 shadowPos = new Vector2();
      Vector3 rayPos = new Vector3();
      Vector3 rayPos2 = new Vector3();

      RaycastHit2D hit = new RaycastHit2D();
      RaycastHit2D hit2 = new RaycastHit2D();
      RaycastHit2D hit3 = new RaycastHit2D();

      Vector3 direction;

      if(!isJumperGrounded()) {
        direction = new Vector2(-0.5f, -1f);

        // These offsets are added in world space without the jumper's rotation.
        rayPos = transform.position + rightRayOffset;
        rayPos2 = transform.position + leftRayOffset;

        hit2 = Physics2D.Raycast(rayPos, direction, maxCastShadowDistance, layerMask);
        hit3 = Physics2D.Raycast(rayPos2, direction, maxCastShadowDistance, layerMask);
        
        hit = Physics2D.Raycast(transform.position, direction, maxCastShadowDistance, layerMask);

        if (hit.collider == null)
        {
          // With no surface in range, the shadow keeps its previous position, angle and alpha.
          return;
        }
        shadowPos = hit.point;
      } else
      {
        hit = Physics2D.Raycast(transform.position, transform.TransformDirection(Vector2.down), maxCastShadowDistance, layerMask);

        if (hit.collider == null)
        {
          return;
        }
        shadowPos = hit.point;
      }

      float distance = Vector2.Distance(transform.position, shadowPos);

      shadow.transform.position = shadowPos + shadowOffset;
      Color shadowColor = shadowRenderer.color;
      float factor = distance / maxCastShadowDistance;
      shadowColor.a = minAlpha +  alphaDiffrence * factor;
      shadowRenderer.color = shadowColor;

      if (!isJumperGrounded())
      {
        if (hit2.collider != null && hit3.collider != null)
        {
          float distanceFront = Vector2.Distance(rayPos, hit2.point);
          float distanceRear = Vector2.Distance(rayPos2, hit3.point);

          // Height differences count at 70% when the tilt of the shadow is worked out from the two
          // hit points.
          float yDistance = Mathf.Abs(hit2.point.y - hit3.point.y) * 0.7f;
          float xDistance = Mathf.Abs(hit2.point.x - hit3.point.x);
          Vector3 shadowAngles = shadow.transform.eulerAngles;
          shadowAngles.z = -Mathf.Rad2Deg * Mathf.Tan(yDistance / xDistance);
          shadow.transform.eulerAngles = shadowAngles;

          // The shadow shrinks as the average front and rear ray length grows, clamped to 0.4 to
          // 1. An average of 2 gives 1, 12 gives 0.5, and 20 gives 0.4 after clamping.
          float factor2 = Mathf.Min(Mathf.Max((maxCastShadowDistance + 2f - (distanceFront + distanceRear)/2f)/ maxCastShadowDistance, 0.4f), 1);
          shadow.transform.localScale = new Vector3(factor2, factor2 , factor2);
        }
      }
      else
      {
        // On the ground the shadow simply copies the jumper's rotation and keeps its last scale.
        shadow.transform.eulerAngles = transform.eulerAngles;
      }

      // Fixes the shadow's depth at 0.95, whatever the hit points give.
      shadow.transform.position = new Vector3(shadow.transform.position.x, shadow.transform.position.y, 0.95f);
    }

    /// <summary>
    /// The start beam, inrun and landed states count as grounded. Every other state takes the
    /// airborne branch.
    /// </summary>
    protected bool isJumperGrounded()
    {
      if (jumperController.jumperState == JumperState.OnInroad
        || jumperController.jumperState == JumperState.Landed
        || jumperController.jumperState == JumperState.OnStartBeam
      )
      {
        return true;
      }

      return false;
    }

}
