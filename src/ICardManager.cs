/// <summary>
/// Sets up a card from a building's state and its lot's state.
/// </summary>
public interface ICardManager {
	void Init(BuildingState state, LotState lotState);
}
