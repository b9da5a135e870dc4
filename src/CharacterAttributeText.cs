using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Shows the localized text "&lt;key start&gt;&lt;character id&gt;" of the card's character.
/// </summary>
public abstract class CharacterAttributeText : MonoBehaviour
{
	[Inject] ReactiveProperty<CharacterState> CharacterStates;
	[Inject] LocalizationService localization;

	protected abstract string attributeKeyStart();

	[Inject]
	void Init() {
		CharacterStates
			.Select(cs => localization.Text(attributeKeyStart() + cs.data.id))
			.SubscribeToText(GetComponent<Text>())
			.AddTo(this);
	}
}
