/*
 * Shows the daily reward amount as text, re-querying it whenever the injected reward changes and
 * adding a unit suffix chosen by reward type.
 */
using Big;
using System;
using UniRx;
using UnityEngine.UI;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(Text))]
public class DailyRewardAmountText : MonoBehaviour
{
  [Inject] ReadOnlyReactiveProperty<Reward> reward;
  [Inject] RewardService rewards;

  protected void Start()
  {
    // Switch drops the amount stream of a replaced reward, so only the newest reward's amounts
    // reach the text.
    var amount = reward.Select(r => rewards.RewardAmount(r, IncomeType.DAILY).Select(a => RewardAmountText(a, r))).Switch();
    amount.DelayAllButFirst(TimeSpan.FromSeconds(5)).SubscribeToText(GetComponent<Text>()).AddTo(this);
  }

  public static string RewardAmountText(BigDouble amount, Reward reward)
  {
    var amountString = BigString.ToString(amount.RoundSmall(200), 2);
    switch (reward.Type)
    {
      case RewardType.addToHours: return amountString + "h";
      case RewardType.addToDays: return amountString + "d";
      case RewardType.multiplyGlobal: return amountString + "x";
    }
    return amountString;
  }
}
