/*
 * Zenject factory that makes an injected PlayerGoalItem from PlayerGoalData.
 */
using Zenject;

public class PlayerGoalItemFactory : Factory<PlayerGoalData, PlayerGoalItem>
{
}
