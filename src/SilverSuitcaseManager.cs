using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Suitcase manager fed by the silver suitcase count.
/// </summary>
public class SilverSuitcaseManager : SuitcaseManager {
	protected override IObservable<int> UnopenedSuitcases() {
		return player.UnopenedSilverSuitcases;
	}

	public override void Open(){
		sRunner.StartOpeningFoundSilverSequence();
	}
}
