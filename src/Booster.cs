/// <summary>
/// A multiplier of one kind, written "TypeXmultiplier" in the tables, e.g. "profitX2" or "cutTimeX0.5".
/// </summary>
public class Booster {
	public BoosterType Type;
	public float Multiplier;

	public static Booster parseBooster(string raw) {
		var tk = raw.Split('X');
		return new Booster {
			Type = tk.asEnum<BoosterType>(0, tk.toError<BoosterType>()),
			Multiplier = tk.asFloat(1, tk.toError<float>())
		};
	}
}
