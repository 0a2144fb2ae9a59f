/*
 * Marker component whose PolygonCollider2D outline supplies the slope points.
 */
using UnityEngine;

public class Slope : MonoBehaviour {
    
}
