using UniRx;
using Zenject;

/// <summary>
/// Installer on one day of the daily reward calendar: binds the day, its reward in the current cycle and the
/// building a blueprint reward goes to, for the DailyReward* widgets under it.
/// </summary>
public class DailyRewardInstaller : MonoInstaller
{
	public int Day;

	[Inject] DailyRewardsRunner dailyRewards;
	[Inject] PlayerData playerData;
	[Inject] RewardService rewards;

	public override void InstallBindings() {
		Container.BindInstance(new ReactiveProperty<int>(Day));
		Container.BindInstance(playerData.DailyGiftCycleIndex.Select(_ => dailyRewards.RewardForDay(Day)).ToReadOnlyReactiveProperty());
		Container.BindInstance(rewards.buildingForReward().ToReadOnlyReactiveProperty());
	}
}
