/*
 * Replaces the built-in rigidbody motion while the jumper is on the inrun (layer "Najazd") and
 * after landing on the slope (layer "Stok"), based on the state held in JumperController. Update
 * keeps the body on the ground surface for the current state. FixedUpdate adds slope acceleration
 * on the inrun, and after landing it drives the jumper toward the "Crowd" object. It then stops
 * there and calls the controller's OnCrowdReach. The crowd position is captured once in Start, so
 * moving the crowd later has no effect.
 */
using UnityEngine;

public class JumperPhysicOverride : MonoBehaviour
{
  private Rigidbody2D rgBody;
  private Collider2D collier;
  private JumperController controller;
  private int slopeMask;
  private int skiHillMask;
  [SerializeField] [Range(0f, 2f)] public float physicsScale = 0.9f;

  private GameObject crowd;
  private Transform crowdTransform;
  private Vector3 crowdPosition;
  float rayLenght = 20f;
  float slowingDistance = 20f;
  /// <summary>
  /// Only the x component is read, as the speed limit while riding toward the crowd.
  /// </summary>
  Vector2 maxVelocity = new Vector2(45f, 0);
  /// <summary>
  /// Carries the speed from the last fast frame into the slowing zone, which scales it down.
  /// </summary>
  Vector2 lastFrameVelocity = new Vector2(45f, 0);

  float minDistanceStartZoomInCamera = 50.0f;

  void Start()
  {
    rgBody = GetComponent<Rigidbody2D>();
    collier = GetComponent<Collider2D>();
    controller = GetComponent<JumperController>();
    skiHillMask = LayerMask.GetMask("Najazd");
    slopeMask = LayerMask.GetMask("Stok");

    crowd = GameObject.Find("Crowd");

    if (crowd != null)
    {
      crowdTransform = crowd.transform;
      crowdPosition = crowdTransform.position;
    }
  }

  void Update()
  {
    // A default hit has a null collider, so in any other state no snapping happens below.
    RaycastHit2D groundHit = new RaycastHit2D();

    if (controller.jumperState == JumperState.OnInroad)
    {
      groundHit = Physics2D.Raycast(transform.position, transform.TransformDirection(Vector2.down), rayLenght, skiHillMask);
    }

    if (controller.jumperState == JumperState.Landed)
    {
      groundHit = Physics2D.Raycast(transform.position, transform.TransformDirection(Vector2.down), rayLenght, slopeMask);
    }

    if (groundHit.collider != null)
    {
      // Because t is small, the result lands close to the hit point. At a deltaTime of 0.02, t is
      // 0.01, giving the ground point plus 1% of the offset back toward the current position.
      transform.position = Vector2.LerpUnclamped(groundHit.point, new Vector2(transform.position.x, transform.position.y), Time.deltaTime * 0.5f);
    }
  }

  void FixedUpdate()
  {
    // Nothing is overridden before the run starts or once control is lost, so the rigidbody
    // behaves normally then.
    if (!controller.SkiStarted() || controller.ControllLost())
    {
      return;
    }

    if (controller.jumperState == JumperState.OnInroad)
    {
      OverrideJumperPhysics();
    }

    if (controller.jumperState == JumperState.Landed)
    {
      OverridePhysicsOnRideToCrowd();
    }
  }

  protected void OverrideJumperPhysics()
  {
    RaycastHit2D groundHit = Physics2D.Raycast(transform.position, transform.TransformDirection(Vector2.down), rayLenght, skiHillMask);

    // With no inrun surface below, the jumper gets twice the normal gravity added for this step.
    if (groundHit.collider == null)
    {
      rgBody.velocity += 2 * Physics2D.gravity * Time.deltaTime;
      return;
    }

    // FX(t)
    float jumperToSledangle = Mathf.Deg2Rad * transform.eulerAngles.z;
    // Gravity y is negative, so the force and its parts carry that sign. With a z angle of 330°,
    // sin is -0.5 and gx comes out positive (+4.9 per unit of mass). Below, with friction 0.1 and
    // scale 0.9, that adds about 3.1 units/s per second to the x speed.
    float gravityForce = rgBody.mass * Physics2D.gravity.y;

    float sin = Mathf.Sin(jumperToSledangle);
    float cos = Mathf.Cos(jumperToSledangle);

    float gx = gravityForce * sin;
    float gn = gravityForce * cos;

    float frictionForce = gn * collier.friction;
    float force = (gx - frictionForce);
    // Dividing by mass again gives an acceleration, which is damped by physicsScale times 0.6 and
    // applied to the x velocity only.
    float forceVelocity = (physicsScale * 0.6f) * (force / rgBody.mass) * Time.deltaTime;

    rgBody.velocity += new Vector2(forceVelocity, 0);
  }

  protected void DetectZoomInCameraAndEmotions(float distanceX)
  {
    // Runs on every physics step inside 50 units, searching the scene for the camera each time.
    if (distanceX <= minDistanceStartZoomInCamera)
    {
      CameraController cameraController = FindObjectOfType<CameraController>();
      if (cameraController != null)
      {
        cameraController.SetPlayerZoomInPlayerAnimation();
      }
    }
  }

  protected void OverridePhysicsOnRideToCrowd()
  {
    if(crowd == null)
    {
      Debug.Log("No crowd");
      OnCrowdReached();
      return;
    }

    Vector3 position = transform.position;
    float distanceX = crowdPosition.x - position.x;

    DetectZoomInCameraAndEmotions(distanceX);

    // This also covers positions past the crowd, where distanceX is negative.
    if (distanceX < 0.5f)
    {
      OnCrowdReached();
      return;
    }

    float absDistance = Mathf.Abs(distanceX);

    if (absDistance > slowingDistance)
    {
      Vector2 vel = rgBody.velocity;
      vel.x += Time.deltaTime * 5;
      // Gains 5 units/s per second, capped at a total speed of 45.
      rgBody.velocity = Vector2.ClampMagnitude(vel, maxVelocity.x);

      lastFrameVelocity = rgBody.velocity;
      return;
    }

    // Slows down linearly from the saved speed. At 10 units out of the 20-unit zone, the jumper
    // moves at half that speed.
    this.rgBody.velocity = lastFrameVelocity * (absDistance / slowingDistance);
  }

  protected void OnCrowdReached()
  {
    rgBody.velocity = Vector2.zero;
    controller.OnCrowdReach();
  }

  private void OnDrawGizmosSelected()
  {
    Gizmos.DrawWireCube(transform.position, new Vector2(0.5f, 0.5f));
  }
}
