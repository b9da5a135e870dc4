/// <summary>
/// What a tutorial goal counts. None never completes by itself (a tutorial button advances it).
/// </summary>
public enum PlayerGoalTaskType
{
    None,
    Profits,
    Collects,
    Taxbreaks,
    Constructs,
    Suitcases
}
