/// <summary>
/// A day's reward as DailyRewardsParser.parseReward reads it: type and multiplier.
/// </summary>
public class DailyReward
{
    public RewardType Type;
    public float multiplier;
}
