/*
 * Supplies the golden suitcase count to the base SuitcaseManager, and Open starts the golden
 * opening sequence.
 */
using System;
using UniRx;
using UnityEngine;

public class GoldenSuitcaseManager : SuitcaseManager {
	protected override IObservable<int> UnopenedSuitcases() {
		return player.UnopenedGoldenSuitcases;
	}

	public virtual void Open(){
		sRunner.StartOpeningFoundGoldenSequence();
	}
}
