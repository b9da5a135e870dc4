using UniRx;

/// <summary>
/// A building found for the first time (from a suitcase or a unique reward); starts with no value so the intro waits for a real find.
/// </summary>
public class NewBuildingFoundRunner
{
	public ReactiveProperty<BuildingState> NewBuildingFound = Observable.Never<BuildingState>().ToReactiveProperty();
}
