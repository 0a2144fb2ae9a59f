/*
 * Forwards 2D trigger-enter events from this collider to the JumperController on this object or
 * one of its parents.
 */
using UnityEngine;

public class JumperGroundTrigger : MonoBehaviour
{
  private JumperController jumperController;

  private void Start()
  {
    // GetComponentInParent also searches this object itself, so the controller may sit on the same
    // object.
    jumperController = GetComponentInParent<JumperController>();
  }

  void OnTriggerEnter2D(Collider2D collider)
  {
    jumperController.OnGroundColliderEnter(collider);
  }

  void OnTriggerLeave2D(Collider2D collider) { 
  }
}
