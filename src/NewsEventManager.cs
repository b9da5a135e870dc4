/*
 * Drives the news panel. It shows a formatted countdown to the next event and keeps one content
 * object per event type, shown only while that type is the current event. The current event is the
 * active one, or the available one when nothing is active. Activating uses an ad when one is ready
 * and otherwise sets the runner's activate-without-ad flag. Every subscription is tied to this
 * component's lifetime through AddTo.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

public class NewsEventManager : MonoBehaviour
{
	[Inject]
	NewsEventRunner NewsRunner;

	[Inject]
	UIState UI;

	[Inject]
	AdService Ads;

	[SerializeField]
	Text m_nextScoopTimer;

	[SerializeField]
	GameObject m_nextScoopContent;

	[SerializeField]
	GameObject m_doubleSuitcaseFromAdContent;

	[SerializeField]
	GameObject m_rareBlueprintContent;

	[SerializeField]
	GameObject m_legendaryBlueprintContent;

	[SerializeField]
	GameObject m_gemPackContent;

	[SerializeField]
	GameObject m_ufoContent;

	[SerializeField]
	GameObject m_mooseContent;

	[SerializeField]
	GameObject m_policeContent;

	[SerializeField]
	GameObject m_extraXpFromSwipesEtc;

	[SerializeField]
	GameObject m_gemBoosterDeal;

	[SerializeField]
	GameObject m_dailyTriple;

	[SerializeField]
	GameObject m_topUpDeliveries;

	[SerializeField]
	GameObject m_bonusBuilding;

	NewsEventType m_eventToGive;

	/// <summary>
	/// Runs as an injection method, so the runner, UI state and ad service fields are already
	/// filled when the subscriptions are built.
	/// </summary>
	[Inject]
	protected void Init()
	{
		NewsRunner.SecondsToNextEvent
			.WhenEnabled(gameObject)
			.Select((long secs) => HudManager.formatSeconds(secs))
			.SubscribeToText(m_nextScoopTimer)
			.AddTo(this);

		// CombineLatest emits only after both sources have a value, then on every change to
		// either. With active None and available Moose, Moose is chosen; once Moose becomes
		// active, it wins over any available event.
		var activeOrAvailableNews = NewsRunner.ActiveNewsEvent.CombineLatest(NewsRunner.AvailableNewsEvent,
			(NewsEvent active, NewsEvent available) => active.NewsType == NewsEventType.None ? available : active);

		//NEXT_SCOOP
		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.None)
			.SubscribeToActive(m_nextScoopContent)
			.AddTo(this);

		//DOUBLE_SUITCASE_FROM_AD
		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.DoubleSuitcaseFromAd)
			.SubscribeToActive(m_doubleSuitcaseFromAdContent)
			.AddTo(this);

		// Each toggle below compares against one type, so exactly one content object is on for a
		// listed type, and none are on for a type not listed here.
		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.RareBlueprints)
			.SubscribeToActive(m_rareBlueprintContent)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.LegendaryBlueprints)
			.SubscribeToActive(m_legendaryBlueprintContent)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.GemPackDeals)
			.SubscribeToActive(m_gemPackContent)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.UFOs)
			.SubscribeToActive(m_ufoContent)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.Moose)
			.SubscribeToActive(m_mooseContent)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.Police)
			.SubscribeToActive(m_policeContent)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.ExtraXpFromSwipesEtc)
			.SubscribeToActive(m_extraXpFromSwipesEtc)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.GemBoosterDeals)
			.SubscribeToActive(m_gemBoosterDeal)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.DailyTriple)
			.SubscribeToActive(m_dailyTriple)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.TopUpDeliveries)
			.SubscribeToActive(m_topUpDeliveries)
			.AddTo(this);

		activeOrAvailableNews.Select(newsEvent => newsEvent.NewsType == NewsEventType.BonusBuilding)
			.SubscribeToActive(m_bonusBuilding)
			.AddTo(this);
	}

	public void OnActivate() {
		// When no ad is ready the event is still activated, just without the ad.
		if (Ads.AdReady.Value) {
			Ads.ShowAd(AdPlacement.NewsEvent);
		}
		else {
			// Forcing the notify sends true to subscribers even when the flag is already true, so
			// every tap reaches them.
			NewsRunner.ActivateWithoutAd.SetValueAndForceNotify(true);
		}
	}

	void NewsWatched() {
	}
}
