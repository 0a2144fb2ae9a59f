// Stand-in for spine-unity's SkeletonRenderer, SkeletonAnimation, SkeletonGraphic and SkeletonDataAsset (plain: no mesh; the state advances each Update).
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Spine.Unity
{
	public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

	public interface ISkeletonAnimation
	{
		event UpdateBonesDelegate UpdateLocal;
	}

	public class SkeletonRenderer : MonoBehaviour
	{
		// Kept outside the fields, so an Instantiate clone gets its own skeleton as Unity's Awake would build it.
		static readonly ConditionalWeakTable<SkeletonRenderer, Skeleton> skeletons = new ConditionalWeakTable<SkeletonRenderer, Skeleton>();

		public Skeleton skeleton => skeletons.GetValue(this, _ => new Skeleton());
	}

	public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
	{
		static readonly ConditionalWeakTable<SkeletonAnimation, AnimationState> states = new ConditionalWeakTable<SkeletonAnimation, AnimationState>();

		public float timeScale = 1f;
		// The Inspector's starting animation: a prefab plays it on track 0 from the start.
		public string AnimationName;
		public bool loop;

		public event UpdateBonesDelegate UpdateLocal;

		public AnimationState state => states.GetValue(this, _ =>
		{
			var s = new AnimationState();
			if (!string.IsNullOrEmpty(AnimationName)) s.SetAnimation(0, AnimationName, loop);
			return s;
		});
		public AnimationState AnimationState => state;

		void Update()
		{
			state.Update(Time.deltaTime * timeScale);
			UpdateLocal?.Invoke(this);
		}
	}

	public class SkeletonGraphic : MonoBehaviour
	{
		static readonly ConditionalWeakTable<SkeletonGraphic, AnimationState> states = new ConditionalWeakTable<SkeletonGraphic, AnimationState>();

		public Color color = Color.white;

		public AnimationState AnimationState => states.GetValue(this, _ => new AnimationState());

		void Update()
		{
			AnimationState.Update(Time.deltaTime);
		}
	}

	public class SkeletonDataAsset : ScriptableObject { }

	public static class SkeletonExtensions
	{
		public static void SetColor(this Slot slot, Color color)
		{
			slot.R = color.r;
			slot.G = color.g;
			slot.B = color.b;
			slot.A = color.a;
		}

		public static Quaternion GetQuaternion(this Bone bone) => Quaternion.Euler(0f, 0f, bone.rotation);
	}
}
