using UnityEngine;

/// <summary>
/// One XP grant sent to PlayerXpRunner.XpCollects: where the XP flies from, why it was earned and
/// how it flies.
/// </summary>
public class PlayerXpCollect
{
    public Vector3 From;
    public PlayerXpSource Source;
    public FlyType FlyType;

    public PlayerXpCollect(Vector3 from, PlayerXpSource source, FlyType flyType = FlyType.WorldToHud)
    {
        From = from;
        Source = source;
        FlyType = flyType;
    }
}

public enum PlayerXpSource
{
    ProfitsCollected,
    StructureReplaced,
    PowerMilestone,
    ConstructMilestone,
    Custom
}

public enum FlyType
{
    WorldToHud,
    HudToHud
}
