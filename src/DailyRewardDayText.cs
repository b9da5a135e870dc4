/*
 * Displays progress as "day/max", adding one while a reward is available: active day 2 with a
 * reward available shows "3/" then MaxDays().
 */
using UnityEngine.UI;
using UnityEngine;
using UniRx;
using Zenject;

[RequireComponent (typeof(Text))]
public class DailyRewardDayText : MonoBehaviour
{
  [Inject] DailyRewardsRunner dailyRewards;

  protected void Start ()
  {
    dailyRewards.ActiveDay.CombineLatest(dailyRewards.RewardAvailable, (day, available) => day + (available ? 1 : 0))
    .Select(a => a+ "/" +dailyRewards.MaxDays()).SubscribeToText(GetComponent<Text>()).AddTo(this);
  }
}
