/*
 * Attaches the player's chosen trail particles under this object and keeps them stopped until a
 * jump quality starts them. When the trail resource is missing, a default prefab is used instead.
 * Awake reads the trail id from UserPreferences, and PlayParticles and PauseParticles act on every
 * ParticleSystem in the trail.
 */
using Spine.Unity;
using UnityEngine;

public class JumperTrail : MonoBehaviour {

    [SerializeField] private GameObject defaultJumpQualityParticles;

    GameObject particlesObject;

	// Use this for initialization
	void Awake () {
        var pref = FindObjectOfType<UserPreferences>();

        if (pref != null)
        {
            CreateTrail(pref.playerData.jumperData.trail);
        }
	}

    private void CreateTrail(int trail)
    {
        if (particlesObject != null)
        {
            Destroy(particlesObject);
        }

        particlesObject = TrailsLoader.LoadTrail(trail, transform);

        if (particlesObject == null && defaultJumpQualityParticles != null)
        {
            particlesObject = Instantiate(defaultJumpQualityParticles, transform);
        }  
        
        if (particlesObject != null)
        {
            PauseParticles();
        }
    }

    public void PlayParticles(float quality)
    {
        if (particlesObject != null)
        {
            //map from 0.5f to 1f to 0.3f to 1f
            quality =  Mathf.Max(0.3f, (Mathf.Clamp(quality, 0.5f, 1f) - 0.5f) / 0.5f);

            var particles = particlesObject.GetComponentsInChildren<ParticleSystem>();
         
            foreach (var particle in particles)
            {
                var emission = particle.emission;
                // Scales each system's current emission multiplier by the factor.
                emission.rateOverTimeMultiplier *= quality;                
                particle.Play();
            }
        }
    }

    public void PauseParticles()
    {
        if (particlesObject != null)
        {
            var particles = particlesObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                particle.Stop();
            }
        }
    }
}
