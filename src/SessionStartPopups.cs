using System;
using UniRx;
using Zenject;

/// <summary>
/// Popups a new session may open: the daily "send gifts" reminder waits until no menu is open.
/// </summary>
public class SessionStartPopups
{
	[Inject] GiftingService gifting;
	[Inject] UIState uiState;

	public IObservable<bool> ShowDailySendGift;

	[Inject]
	void Init()
	{
		ShowDailySendGift = gifting.DailyGiftingAvailable
			.Where(available => available)
			.SelectMany(_ => uiState.NoMenusOpen.Where(none => none).Take(1));
	}
}
