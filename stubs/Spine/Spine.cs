// Stand-in for the Spine runtime (Spine, Spine.Unity), a renderer: a plain stand-in; nothing is played or drawn.

namespace Spine
{
	public class AnimationState
	{
		public void SetAnimation(int trackIndex, string animationName, bool loop) { }

		public void AddAnimation(int trackIndex, string animationName, bool loop, float delay) { }
	}
}

namespace Spine.Unity
{
	public class SkeletonRenderer : UnityEngine.MonoBehaviour { }

	public class SkeletonAnimation : SkeletonRenderer
	{
		public float timeScale = 1f;
		readonly AnimationState animationState = new AnimationState();

		public AnimationState state { get { return animationState; } }
	}
}
