/*
 * Shows one notification's message in a UI Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationItem : MonoBehaviour {
	public Text NotificationText;

	public void SetupNotification(string text) {
		NotificationText.text = text;
	}
}
