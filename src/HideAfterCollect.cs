/*
 * Feeds one economy runner's collects into RXExt.SubscribeToActiveUntilNull: each collect emits
 * false at once, and true follows only after m_delay seconds pass with no further collect, because
 * Throttle waits for quiet.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class HideAfterCollect : MonoBehaviour {
	[Inject] GameService m_gameService;
	[SerializeField] int m_delay;
	[SerializeField] int m_spotIndex;

	[Inject]
	public void Init() {
		IObservable<bool> waitForCollectOnce = m_gameService.EconomyRunners[m_spotIndex].MoneyCollects.Select(money => false);
		IObservable<bool> waitForDelayOnce = m_gameService.EconomyRunners[m_spotIndex].MoneyCollects.Throttle(TimeSpan.FromSeconds(m_delay)).Select(money => true);

		RXExt.SubscribeToActiveUntilNull(Observable.Merge(waitForCollectOnce, waitForDelayOnce), gameObject).AddTo(gameObject);
	}
}
