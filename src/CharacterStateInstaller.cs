using UniRx;
using Zenject;

/// <summary>
/// Installer on a character card: binds the card's character and its CharacterUpdateRunner for the card's children.
/// The character is set after the card is instantiated, so the property starts with no value.
/// </summary>
public class CharacterStateInstaller : MonoInstaller
{
	public ReactiveProperty<CharacterState> CharacterStates = Observable.Never<CharacterState>().ToReactiveProperty();

	public override void InstallBindings() {
		Container.BindInstance(CharacterStates);
		Container.Bind<CharacterUpdateRunner>().AsSingle();
	}
}
