using System.Collections.Generic;
using System.Linq;
using Zenject;

/// <summary>
/// The replace-building view of every lot, keyed by its BlockSpot.
/// </summary>
public class LotInfos {
	public Dictionary<int, StructureSelectInfo> StructureSelectInfos;

	[Inject]
	void Init(GameService game, StructureSelectInfo.Factory factory) {
		StructureSelectInfos = game.EconomyRunners.Values.ToDictionary(r => r.myState.BlockSpot, r => factory.Create(r.myState, r));
	}
}
