/*
 * Tilts the jumper to follow the surface below on the "Najazd" and "Stok" layers. Each frame it
 * casts a ray down from a point ahead of the body and one behind it, both in local space. It turns
 * the z angle by the difference of the arctangents of the two ray lengths.
 */
using UnityEngine;

public class JumperRotationController : MonoBehaviour
{
  int layerMask;
  Vector3 rightRayOffset = new Vector3(1.4f, 0.2f, 0f);
  Vector3 leftRayOffset = new Vector3(-0.85f, 0.2f, 0f);
  float maxRayLenght = 200f;

  void Awake()
  {
    layerMask = LayerMask.GetMask("Najazd", "Stok");
  }

  void Update()
  {
    Vector3 direction = transform.TransformDirection(Vector2.down);
    Vector3 transformedRightRayOffset = transform.TransformPoint(rightRayOffset);
    Vector3 transformedLeftRayOffset = transform.TransformPoint(leftRayOffset);

    RaycastHit2D rightRayHit = Physics2D.Raycast(transformedRightRayOffset, direction, maxRayLenght, layerMask);
    RaycastHit2D leftRayHit = Physics2D.Raycast(transformedLeftRayOffset, direction, maxRayLenght, layerMask);

    // If either ray misses, the angle snaps straight to 0.
    if (rightRayHit.collider != null && leftRayHit.collider != null)
    {
      Vector2 leftRayPoint = rightRayHit.point;
      Vector3 rightRayPoint = leftRayHit.point;

      float rightDistance = Vector2.Distance(transformedRightRayOffset, leftRayPoint);
      float leftDistance = Vector2.Distance(transformedLeftRayOffset, rightRayPoint);

      float rad1 = Mathf.Atan(rightDistance);
      float rad2 = Mathf.Atan(leftDistance);

      // Example: distances of 1 and 2 give atan values of 0.785 and 1.107, so the factor is
      // -0.161. That raises z by about 46 degrees per second.
      float rotationFactor = 0.5f * (rad1 - rad2);

      // Differences under 0.01 radians are ignored, so the jumper does not jitter on an even
      // surface.
      if (Mathf.Abs(rotationFactor) > 0.01)
      {
        Vector3 eulerAngle = transform.eulerAngles;
        eulerAngle.z = eulerAngle.z - Mathf.Rad2Deg * rotationFactor * 5 * Time.deltaTime;
        transform.eulerAngles = eulerAngle;
      }
    } else
    {
      Vector3 eulerAngle = transform.eulerAngles;
      eulerAngle.z = 0;
      transform.eulerAngles = eulerAngle;
    }
  }

}
