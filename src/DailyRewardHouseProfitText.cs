/*
 * Previews, as localized text, the building's profit multiplier after the daily reward's level
 * bonus.
 */
using Big;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

[RequireComponent(typeof(Text))]
public class DailyRewardHouseProfitText : MonoBehaviour
{
  [Inject] ReadOnlyReactiveProperty<BuildingState> buildingState;
  [Inject] LocalizationService localization;
  [Inject] BlueprintLevels blueprintLevels;
  [Inject] ReadOnlyReactiveProperty<Reward> reward;
  [Inject] RewardService rewards;

  protected void Start()
  {
    // Switch keeps only the latest reward's amount stream.
    var levelAddAmount = reward.Select(r => rewards.RewardAmount(r, IncomeType.DAILY).Select(a => a.RoundSmall(200))).Switch();

    // The current level plus the amount as an integer picks the blueprint level: level 10 with
    // amount 3 looks up level 13, whose ProfitMultiplier fills the text.
    var currentLevel = buildingState.Select(bs => bs.Level.AsObservable()).Switch()
    .CombineLatest(levelAddAmount, (level, plusAmount) => blueprintLevels.CurrentLevel((level+plusAmount.ToInt())));
    var profit = currentLevel.Select(bl => bl.ProfitMultiplier).Select(m => BigString.ToString(m, 2))
      .Select(a => localization.Text("FastForwardPopup.Description.BuildingProfitText", a));
    profit.SubscribeToText(GetComponent<Text>()).AddTo(this);
  }
}
