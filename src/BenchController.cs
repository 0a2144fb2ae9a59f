/*
 * Forces the bench to depth 0.9 on wake and exposes its inspector-set tilt, which GameController
 * copies onto the jumper.
 */
using UnityEngine;

public class BenchController : MonoBehaviour {

    [SerializeField]
    [Range(-180, 180)]
    protected float benchAngle;
    
    void Awake()
    {
        Vector3 position = transform.position;
        position.z = 0.9f;
        transform.position = position;
    }

    public float getBenchAngle()
    {
        return benchAngle;
    }
}
