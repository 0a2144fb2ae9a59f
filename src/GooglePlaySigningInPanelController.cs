using UnityEngine;

public class GooglePlaySigningInPanelController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Do wywołania w skrypcie GooglePlayManager gdy się zakończy próba połączenia do Google Play
    /// </summary>
    public void DestroySigningInPanel()
    {
        // Destroys the whole panel object, so it cannot be shown again later.
        Destroy(gameObject);
    }

}
