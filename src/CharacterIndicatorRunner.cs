using System;
using UniRx;
using UnityEngine;
using Zenject;

public class CharacterIndicatorRunner
{
	[Inject] GameInstantiator instantiator;

	/// <summary>
	/// A fresh portrait each time: the indicator that holds it destroys it after showing.
	/// </summary>
	public GameObject GetOrCreateCharaterImage(int id) {
		return instantiator.Instantiate("CharacterUI/CharacterImage" + id);
	}

	/// <summary>
	/// Emits the current level at once, then each change.
	/// </summary>
	public static IObservable<long> CharacterStateLevelObservable(CharacterState state) {
		return state.Level.AsObservable();
	}
}
