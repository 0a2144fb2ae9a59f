/*
 * Forwards a named purchase to the scene's IAPController, and only logs when no controller exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyIap : MonoBehaviour
{
    public void BuyIapRequest( string iapName )
    {
        var iapController = FindObjectOfType<IAPController>();

        if ( iapController == null ) {
            Debug.Log( "No IAP Controller" );
            return;
        }

        Debug.Log( iapName );
        iapController.BuyProduct(iapName);
    }

}
