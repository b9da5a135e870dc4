/*
 * Shows the daily reward purchase's price, following the current item's reactive price string,
 * with a localized default price shown first.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

[RequireComponent(typeof(Text))]
public class DailyRewardIAPPriceText : MonoBehaviour
{
  [Inject] DailyRewardsRunner rewards;
  [Inject] LocalizationService localization;

  [Inject]
  private void Init()
  {
    rewards.DailyRewardIAP.Select(i => i.ReactivePriceString.AsObservable()).Switch().StartWith(localization.Text("IapItem.DefaultPrice.Text")).SubscribeToText(GetComponent<Text>()).AddTo(this);
  }
}
