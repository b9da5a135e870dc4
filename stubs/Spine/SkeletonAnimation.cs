// Stand-in for spine-unity (Spine.Unity.SkeletonAnimation, SkeletonDataAsset): the component's AnimationState is advanced by
// Time.deltaTime each frame; the data asset lists the animations (name, duration in seconds; unknown names last 1 s).
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	[System.Serializable]
	public class SkeletonDataAsset
	{
		public Spine.Animation[] animations = new Spine.Animation[0];
		public SkeletonData GetSkeletonData(bool quiet) { return new SkeletonData { Animations = new List<Spine.Animation>(animations) }; }
	}

	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();
		public Spine.AnimationState state;

		void Awake() { state = new Spine.AnimationState(skeletonDataAsset.GetSkeletonData(true)); }
		void Update() { state.Update(Time.deltaTime); }
	}
}
