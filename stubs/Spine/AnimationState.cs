// Stand-in for the Spine runtime (Spine.AnimationState, TrackEntry, SkeletonData, Animation): a track plays its named animation
// for its duration as frames advance and raises Complete (state, trackIndex, loopCount) at each end; a looping one plays on.
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
	[System.Serializable]
	public class Animation
	{
		public string name;
		public float duration = 1f;
	}

	public class SkeletonData
	{
		public List<Animation> Animations = new List<Animation>();
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Time;
		public int LoopCount;
	}

	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public event CompleteDelegate Complete;

		readonly SkeletonData data;
		readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();

		public AnimationState(SkeletonData data) { this.data = data; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var animation = data.Animations.FirstOrDefault(a => a.name == animationName) ?? new Animation { name = animationName };
			return current[trackIndex] = new TrackEntry { Animation = animation, Loop = loop };
		}

		public TrackEntry GetCurrent(int trackIndex) { TrackEntry e; return current.TryGetValue(trackIndex, out e) ? e : null; }

		public void Update(float delta)
		{
			foreach (var track in current.ToList())
			{
				var e = track.Value;
				e.Time += delta;
				var d = e.Animation.duration;
				// A Complete handler may set another animation on the track; the replaced entry stops there.
				while (current[track.Key] == e && d > 0 && e.Time >= d * (e.LoopCount + 1) && (e.Loop || e.LoopCount == 0))
				{
					e.LoopCount++;
					if (Complete != null) Complete(this, track.Key, e.LoopCount);
				}
			}
		}
	}
}
