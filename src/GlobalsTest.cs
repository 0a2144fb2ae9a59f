using UnityEngine;

/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class GlobalsTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
}
