/*
 * Replaces this object's children with the icon of the building the reward service offers; changes
 * after the first appear five seconds later.
 */
using Zenject;
using UnityEngine;
using UniRx;
using System;

public class DailyRewardIcon : MonoBehaviour
{
  [Inject] RewardService rewards;
  [Inject] GameInstantiator instantiator;
  [Inject] PlayerData playerData;

  [Inject]
  private void Init()
  {
    rewards.buildingForReward().Select(bs => bs.Building).DelayAllButFirst(TimeSpan.FromSeconds(5))
      .Subscribe(building =>
      {
        // The new icon is created before the old children are destroyed, then parented keeping its
        // local transform.
        var go = instantiator.Instantiate(StructureUpgradeSequenceManager.IconPath(building, 4));
        RXExt.DestroyAndNotifyChildren(gameObject);
        go.transform.SetParent(transform, false);
      }).AddTo(this);
  }
}
