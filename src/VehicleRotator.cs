/*
 * Plays a direction trigger on a skeleton animation as the object moves. It samples the position
 * every tenth of a second and sorts each change into one of four diagonal directions.
 */
using UnityEngine;
using System;
using System.Linq;
using UniRx;

public class VehicleRotator : MonoBehaviour {

	static readonly public string upRight = "UR";
	static readonly public string upLeft = "UL";
	static readonly public string downRight = "DR";
	static readonly public string downLeft = "DL";

	public SkeletonAnimationController animation;

	public void Awake() {

		var position = Observable.Interval(TimeSpan.FromSeconds(0.1))
						   .Select(_ => transform.position);

		var delta = position.CombineLatest(position.Previous(), (now,pre)=>{

						if (now.x==pre.x && now.y == pre.y)
							return null;

						// Ties on an axis count as left or down, so a purely rightward move gives
						// DR.
						var right = now.x>pre.x;
						var up = now.y>pre.y;

						if (up) 
						return right ? upRight : upLeft;

						return right ? downRight : downLeft;

					});

		delta.Where(e=>e!=null)
			 .DistinctUntilChanged()
			 .Subscribe(t => {
				if (animation!=null)
					animation.SetTrigger(t);
			 })
			 .AddTo(this);
	}

}
