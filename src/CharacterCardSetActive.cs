using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// On a character card: shows the card only while its character is locked (level 0) and the card is
/// the locked one, or unlocked and the card is the unlocked one.
/// </summary>
public class CharacterCardSetActive : MonoBehaviour
{
	[Inject]
	private ReactiveProperty<CharacterState> CharacterStates;

	[SerializeField]
	private bool m_locked;

	[Inject]
	protected void Init()
	{
		CharacterStates.Select(cs => cs.Level.AsObservable()).Switch()
			.Select(level => (level == 0) == m_locked)
			.SubscribeToActive(gameObject).AddTo(this);
	}
}
