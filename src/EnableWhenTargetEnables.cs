/*
 * Mirrors the target's active state onto this object until this object is destroyed.
 */
using System;
using UnityEngine;
  using UniRx;
  using UniRx.Triggers;

public class EnableWhenTargetEnables : MonoBehaviour
{
	public GameObject target;
	
	private void Awake() {
		 target.OnEnableAsObservable().Select(_ => true)
			.Merge(target.OnDisableAsObservable().Select(_ => false))
			.TakeUntilDestroy(gameObject)
			.Subscribe(enabled => {
				gameObject.SetActive(enabled);
			})
			.AddTo(target);
	}
}
