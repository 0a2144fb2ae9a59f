/*
 * Spins its Image around the forward axis at rotationSpeed degrees per second while Enabled;
 * setting Enabled also shows or hides the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FbLoadingIndicator : MonoBehaviour
{
    private bool _enabled;

    public float rotationSpeed = 45f;

    public bool Enabled
    {
        get { return _enabled; }
        set
        {
            _enabled        = value;
            GetComponent<Image>().enabled = _enabled;
        }
    }

    private void Update()
    {
        if (Enabled)
        {
            transform.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime);
        }
    }    
}
