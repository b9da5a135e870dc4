/*
 * Activates this object while the computed reward state equals State; it starts inactive, turns on
 * at once and turns off after disableDelay seconds.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System;

public class DailyRewardEnabledWhenState : MonoBehaviour
{
  public DailyRewardState State;
  public float disableDelay;
  [Inject] ReactiveProperty<int> RewardDay;
  [Inject] DailyRewardsRunner rewardRunner;
  [Inject] PlayerData playerData;
  [Inject] ServerTimeService serverTime;

  [Inject]
  private void Init()
  {
    // Switch cancels a pending delayed disable if the state matches again first.
    currentState()
    .Select(s => s == State).Select(b => Observable.Return(b).Delay(TimeSpan.FromSeconds(b ? 0 : disableDelay))).Switch()
    .StartWith(false)
    .SubscribeToActive(gameObject).AddTo(this);
  }

  protected IObservable<DailyRewardState> currentState()
  {
    // Unsynced server time forces NotCollected; otherwise days before the active day are
    // Collected, the active day with a reward available is Active, and anything else is
    // NotCollected.
    return Observable.Merge(
      serverTime.IsSynced.Where(s => !s).Select(_ => DailyRewardState.NotCollected),
      RXExt.EmitWhenEnabled(
      RewardDay.CombineLatest(rewardRunner.ActiveDay, rewardRunner.RewardAvailable, (myDay, active, available) => myDay > active -1 ? myDay == active && available ? DailyRewardState.Active: DailyRewardState.NotCollected : DailyRewardState.Collected)
      .Select(t => Observable.Return(t).DelayFrame(1)).Switch(), serverTime.IsSynced)).DistinctUntilChanged();
  }
}
