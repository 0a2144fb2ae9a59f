/*
 * Loads a trail effect by index under a chosen parent, turns on external forces for the particle
 * systems found under this object, and plays the loaded effect. A coroutine then replays it every
 * two seconds until the effect is replaced or removed. The loaded object is the shared state that
 * the play, recolour and destroy methods all act on, so ShowTrails must run before the others do
 * anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDevelopementTrailsController : MonoBehaviour
{
	[SerializeField]
	private Transform particlesTransform;
	private GameObject particlesObject;

	/// <summary>
	/// Clearing first also stops the previous refresh loop, so only one replay coroutine runs at a
	/// time.
	/// </summary>
	public void ShowTrails(int index)
	{
		DestroyCurrentParticles();
		particlesObject = TrailsLoader.LoadTrail(index, particlesTransform);

		var particles = new List<ParticleSystem>();

		// The search runs from this component, not from the loaded object, so it covers every
		// particle system in this object's hierarchy.
		foreach (ParticleSystem item in GetComponentsInChildren<ParticleSystem>())
		{
			particles.Add(item);
		}

		foreach (ParticleSystem item in particles)
		{
			ParticleSystem.ExternalForcesModule externalForces = item.externalForces;
			externalForces.enabled = true;
		}

		PlayParticles();
		StartCoroutine(RefreshTrailsEnumerator());
	}

	IEnumerator RefreshTrailsEnumerator() {
		// The loop has no exit of its own; StopAllCoroutines in DestroyCurrentParticles is the
		// only thing that ends it.
		while (true) {
			yield return new WaitForSeconds(2f);
			PlayParticles();
		}
	}

	private void PlayParticles()
	{
		if (particlesObject != null)
		{
			foreach (ParticleSystem item in particlesObject.GetComponentsInChildren<ParticleSystem>())
			{
				item.Play();
			}
		}
	}

	private void DestroyCurrentParticles()
	{
		if (particlesObject != null)
		{
			Destroy(particlesObject);
		}

		StopAllCoroutines();
	}

	/// <summary>
	/// Start colour only affects newly emitted particles; trail colour is changed only on systems
	/// whose trails module is already enabled.
	/// </summary>
	public void SetTrailsBlack()
	{
		if (particlesObject != null)
		{
			foreach (ParticleSystem item in particlesObject.GetComponentsInChildren<ParticleSystem>())
			{
				var mainModule = item.main;
				mainModule.startColor = Color.black;

				if (item.trails.enabled == true)
				{
					var trailsModule = item.trails;
					trailsModule.colorOverTrail = Color.black;
				}
			}
		}
	}

	public void RemoveTrails()
	{
		DestroyCurrentParticles();
	}
}
