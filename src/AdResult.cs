/// <summary>
/// Pairs an ad network with the outcome of one show.
/// </summary>
public class AdResult {
	public AdNetwork network;
	public AdService.V2PShowResult result;
}
