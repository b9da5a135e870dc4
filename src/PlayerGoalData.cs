using System.Collections.Generic;
using System.Linq;
using Big;

/// <summary>
/// One row of the "player_goals" table: a tutorial goal, what it asks, what it gives and the popup
/// opened when it is done.
/// </summary>
public class PlayerGoalData
{
    public string ID;
    public string GoalText;
    public PlayerGoalRequirement Requirement;
    public List<Reward> Rewards;
    public Menu CompletedPopup;

    // Columns: ID, GoalText (localization key or "None"), TaskType, Amount, Rewards
    // ("TypeXamount" joined by ';', may be empty), CompletedPopup (Menu name, empty for None).
    public static List<PlayerGoalData> parsePlayerGoals()
    {
        return TSVParser.parser.parseResource("player_goals").Skip(1).Select(l => new PlayerGoalData
        {
            ID = l.asString(0, l.toError<string>()),
            GoalText = l.asString(1, l.toError<string>()),
            Requirement = new PlayerGoalRequirement
            {
                Type = l.asEnum<PlayerGoalTaskType>(2, l.toError<PlayerGoalTaskType>()),
                Amount = l.asBigDouble(3, l.toError<BigDouble>())
            },
            Rewards = l.asCustom<List<Reward>>(4, s => s.Split(';').Where(r => r != "").Select(Reward.parseReward).ToList(), _ => new List<Reward>()),
            CompletedPopup = l.asEnum<Menu>(5, _ => Menu.None)
        }).ToList();
    }
}

public class PlayerGoalRequirement
{
    public PlayerGoalTaskType Type;
    public BigDouble Amount;
}
