/// <summary>
/// One lot of the city map: its spot id and the building it starts with.
/// </summary>
public class BuildingSpot {
	public int id;
	public string buildingId;
}
