/// <summary>
/// A column index paired with the placement named in that column.
/// </summary>
public class qp<TIndex, TPlacement> {
	public TIndex index;
	public TPlacement placement;

	public qp(TIndex index, TPlacement placement) {
		this.index = index;
		this.placement = placement;
	}
}
