/*
 * Plays the loading screen's entry and exit animations. When entry finishes, prestige runs one
 * frame later, and when exit finishes, the object deactivates one frame later.
 */
using UnityEngine;
using Zenject;
using UniRx;

[RequireComponent(typeof(Animator))]
public class FullScreenLoadingManager : MonoBehaviour 
{
	[Inject] PrestigeRunner Prestige;

	public void CloseAnim()
	{
		gameObject.SetActive(true);
		GetComponent<Animator> ().SetTrigger ("FullScreenLoadingEntry");
	}

	public void OpenAnim()
	{
		gameObject.SetActive(true);
		GetComponent<Animator> ().SetTrigger ("FullScreenLoadingExit");
	}

	public void OnCloseTransitionDone()
	{
		Observable.Return (false)
			.DelayFrame(1)
			.Subscribe(_ => Prestige.Prestige())
			.AddTo(this);
	}

	public void OnOpenTransitionDone()
	{
		Observable.Return (false)
			.DelayFrame(1)
			.SubscribeToActiveUntilNull(gameObject)
			.AddTo(this);
	}
}
