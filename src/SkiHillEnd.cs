/*
 * Marker component; its position is the origin for slope distances.
 */
using UnityEngine;

public class SkiHillEnd : MonoBehaviour {
    
}
