/*
 * Binds a prefab's amount label to an observable string; prefabs without a label ignore the
 * amount.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class IAPBundleResourceManager : MonoBehaviour
{
	[SerializeField]
	private Text m_amount;

	public void SetupAmount(IObservable<string> amount)
	{
		if (m_amount == null)
			return;

		amount.SubscribeToText(m_amount).AddTo(this);
	}
}
