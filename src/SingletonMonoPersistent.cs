using UnityEngine;

/// <summary>
/// Keeps the first instance across scene loads; later instances destroy themselves.
/// </summary>
public class SingletonMonoPersistent<T> : MonoBehaviour where T : Component {
	public static T Instance { get; private set; }

	protected virtual void Awake() {
		if (Instance == null) {
			Instance = this as T;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}
	}
}
