/*
 * Shows the building's visual level as it would be after adding the daily reward's amount to its
 * current level.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;
using Big;

[RequireComponent(typeof(Text))]
public class DailyRewardHouseVisualLevelText : MonoBehaviour
{
  [Inject] ReadOnlyReactiveProperty<BuildingState> buildingState;
  [Inject] LocalizationService localization;
  [Inject] BlueprintLevels blueprintLevels;
  [Inject] ReadOnlyReactiveProperty<Reward> reward;
  [Inject] RewardService rewards;

  protected void Start()
  {
    var levelAddAmount = reward.Select(r => rewards.RewardAmount(r, IncomeType.DAILY).Select(a => a.RoundSmall(200))).Switch();

    // Re-subscribes to each new building state's Level and combines it with the latest rounded
    // amount: level 5 plus 2 reads blueprint level 7.
    var currentLevel = buildingState.Select(bs => bs.Level.AsObservable()).Switch()
    .CombineLatest(levelAddAmount, (level, plusAmount) => blueprintLevels.CurrentLevel((level+plusAmount.ToInt())));
    var profit = currentLevel.Select(bl => bl.ProfitMultiplier).Select(m => BigString.ToString(m, 2));
    var level = currentLevel.Select(bl => bl.CurrentVisualLevel());
    level.SubscribeToText(GetComponent<Text>()).AddTo(this);
  }
}
