/*
 * Passes each amount that the held Button emits, shaped by Curve, on to the OnHold event for
 * inspector listeners; the subscription ends with this object.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(Button))]
public class ButtonHold : MonoBehaviour
{
	[System.Serializable]
	public class ButtonHoldEvent : UnityEvent<long> { }

	public AnimationCurve Curve = AnimationCurve.Linear(0, 2, 1, 100);

	public ButtonHoldEvent OnHold = new ButtonHoldEvent();

	public void Awake() {
		this.GetComponent<Button>()
			.OnButtonHeldAsObservable(Curve)
			.Subscribe(amount => {
				OnHold.Invoke(amount);
			})
			.AddTo(this);
	}
}
