/// <summary>
/// Blueprints given to one building; Before and After are its blueprint counts.
/// </summary>
public class BuildingRewardedSuitcase : RewardGiven
{
	public BuildingState BuildingState;
}
