using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Suitcase manager fed by the diamond suitcase count.
/// </summary>
public class DiamondSuitcaseManager : SuitcaseManager {
	protected override IObservable<int> UnopenedSuitcases() {
		return player.UnopenedDiamondSuitcases;
	}

	public override void Open(){
		sRunner.StartOpeningFoundDiamondSequence();
	}
}
