// Stand-in for the Spine runtime (Spine.AnimationState, TrackEntry, SkeletonData, Animation): tracks play named animations
// for their duration as frames advance and raise Complete (state, trackIndex, loopCount) at each end; queued entries follow.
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
		public Animation FindAnimation(string name) { return Animations.FirstOrDefault(a => a.name == name); }
	}

	public class TrackEntry
	{
		public int TrackIndex;
		public Animation Animation;
		public bool Loop;
		public float Delay, Time;
		public int LoopCount;
	}

	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public event CompleteDelegate Complete;

		readonly SkeletonData data;
		readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
		readonly Dictionary<int, Queue<TrackEntry>> queued = new Dictionary<int, Queue<TrackEntry>>();

		public AnimationState(SkeletonData data) { this.data = data; }

		TrackEntry Entry(int track, string name, bool loop, float delay)
		{
			return new TrackEntry { TrackIndex = track, Loop = loop, Delay = delay, Animation = data.FindAnimation(name) ?? new Animation { name = name } };
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			if (queued.ContainsKey(trackIndex)) queued[trackIndex].Clear();
			return current[trackIndex] = Entry(trackIndex, animationName, loop, 0);
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var e = Entry(trackIndex, animationName, loop, delay);
			if (!current.ContainsKey(trackIndex)) return current[trackIndex] = e;
			if (!queued.ContainsKey(trackIndex)) queued[trackIndex] = new Queue<TrackEntry>();
			queued[trackIndex].Enqueue(e);
			return e;
		}

		public TrackEntry GetCurrent(int trackIndex) { TrackEntry e; return current.TryGetValue(trackIndex, out e) ? e : null; }

		public void ClearTracks() { current.Clear(); queued.Clear(); }

		bool Live(TrackEntry e) { TrackEntry c; return current.TryGetValue(e.TrackIndex, out c) && c == e; }

		public void Update(float delta)
		{
			foreach (var e in current.Values.ToList())
			{
				e.Time += delta;
				var d = e.Animation.duration;
				while (Live(e) && d > 0 && e.Time >= d * (e.LoopCount + 1) && (e.Loop || e.LoopCount == 0))
				{
					e.LoopCount++;
					if (Complete != null) Complete(this, e.TrackIndex, e.LoopCount);
				}
				Queue<TrackEntry> q;
				if (e.LoopCount > 0 && Live(e) && queued.TryGetValue(e.TrackIndex, out q) && q.Count > 0 && e.Time >= q.Peek().Delay)
					current[e.TrackIndex] = q.Dequeue();
			}
		}
	}
}
