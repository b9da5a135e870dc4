using UnityEngine;

/// <summary>
/// Flies from a start to the counter in journeyTime, then fires the counter's trigger and returns to its pool.
/// </summary>
public class SlerpParticle : MonoBehaviour {
	Vector3 from;
	Vector3 to;
	float journeyTime;
	float elapsed;
	Animator hit;
	string trigger;

	public void SlerpParticlesToUI(Vector3 from, Vector3 to, float journeyTime, Animator hit, string trigger, Camera uiCamera = null) {
		// A world start is seen through the main camera and placed in the UI camera's world.
		this.from = uiCamera == null ? from : uiCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(from));
		this.to = to;
		this.journeyTime = journeyTime;
		this.hit = hit;
		this.trigger = trigger;
		elapsed = 0;
		transform.position = this.from;
		gameObject.SetActive(true);
	}

	void Update() {
		elapsed += Time.deltaTime;
		transform.position = Vector3.Slerp(from, to, Mathf.Clamp01(elapsed / journeyTime));
		if (elapsed >= journeyTime) {
			hit.SetTrigger(trigger);
			gameObject.SetActive(false);
		}
	}
}
