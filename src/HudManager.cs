/*
 * Drives the HUD by subscribing to purchase, ad, gifting, reward and player streams and turning
 * them into on-screen feedback: rolling currency counters, notification banners, menu changes and
 * particles flying toward HUD anchors. Init runs when the object is injected and wires every
 * stream, tying each subscription to this component's lifetime with AddTo. Purchase and gift
 * messages are pushed into uiState.Notifications, and that same stream feeds
 * ShowNotificationBanner, so every publisher ends up as a banner. The static time formatters are
 * also used by other UI, such as the bundle offer button. FlyingResource holds the start point,
 * trigger, duration and direction of a single flight.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Big;
using System.Linq;
public class HudManager : MonoBehaviour
{
    [Inject] GameService game;
    [Inject] GameInstantiator instantiator;
    [Inject] PlayerData player;
    [Inject] IAPService iaps;
    [Inject] UIState uiState;
    [Inject] AdService ads;
    [Inject] CarnivalRunner carnival;
    [Inject] LocalizationService Localization;
    [Inject] GiftingService Gifting;
    [Inject] VisualRewardRunner Rewards;
    [Inject] private IAPService IAPs;
    [Inject] private Economies Economy;

    public GameObject Currencies;
    public GameObject CarnivalObjects;
    public GameObject PlantToggleGroup;

    public Animator CoinParticleHitAnimator;
    public Animator CarnivalCoinParticleHitAnimator;
    public Animator HeartParticleHitAnimator;
    public Animator XpParticleHitAnimator;
    public GameObject NotificationBanner;
    public Transform NotificationBannerPoolTransform;

    public GameObject AdSkippedPopup;
    public GameObject AdFailedPopup;

    public Camera UICamera;

    [Header("Slerps")]
    public PoolManager CoinPool;
    public PoolManager HeartPool;
    [SerializeField] SlerpManager GemSlerp;
    [SerializeField] SlerpManager CoinSlerp;
    [SerializeField] SlerpManager HeartSlerp;
    [SerializeField] SlerpManager XpSlerp;
    [SerializeField] SlerpManager SuitcaseSlerp;
    [SerializeField] SlerpManager SuitcaseSilverSlerp;
    [SerializeField] SlerpManager SuitcaseGoldSlerp;
    [SerializeField] SlerpManager SuitcaseDiamondSlerp;

    [Header("Rolling Texts")]
    [SerializeField] private RollingTextManager GemText;
    [SerializeField] private RollingTextManager CoinText;

    /// <summary>
    /// Zenject calls this method after field injection. Every subscription is disposed when this
    /// component is destroyed.
    /// </summary>
    [Inject]
    private void Init()
    {
        IAPs.IAPCompleted.Subscribe(iap =>
        {
            uiState.Notifications.OnNext(IAPNotifyText(iap.Item));
        }).AddTo(this);

        // Only non-completions whose status is exactly "Failed" show a message. Other statuses
        // stay silent.
        IAPs.IAPNotCompleted.Where(iap => iap.Status == "Failed")
            .Subscribe(iap =>
        {
            uiState.Notifications.OnNext(Localization.Text("IapNotification.NotCompleted.Text"));
        }).AddTo(this);

        player.Money.Subscribe((money) =>
        {
            CoinText.SetTarget(money);
        }).AddTo(this);

        player.Gems.Subscribe((gems) =>
        {
            GemText.SetTarget(gems);
        }).AddTo(this);

        // PurchaseInProgress is split into two filtered subscriptions. True shows the blocking
        // popup and false closes menus.
        iaps.PurchaseInProgress.Where(inprogress => inprogress).Subscribe(_ => OpenBlockingPopUp()).AddTo(this);
        iaps.PurchaseInProgress.Where(inprogress => !inprogress).Subscribe(_ => CloseBlockingPopUp()).AddTo(this);

        // Ad failures are re-published into uiState.FailedAds instead of being handled here.
        // Anything else that pushes into FailedAds also opens the mapped menu through the next
        // subscription.
        ads.AdsFailed.Subscribe(uiState.FailedAds.OnNext).AddTo(this);
        Observable.Select<AdWatched, Menu>(
            uiState.FailedAds, f => failedAdToMenu(f))
            .Subscribe(menu => uiState.MenuOpen.Value = menu).AddTo(this);

        uiState.Notifications.Subscribe(ShowNotificationBanner).AddTo(this);
        uiState.FlyingCoins.Subscribe(SlerpCoinToHUD).AddTo(this);
        // XP flights use a SlerpManager rather than the pooled particles. FlyType picks whether
        // the flight starts from a world point or a HUD point.
        uiState.FlyingXp.Subscribe((xp) =>
        {
            if (xp.FlyType == FlyType.WorldToHud)
            {
                XpSlerp.SlerpFromWorld(xp.From);
            }
            else
            {
                XpSlerp.SlerpFromHud(xp.From);
            }
        }).AddTo(this);
        uiState.FlyingHearts.Subscribe(SlerpHeartToHUD).AddTo(this);

        // GiftRewardGiven has two separate subscribers. Particles and the banner are independent,
        // and reward-runner rewards further down get particles only.
        Gifting.GiftRewardGiven.Subscribe(giftGiven =>
        {
            SpawnParticles(giftGiven);
        }).AddTo(this);

        Gifting.GiftRewardGiven.Subscribe(giftGiven =>
        {
            GiftNotificaiton(giftGiven);
        }).AddTo(this);

        Rewards.RewardGiven.Subscribe(giftGiven =>
        {
            SpawnParticles(giftGiven);
        }).AddTo(this);
    }

    /// <summary>
    /// Gem purchases report their reward amount. Other items look up their bundle by product ID and
    /// use that bundle's thank-you text. If no bundle matches, the completed text gets an empty
    /// amount.
    /// </summary>
    private string IAPNotifyText(IAPItem item)
    {
        if (item.IAPType == IAPItemType.Gems)
        {
            return Localization.Text(
                "IapNotification.Completed.Text", item.Reward.Amount.ToString());
        }
        else
        {
            var data = Economy.IAPBundles.Find(b => b.ID == item.ProductID);
            if (data != null)
                return Localization.Text(data.LocThankYou);
            else
                return Localization.Text(
                    "IapNotification.Completed.Text", string.Empty);
        }
    }

    /// <summary>
    /// Marks the scene as started 0.1 s after Start. AddTo cancels the delayed write if this object
    /// is destroyed first.
    /// </summary>
    void Start()
    {
        Observable.Return(true)
            .Delay(TimeSpan.FromSeconds(0.1))
            .Subscribe(_ => game.SceneStarted.Value = true).AddTo(this);
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws on a name that is not a Menu member.
    /// </summary>
    public void OpenMenu(string menu)
    {
        Menu menuEnum = (Menu)Enum.Parse(typeof(Menu), menu);
        uiState.MenuOpen.Value = menuEnum;
    }

    /// <summary>
    /// Names that are valid Menu members but fail isParentMenu are ignored without error.
    /// </summary>
    public void OpenParentMenu(string menu)
    {
        Menu menuEnum = (Menu)Enum.Parse(typeof(Menu), menu);
        if (menuEnum.isParentMenu())
        {
            uiState.ParentMenuOpen.Value = menuEnum;
        }
    }

    public void CloseMenus(string ReasonForClosingMenu)
    {
        uiState.CloseMenus(ReasonForClosingMenu);
    }

    public void CloseParentMenu(string ReasonForClosingMenu)
    {
        uiState.CloseParentMenu(ReasonForClosingMenu);
    }

    private void OpenBlockingPopUp()
    {
        Debuggable.debug(this, "Open blocking popup.");
        uiState.MenuOpen.Value = Menu.BlockingPopUp;
    }

    /// <summary>
    /// Goes through CloseMenus, so whatever menu is open closes, not only the blocking popup.
    /// </summary>
    private void CloseBlockingPopUp()
    {
        Debuggable.debug(this, "Close blocking popup.");
        CloseMenus("ClosingBlockingPopup");
    }

    /// <summary>
    /// Each message creates a new banner instance. Parenting with worldPositionStays false lets the
    /// container's layout place it. SetAsFirstSibling puts it first in the child order, and the
    /// instance is destroyed after 2 seconds.
    /// </summary>
    private void ShowNotificationBanner(string st = "")
    {
        Debuggable.debug(this, "ShowNotificationBanner: " + st);
        var notification = instantiator.Instantiate(NotificationBanner);
        notification.transform.SetParent(NotificationBannerPoolTransform, false); ;
        notification.transform.SetAsFirstSibling();
        notification.GetComponent<NotificationItem>().SetupNotification(st);
        Destroy(notification.gameObject, 2.0f);
    }

    /// <summary>
    /// Example mappings: Failed on Vintra gives AdFailedVintra, Failed on any other network gives
    /// AdFailed, and every other result stays AdSkipped.
    /// </summary>
    private Menu failedAdToMenu(AdWatched watched)
    {
        AdService.V2PShowResult result = watched.result;
        Menu menu = Menu.AdSkipped;

        if (result == AdService.V2PShowResult.Failed
            && watched.network == AdNetwork.Vintra)
            menu = Menu.AdFailedVintra;
        else if (result == AdService.V2PShowResult.Failed)
            menu = Menu.AdFailed;

        return menu;
    }

    /// <summary>
    /// While the carnival event is on, coins fly to the carnival counter's animator instead.
    /// UICamera is passed only for WorldToHud flights. HUD-origin flights use the overload without
    /// it.
    /// </summary>
    private void SlerpCoinToHUD(FlyingResource c)
    {
        Animator uiParticleAnimator = !carnival.CarnivalEventOn.Value ? CoinParticleHitAnimator : CarnivalCoinParticleHitAnimator;
        SlerpParticle particles = CoinPool.GetPooledComponent<SlerpParticle>();
        var to = uiParticleAnimator.gameObject.transform.position;

        if (c.FlyType == FlyType.WorldToHud)
        {
            particles.SlerpParticlesToUI(c.From, to, c.JourneyTime, uiParticleAnimator, c.AnimatorTrigger, UICamera);
        }
        else
        {
            particles.SlerpParticlesToUI(c.From, to, c.JourneyTime, uiParticleAnimator, c.AnimatorTrigger);
        }
    }

    /// <summary>
    /// Unlike coins, hearts always pass UICamera whatever their FlyType.
    /// </summary>
    private void SlerpHeartToHUD(FlyingResource c)
    {
        SlerpParticle particles = HeartPool.GetPooledComponent<SlerpParticle>();
        var to = HeartParticleHitAnimator.gameObject.transform.position;

        particles.SlerpParticlesToUI(
            c.From,
            to,
            c.JourneyTime,
            HeartParticleHitAnimator,
            c.AnimatorTrigger,
            UICamera);
    }

    /// <summary>
    /// Hours appear only when whole hours are above zero, minutes when hours or minutes are above
    /// zero, and seconds always. Each unit keeps a trailing space. Examples: 3725 gives "1h 2m 5s
    /// ", 3605 gives "1h 0m 5s ", 65 gives "1m 5s ", and -5 gives "0s " because negative seconds
    /// are clamped.
    /// </summary>
    public static string formatSeconds(float seconds)
    {
        var timeSpan = TimeSpan.FromSeconds(seconds);
        var h = (int)timeSpan.TotalHours;
        var hoursStr = h <= 0 ? string.Empty : string.Format("{0}h ", h);
        var minsStr = h <= 0 && timeSpan.Minutes <= 0 ? string.Empty : string.Format("{0}m ", timeSpan.Minutes);
        var secsStr = Math.Max(0, timeSpan.Seconds).ToString() + "s ";
        return hoursStr + minsStr + secsStr;
    }

    /// <summary>
    /// Keeps only the two largest units. Examples: 3725 gives "1h 2m ", 3605 gives "1h 0m ", 125
    /// gives "2m 5s ", and 45 gives "45s ".
    /// </summary>
    public static string formatSecondsShort(float seconds)
    {
        var timeSpan = TimeSpan.FromSeconds(seconds);
        var h = (int)timeSpan.TotalHours;
        var h_str = h <= 0 ? string.Empty : string.Format("{0}h ", h);
        var m_str = h <= 0 && timeSpan.Minutes <= 0 ? string.Empty : string.Format("{0}m ", timeSpan.Minutes);
        var s_str = Math.Max(0, timeSpan.Seconds).ToString() + "s ";

        if (h > 0)
            return h_str + m_str;
        else if (timeSpan.Minutes > 0)
            return m_str + s_str;
        else
            return s_str;
    }

    /// <summary>
    /// Maps a reward type to the flight visual for its HUD counter. Both coin multipliers share
    /// CoinSlerp. Types without a case, such as addToHours and addToDays, return null, and the
    /// caller then skips particles.
    /// </summary>
    private SlerpManager rewardSlerpManager(RewardType rewardType)
    {
        switch (rewardType)
        {
            case RewardType.addToGems:
                return GemSlerp;
            case RewardType.multiplyLove:
                return HeartSlerp;
            case RewardType.multiplyCoins:
            case RewardType.multiplyCoinRate:
                return CoinSlerp;
            case RewardType.addToSuitcases:
                return SuitcaseSlerp;
            case RewardType.addToSilverSuitcases:
                return SuitcaseSilverSlerp;
            case RewardType.addToGoldenSuitcases:
                return SuitcaseGoldSlerp;
            case RewardType.addToDiamondSuitcases:
                return SuitcaseDiamondSlerp;
            case RewardType.addToExp:
                return XpSlerp;
            default:
                return null;
        }
    }

    void SpawnParticles(RewardGiven rewardGiven)
    {
        // The particle count is the actual gain (After minus Before) rounded and capped at 10, so
        // large gains still produce at most 10 flights.
        var amount = BigDouble.Min(10, (rewardGiven.After - rewardGiven.Before).RoundSmall()).ToInt();
        var sm = rewardSlerpManager(rewardGiven.Reward.Type);
        if (sm != null)
        {
            SlerpRewardParticles(sm, rewardGiven, amount);
        }
    }

    /// <summary>
    /// Gem, hour and day messages show the reward's configured amount. Multiplier and suitcase
    /// messages show the real change, After minus Before, formatted with ToString(2) or
    /// ToString(1). Types with no case show no banner.
    /// </summary>
    void GiftNotificaiton(RewardGiven rewardGiven)
    {
        var rewardType = rewardGiven.Reward.Type;

        switch (rewardType)
        {
            case RewardType.addToGems:
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.addToGems", rewardGiven.Reward.Amount.ToString()));
                break;
            case RewardType.multiplyLove:
                var amountLove = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.multiplyLove", amountLove.ToString(2)));
                break;
            case RewardType.multiplyCoins:
            case RewardType.multiplyCoinRate:
                var amountCoin = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.multiplyCoins", amountCoin.ToString(2)));
                break;
            case RewardType.addToHours:
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.addToHours", rewardGiven.Reward.IntAmount().ToString()));
                break;
            case RewardType.addToDays:
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.addToDays", rewardGiven.Reward.IntAmount().ToString()));
                break;
            case RewardType.addToSuitcases:
                var amountSuitcase = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.addToSuitcases", amountSuitcase.ToString(1)));
                break;
            case RewardType.addToSilverSuitcases:
                var amountSilverSuitcase = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.addToSilverSuitcases", amountSilverSuitcase.ToString(1)));
                break;
            case RewardType.addToGoldenSuitcases:
                var amountGoldSuitcase = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.addToGoldenSuitcases", amountGoldSuitcase.ToString(1)));
                break;
            case RewardType.addToDiamondSuitcases:
                var amountDiamondSuitcase = rewardGiven.After - rewardGiven.Before;
                uiState.Notifications.OnNext(
                    Localization.Text("CODE.mailbox.Gift.addToDiamondSuitcases", amountDiamondSuitcase.ToString(1)));
                break;
        }
    }

    /// <summary>
    /// Starts one flight per Update frame for amount frames, so 10 particles are spread over 10
    /// frames, and an amount of 0 starts none. A flight starts from the HUD when SlerpFromHud is
    /// set or there is no transform, falling back to this object's position when no transform
    /// exists. Otherwise it starts from the transform's world position, read again on each frame.
    /// </summary>
    void SlerpRewardParticles(SlerpManager sm, RewardGiven rewardGiven, int amount)
    {
        amount = Mathf.Min(amount, 10);
        Observable.Take(
            Observable.IntervalFrame(1, FrameCountType.Update),
            amount).Subscribe(_ =>
        {
            if (rewardGiven.SlerpFromHud || rewardGiven.SlerpTransform == null)
            {
                sm.SlerpFromHud(rewardGiven.SlerpTransform != null ? rewardGiven.SlerpTransform.position : transform.position);
            }
            else
            {
                sm.SlerpFromWorld(rewardGiven.SlerpTransform.position);
            }
        }).AddTo(this);
    }
}

/// <summary>
/// Payload for coin and heart flights pushed through uiState. By default it plays the "Coinhit"
/// trigger over 0.6 s from a world point.
/// </summary>
public class FlyingResource
{
    public Vector3 From;
    public string AnimatorTrigger;
    public float JourneyTime;
    public FlyType FlyType;

    public FlyingResource(
        Vector3 f,
        string trigger = "Coinhit",
        float journeyTime = 0.6f,
        FlyType flyType = FlyType.WorldToHud
    )
    {
        From = f;
        AnimatorTrigger = trigger;
        JourneyTime = journeyTime;
        FlyType = flyType;
    }
}
