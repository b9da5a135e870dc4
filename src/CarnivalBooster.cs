/// <summary>
/// A milestone on the carnival tap bar: reached at TriggerPoint (0 to 1) of the maximum taps, it
/// gives Amount gems or multiplies the coins of the following taps by Amount.
/// </summary>
public class CarnivalBooster
{
    public float TriggerPoint;
    public CarnivalBoosterType Type;
    public float Amount;
}

// The name is the suffix of the marker prefab "Carnival/Reward<Type>".
public enum CarnivalBoosterType
{
    Gems,
    Multiplier
}
