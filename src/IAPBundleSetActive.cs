/*
 * Shows or hides its GameObject by whether m_bundleID is in the purchased list. It is active when
 * that membership equals m_setActive, and this is checked at once and after each count change.
 */
using UniRx;
using UnityEngine;
using Zenject;

public class IAPBundleSetActive : MonoBehaviour
{
	[Inject]
	private PlayerData Player;

	[SerializeField]
	private string m_bundleID;

	[SerializeField]
	private bool m_setActive = true;

	[Inject]
	protected void Init()
	{
		Player.PurchasedIAPBundleIDs.ObserveCountChanged(true)
			.Select(_ => Player.PurchasedIAPBundleIDs.Contains(m_bundleID)).Select(b => b == m_setActive)
			.SubscribeToActive(gameObject).AddTo(this);
	}
}
