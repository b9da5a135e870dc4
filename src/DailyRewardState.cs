/// <summary>
/// Three states of a daily reward: active, not collected or collected.
/// </summary>
public enum DailyRewardState
{
    Active,
    NotCollected,
    Collected
}
