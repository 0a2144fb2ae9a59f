// Stand-in for spine-unity's SkeletonRagdoll2D (plain: Apply makes a root Rigidbody2D, Remove drops it, SmoothMix waits its duration).
using System.Collections;
using UnityEngine;

namespace Spine.Unity.Modules
{
	public class SkeletonRagdoll2D : MonoBehaviour
	{
		public Rigidbody2D RootRigidbody { get; private set; }
		public bool IsActive { get; private set; }

		public void Apply()
		{
			RootRigidbody = new GameObject("RagdollRoot").AddComponent<Rigidbody2D>();
			IsActive = true;
		}

		public void SetSkeletonPosition(Vector3 worldPosition)
		{
			transform.position = worldPosition;
		}

		public Coroutine SmoothMix(float target, float duration) => StartCoroutine(Wait(duration));

		IEnumerator Wait(float duration)
		{
			yield return new WaitForSeconds(duration);
		}

		public void Remove()
		{
			Destroy(RootRigidbody.gameObject);
			RootRigidbody = null;
			IsActive = false;
		}
	}
}
