using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmoothMove : MonoBehaviour {

    // Make an object move from the current position to some position.
    // @param target        End position of an object.
    // @param accelerate    Smoothness of object movement.
    public IEnumerator Move(Vector2 target, float accelerate) {

        // Lerp factor, grown by accelerate each frame so the object eases in; with accelerate 1000
        // the step is 0.01 per frame.
        float speed = 0;
        accelerate /= 100000.0f;

        while (speed < 0.5f) {
            transform.position = Vector2.Lerp(transform.position, target, speed);
            yield return null;
            speed += accelerate;
        }
        // Steps the factor increment down by 0.01 per frame from accelerate to just above
        // -accelerate, so the motion slows before the final phase.
        for (float negAccelerate = accelerate; negAccelerate > -accelerate; negAccelerate -= 0.01f) {
            speed += negAccelerate;
            transform.position = Vector2.Lerp(transform.position, target, speed);
            yield return null;
        }
        // Final phase shrinks the factor each frame and stops once the local position is within
        // 0.01 of the target.
        while (speed < 1) {
            transform.position = Vector2.Lerp(transform.position, target, speed);
            yield return null;
            if (Vector2.Distance(transform.localPosition, target) < 0.01f) {
                yield break;
            }
            speed += -accelerate;
        }
    }
}
