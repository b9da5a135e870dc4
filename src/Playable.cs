/// <summary>
/// Anything that can be started through Play.
/// </summary>
public interface Playable {
	void Play();
}
