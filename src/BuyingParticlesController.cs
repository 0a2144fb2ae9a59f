/*
 * Plays the purchase particles. An elite item starts the epic fireworks and the sparks shower
 * together, and any other item starts only the normal fireworks.
 */
using UnityEngine;

public class BuyingParticlesController : MonoBehaviour
{
    public ParticleSystem normalItemFireworks;
    public ParticleSystem epicItemFireworks;
    public ParticleSystem epicItemSparksShower;

    public void PlayParticlesOnItemBuy(bool isItemElite)
    {
        if (isItemElite)
        {
            epicItemFireworks.Play();
            epicItemSparksShower.Play();
        }
        else
        {
            normalItemFireworks.Play();
        }
    }
}
