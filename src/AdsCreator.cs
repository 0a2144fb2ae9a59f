/*
 * Turns ad data into a scene object by loading a Resources prefab, instantiating it and attaching
 * a FullScreenAd that receives the data.
 */
using UnityEngine;

public class AdsCreator
{
    public static void CreateAdFromJson(AdJson adJson)
    {
        // Show types other than FullScreen create nothing.
        switch(adJson.ShowType)
        {
            case AdShowType.FullScreen:
                CreateFullScreenAd(adJson);
                break;
        }
    }

    private static void CreateFullScreenAd(AdJson adJson)
    {
        var prefab = Resources.Load<GameObject>("UI_FullScreenAd");
        var adGameObject = GameObject.Instantiate<GameObject>(prefab);
        adGameObject.name = "UI_FullScreenAd";
        var fullScreenAd = adGameObject.AddComponent<FullScreenAd>();
        fullScreenAd.SetAdJson(adJson);

    }
}
