// Stand-in for the Spine runtime (Spine, Spine.Unity), a renderer: a plain stand-in that only records each track's animation name.
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		public string AnimationName { get; }

		internal TrackEntry(string animationName)
		{
			AnimationName = animationName;
		}
	}

	public class AnimationState
	{
		readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return current[trackIndex] = new TrackEntry(animationName);
		}

		// Queued after the track's current animation; nothing plays here, so it only becomes current on an empty track.
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = new TrackEntry(animationName);
			if (!current.ContainsKey(trackIndex))
				current[trackIndex] = entry;
			return entry;
		}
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
