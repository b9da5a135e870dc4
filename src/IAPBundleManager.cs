/*
 * Builds the bundle offer popup from the runner's current offer. On enable it binds the countdown
 * text to the runner's remaining-time stream, and it rebuilds the panel whenever the offer changes
 * or product data arrives. SetupOffer clears the three containers and fills in the price, title,
 * description and savings texts. It then creates one prefab per reward, each chosen by a
 * type-to-prefab switch, and gives each an observable amount string. OnBuy buys whatever offer the
 * runner holds when it is tapped.
 */
using System;
using System.Linq;
using Big;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class IAPBundleManager : MonoBehaviour
{
	[Inject]
	private GameInstantiator Instantiator;

	[Inject]
	private IAPService IAPs;

	[Inject]
	private PlayerData Player;

	[Inject]
	private LocalizationService Localization;

	[Inject]
	private IAPBundleRunner BundleRunner;

	[Inject]
	private GameSettings Settings;

	[Inject]
	private PrestigeRunner prestigeRunner;

	[Inject]
	private RewardService rewards;

	[SerializeField]
	private GameObject m_mainOffer;
	[SerializeField]
	private GameObject m_extraOffers;
	[SerializeField]
	private GameObject m_bonusOffers;

	[SerializeField]
	private Text m_timer;

	[SerializeField]
	private Text m_cost;

	[SerializeField]
	private Text m_bundleName;
	[SerializeField]
	private Text m_bundleDesc;
	[SerializeField]
	private Text m_bundleSave;
	[SerializeField]
	private GameObject m_oldPrice;

	[Header("MainOffer Prefabs")]
	[SerializeField]
	private GameObject m_prefabBriefcase;
	[SerializeField]
	private GameObject m_prefabGoldBriefcase;
	[SerializeField]
	private GameObject m_prefabBriefcaseChance;
	[SerializeField]
	private GameObject m_prefabCarnivalRewards;
	[SerializeField]
	private GameObject m_prefabCoin;
	[SerializeField]
	private GameObject m_prefabDeliveries;
	[SerializeField]
	private GameObject m_prefabGem;
	[SerializeField]
	private GameObject m_prefabLegendaryBuilding;
	[SerializeField]
	private GameObject m_prefabLove;
	[SerializeField]
	private GameObject m_prefabTimeSkip;

	[Header("ExtraOffer Prefabs")]
	[SerializeField]
	private GameObject m_prefabExtraBriefcase;
	[SerializeField]
	private GameObject m_prefabExtraSilverBriefcase;
	[SerializeField]
	private GameObject m_prefabExtraGoldBriefcase;
	[SerializeField]
	private GameObject m_prefabExtraCoin;
	[SerializeField]
	private GameObject m_prefabExtraGem;
	[SerializeField]
	private GameObject m_prefabExtraLove;
	[SerializeField]
	private GameObject m_prefabExtraTimeskip;

	[Header("Bonus Prefabs")]
	[SerializeField]
	private GameObject m_prefabExtraCarnival;
	[SerializeField]
	private GameObject m_prefabExtraLimousine;
	[SerializeField]
	private GameObject m_prefabExtraRainbow;

	protected void OnEnable()
	{
		// Remaining ticks become seconds before formatting, so 36,000,000,000 ticks shows as 3600
		// seconds. TakeUntilDisable ends this subscription on disable, and each OnEnable
		// subscribes again.
		BundleRunner.OfferTimeLeft.Select(ticks => HudManager.formatSeconds((float)TimeSpan.FromTicks(ticks).TotalSeconds)).TakeUntilDisable(this).SubscribeToText(m_timer).AddTo(this);

		// CombineLatest waits until both streams have emitted, then reruns SetupOffer when either
		// changes, so prices fetched after the offer still refresh the panel. Unknown bundle IDs
		// reach here as null and are filtered out.
		BundleRunner.CurrentOffer.CombineLatest(IAPs.ProductDataFetched, (item, fetched) => item).Where(item => item != null).TakeUntilDisable(this).Subscribe(item =>
			SetupOffer(item)).AddTo(this);
	}

	private void SetupOffer(IAPItem iapItem)
	{
		// destroy old
		m_mainOffer.DestroyAndNotifyChildren();
		// All three containers are cleared on every rebuild, so children from an earlier offer do
		// not pile up.
		m_extraOffers.DestroyAndNotifyChildren();
		m_bonusOffers.DestroyAndNotifyChildren();

		//Set Basic Stuff (cost and text)
		if (iapItem.PriceStringOrNull != null)
			m_cost.text = iapItem.PriceStringOrNull;

		// The store title is used when present; otherwise the bundle name is looked up as a
		// localization key.
		m_bundleName.text = iapItem.TitleOrNull ?? Localization.Text(iapItem.Name);
		m_bundleDesc.text = Localization.Text(iapItem.Name + ".description");

		m_bundleSave.text = Localization.Text(iapItem.Name + ".save");
		// The old price starts hidden and is shown only when a dearer original product is found
		// below.
		m_oldPrice.SetActive(false);
		// If the original ID is null or not in the catalog, no struck-through price is shown.
		bool hasOriginalProduct = iapItem.OriginalProductID != null && IAPService.Items.ContainsKey(iapItem.OriginalProductID);

		if (hasOriginalProduct)
		{
			var originalItem = IAPService.Items[iapItem.OriginalProductID];

			// For example, an original at 9.99 against this item at 4.99 shows the original's
			// price string and replaces the localized save text.
			if (originalItem.PriceOrDefault > iapItem.PriceOrDefault)
			{
				m_oldPrice.SetActive(true);
				m_oldPrice.GetComponentInChildren<Text>().text = originalItem.PriceStringOrNull;
				m_bundleSave.text = "-90%"; //Text incorporates a value that isn't supposed to update every time we make changes... so we just set it staticly to 90%
			}
		}
		//Setup Rewards
		// Main Reward
		SetupMainOffer(iapItem.Reward);
		// Boost Reward (e.g. Carnival)
		SetupBonusOffer(iapItem.Reward);
		//Extra Rewards
		for (int i = 0; i < 4; ++i)
		{
			// Only slots 0 to 3 are read, and empty slots add nothing.
			if (iapItem.ExtraReward[i] == null)
				continue;
			SetupExtraOffer(iapItem.ExtraReward[i]);
		}
	}

	/// <summary>
	/// Only three reward types have a bonus visual. All three also have main prefabs, so such a
	/// reward appears in both the main and bonus containers.
	/// </summary>
	GameObject BonusOfferPrefab(Reward reward)
	{
		switch (reward.Type)
		{
			case RewardType.suitcaseFromAdChanceTo: return m_prefabExtraLimousine;
			case RewardType.addToCarnivalRewards: return m_prefabExtraCarnival;
			case RewardType.deliveriesMultiplier: return m_prefabExtraRainbow;
			default:
				return null;
		}
	}

	void SetupMainOffer(Reward reward)
	{
		// Reward types without a main prefab leave the main container empty.
		var offer = rewardMainOfferPrefab(reward);
		if (offer != null)
		{
			var obj = Instantiator.Instantiate(offer);
			// Passing false keeps the prefab's local layout instead of its world position under
			// the container.
			obj.transform.SetParent(m_mainOffer.transform, false);

			var amountText = OfferAmountText(reward);

			// The prefab must carry an IAPBundleResourceManager, which binds the amount text to
			// its label.
			obj.gameObject.GetComponent<IAPBundleResourceManager>().SetupAmount(amountText);
		}
	}

	void SetupBonusOffer(Reward reward)
	{
		var offer = BonusOfferPrefab(reward);
		if (offer != null)
		{
			var obj = Instantiator.Instantiate(offer);
			obj.transform.SetParent(m_bonusOffers.transform, false);
		}
	}

	/// <summary>
	/// The amount comes from RewardService as IAP income. Hour rewards go through a localized
	/// template, and every other type is formatted with BigString.
	/// </summary>
	IObservable<string> OfferAmountText(Reward reward)
	{
		var rewardAmount = rewards.RewardAmount(reward, IncomeType.IAP);

		switch (reward.Type)
		{
			case RewardType.addToHours: return rewardAmount.Select(a => Localization.Text("iapbundle.addtime", a.ToString()));
			default: return rewardAmount.Select(a => BigString.ToString(a, 2));
		}
	}

	private GameObject rewardMainOfferPrefab(Reward reward)
	{
		switch (reward.Type)
		{
			case RewardType.addToSuitcases: return m_prefabBriefcase;
			case RewardType.addToGoldenSuitcases: return m_prefabGoldBriefcase;
			case RewardType.suitcaseFromAdChanceTo: return m_prefabBriefcaseChance;
			case RewardType.addToCarnivalRewards: return m_prefabCarnivalRewards;
			case RewardType.multiplyCoins: return m_prefabCoin;
			// Both coin reward types share one prefab.
			case RewardType.multiplyCoinRate: return m_prefabCoin;
			case RewardType.deliveriesMultiplier: return m_prefabDeliveries;
			case RewardType.addToGems: return m_prefabGem;
			case RewardType.UniqueBlueprintLegendary: return m_prefabLegendaryBuilding;
			case RewardType.multiplyLove: return m_prefabLove;
			case RewardType.addToHours: return m_prefabTimeSkip;
			default:
				return null;
		}
	}

	void SetupExtraOffer(Reward reward)
	{
		var offer = ExtraOfferPrefab(reward);
		if (offer != null)
		{
			var obj = Instantiator.Instantiate(offer);
			obj.transform.SetParent(m_extraOffers.transform, false);

			var amountText = OfferAmountText(reward);

			obj.gameObject.GetComponent<IAPBundleResourceManager>().SetupAmount(amountText);
		}
	}

	/// <summary>
	/// Unlike the main set, this set includes silver suitcases but has no carnival, deliveries,
	/// chance or legendary entries, so extra rewards of those types are not shown.
	/// </summary>
	GameObject ExtraOfferPrefab(Reward reward)
	{
		switch (reward.Type)
		{
			case RewardType.addToSuitcases: return m_prefabExtraBriefcase;
			case RewardType.addToSilverSuitcases: return m_prefabExtraSilverBriefcase;
			case RewardType.addToGoldenSuitcases: return m_prefabExtraGoldBriefcase;
			case RewardType.addToGems: return m_prefabExtraGem;
			case RewardType.addToHours: return m_prefabExtraTimeskip;
			case RewardType.multiplyCoins: return m_prefabExtraCoin;
			case RewardType.multiplyCoinRate: return m_prefabExtraCoin;
			case RewardType.multiplyLove: return m_prefabExtraLove;
			default:
				return null;
		}
	}

	public void OnBuy()
	{
		Debug.Log("buy bundle");
		// The offer is read at tap time from the runner, not from the item passed to SetupOffer.
		IAPs.BuyIAP(BundleRunner.CurrentOffer.Value, "bundle");
	}
}
