/*
 * Animates a Text from the shown value toward the last SetTarget value in Update.
 */
using Big;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rolls the shown number to the last target over RollSeconds.
/// </summary>
public class RollingTextManager : MonoBehaviour {
	public Text Target;
	public float RollSeconds = 0.5f;
	BigDouble shown = BigDouble.ZERO;
	BigDouble start = BigDouble.ZERO;
	BigDouble target = BigDouble.ZERO;
	float elapsed;

	public void SetTarget(BigDouble value) {
		// Rolling from the shown value means a new target set mid-roll causes no jump.
		start = shown;
		target = value;
		elapsed = 0;
		Target.text = shown.ToString(2);
	}

	void Update() {
		if (shown == target) return;
		elapsed += Time.deltaTime;
		// With start 0, target 100 and 0.5 s, the text shows 50 after 0.25 s.
		shown = elapsed >= RollSeconds ? target : start + (target - start) * (elapsed / RollSeconds);
		Target.text = shown.ToString(2);
	}
}
