/*
 * Broadcasts RewardGiven events to subscribers through a shared subject.
 */
using UnityEngine;
using Zenject;
using UniRx;

public class VisualRewardRunner
{
	public Subject<RewardGiven> RewardGiven = new Subject<RewardGiven>();
}
