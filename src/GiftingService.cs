/*
 * Runs gift exchange between the player and Facebook friends. It keeps reactive lists of gifts
 * waiting to be opened and friends to send to. It also builds a weighted table from the "gifts"
 * resource, from which RandomizeGift draws rewards, so Init must have run before any draw. A send
 * joins the target IDs with commas and passes them to FacebookService. The next value on its
 * GiftsSent stream then decides, through the returned IDs, which send items are marked or removed.
 * BlockingState is raised while a send or an open-all is in progress and holds back request
 * refetches on app resume; per-friend gift timestamps gate daily gifting and gift-backs.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using GameDataEditor;
using UnityEngine.EventSystems;

public class GiftingService : IInitializable
{
    [Inject]
    private FacebookService facebook;

    [Inject]
    private GameService game;

    [Inject]
    private ConnectivityService connection;

    [Inject]
    private LocalizationService loc;

    [Inject]
    private TimeService timeService;

    [Inject]
    private UIState uiState;

    [Inject(Id="Root")]
    private GameObject root;

    [Inject]
    private RewardService rewardService;

    [Inject]
    private GiftingService Gifting;

    /// <summary>
    /// Static, so every instance of the service draws from one generator.
    /// </summary>
    private static readonly System.Random m_random = new System.Random();

    public UniRx.ReactiveCollection<GiftMenuItem> ReceiveItems = new UniRx.ReactiveCollection<GiftMenuItem>();
    public UniRx.ReactiveCollection<SendGiftMenuItem> SendItems = new UniRx.ReactiveCollection<SendGiftMenuItem>();
    private List<GiftData> m_giftDatas;
    /// <summary>
    /// Each entry pairs a number range with an index into m_giftDatas; the ranges are laid out one
    /// after another, so a single random number selects one entry.
    /// </summary>
    private List<UniRx.Tuple<Range<int>, int>> m_giftRandomizer = new List<UniRx.Tuple<Range<int>, int>>();
    public UniRx.ReactiveProperty<bool> BlockingState = new UniRx.ReactiveProperty<bool>();
    public UniRx.ReactiveProperty<bool> RefreshUI = new UniRx.ReactiveProperty<bool>();
    public UniRx.ReactiveProperty<bool> AddToSendUI = new UniRx.ReactiveProperty<bool>();
    public UniRx.ReactiveProperty<string> GiftOpenedFromID = new UniRx.ReactiveProperty<string>();
    public UniRx.ReactiveProperty<string> GiftSentToID = new UniRx.ReactiveProperty<string>();
    /// <summary>
    /// Built from a source that never emits, so its only values are those assigned to Value.
    /// </summary>
    public UniRx.ReactiveProperty<GiftOpened> GiftOpened = Observable.Never<GiftOpened>().ToReactiveProperty();
    public UniRx.ReactiveProperty<GiftSent> GiftSent = Observable.Never<GiftSent>().ToReactiveProperty();
    public UniRx.ReactiveProperty<bool> DailyGiftingAvailable = new UniRx.ReactiveProperty<bool>();
    public UniRx.ReactiveProperty<RewardGiven> GiftRewardGiven = Observable.Never<RewardGiven>().ToReactiveProperty();

    private List<string> m_devGiftData = new List<string>{"dev_1"};

    public GiftingService()
    {
    }

    /// <summary>
    /// Skip(1) drops the header row. Column 0 holds the reward text and column 1 the integer
    /// weight; int.Parse throws on a weight that is not an integer.
    /// </summary>
    private static List<GiftData> parseGiftData()
    {
        var tsv = TSVParser.parser.parseResource("gifts").Skip(1);

        List<GiftData> parsedData = tsv.Select(line => {
            return new GiftData(Reward.parseReward(line[0]), int.Parse(line[1]));
        }).ToList();

        return parsedData;
    }

    [Inject]
    private void Init()
    {
        m_giftDatas = parseGiftData();
        // Ranges are built in file order. With weights 3 and 5, entry 0 gets Minimum 1 and Maximum
        // 4, and entry 1 gets Minimum 5 and Maximum 10. Each next Minimum starts one past the
        // previous Maximum, so ranges do not overlap.
        for(int i = 0; i < m_giftDatas.Count; i++)
        {
            GiftData giftData = m_giftDatas[i];
            int previousEntry;
            if (m_giftRandomizer.Count > 0)
            {
                UniRx.Tuple<Range<int>, int> last = m_giftRandomizer.Last();
                previousEntry = last.Item1.Maximum + 1;
            }
            else
            {
                previousEntry = 1;
            }

            int entryMinimum = previousEntry;
            int entryMaximum = entryMinimum + giftData.weight;
            Range<int> entryRange = new Range<int>()
            {
                Minimum = entryMinimum,
                Maximum = entryMaximum
            };
            m_giftRandomizer.Add(new UniRx.Tuple<Range<int>, int>(entryRange, i));
        }

        // Zero session numbers are filtered out and the first non-zero one is skipped, so the
        // daily check runs only on later session changes.
        game.Player.SessionNumber
                .Where(sessionNo => sessionNo != 0)
                .Skip(1)
                .Subscribe(_ => {
                    DailyGiftingAvailable.SetValueAndForceNotify(CheckDailyGiftingAvailable());
                })
                .AddTo(root);
    }

    public void Initialize()
    {
        // Removes the first receive item whose sender matches the ID and destroys its game object;
        // an ID with no matching item is ignored.
        GiftOpenedFromID
        .Where(id => !string.IsNullOrEmpty(id))
        .Select(id => ReceiveItems.Where(itm => itm.Gift.FromID == id).FirstOrDefault())
        .Where(itm => itm != null)
        .Subscribe(itm => {
            itm.gameObject.DestroyAndNotify();
            ReceiveItems.Remove(itm);
        }).AddTo(root);

        GiftSentToID
        .Where(id => !string.IsNullOrEmpty(id))
        .Select(id => SendItems.Where(itm => itm.GiftItm.ToID == id).FirstOrDefault())
        .Where(itm => itm != null)
        .Subscribe(itm => {
            itm.gameObject.DestroyAndNotify();
            SendItems.Remove(itm);
        }).AddTo(root);

        // CombineLatest fires whenever either the pause state or the fetched flag changes.
        // Requests are refetched only while the app is not paused, player data is fetched and
        // nothing is blocking.
        Observable.EveryApplicationPause()
        .CombineLatest(facebook.PlayerDataFetched, (pause, fetched) => pause ? false : fetched)
        .Where(refresh => refresh && !BlockingState.Value)
        .Subscribe(_ => {
            facebook.GetAllRequests();
        })
        .AddTo(root);

        // Covers a resume that happens while blocked. It waits for the first moment BlockingState
        // turns false with player data fetched, then refetches once.
        Observable.EveryApplicationPause()
        .Where(pause => !pause && BlockingState.Value)
        .SelectMany(_ => BlockingState.Where(state => !state && facebook.PlayerDataFetched.Value).Take(1))
        .Subscribe(_ => {
            facebook.GetAllRequests();
        })
        .AddTo(root);

        // Signals a UI refresh each time either flag changes while both player data and gifts are
        // fetched.
        Observable.CombineLatest(facebook.PlayerDataFetched, facebook.GiftsFetched, (dataFetched, giftsFetched) => (!dataFetched ? false : giftsFetched))
        .Where(fetched => fetched)
        .Subscribe(_ => {
            RefreshUI.SetValueAndForceNotify(true);
        }).AddTo(root);

        facebook.NewFBFriends
                .Where(newfriends => newfriends && facebook.PlayerDataFetched.Value && facebook.GiftsFetched.Value)
                .Do(_ => Debuggable.debug(this, "REFRESHING SEND ITEMS FROM NEW FRIEND FARMERS ADDED"))
                .Subscribe(_ => {
                    AddToSendUI.SetValueAndForceNotify(true);
                    // Resetting the flag re-emits false, which the Where above filters out, so
                    // each new-friend signal is handled once.
                    facebook.NewFBFriends.Value = false;
                })
                .AddTo(root);

        GiftOpened.Subscribe(gift =>{
            GiveGiftReward(gift);
        })
        .AddTo(root);
    }

    /// <summary>
    /// Returns true only when the popup cooldown is positive, the popup cooldown has passed, and at
    /// least one friend's gift cooldown has also passed. It returns false when FBPlayers is empty.
    /// Times are in ticks, so a cooldown of 86400 seconds needs 864,000,000,000 ticks to elapse.
    /// </summary>
    private bool CheckDailyGiftingAvailable()
    {
        if(game.settings.GiftingPopupCooldown > 0)
        {
            TimeSpan span = TimeSpan.FromTicks(timeService.NowTicks() - game.Player.GiftsPopUpTimeStamp);

            if(span.TotalSeconds >= game.settings.GiftingPopupCooldown)
            {
                foreach(var fbPlayerItm in game.Player.FBPlayers)
                {
                    var fbPlayer = fbPlayerItm.Value;

                    TimeSpan giftspan = TimeSpan.FromTicks(timeService.NowTicks() - fbPlayer.GiftTimeStamp);

                    if(giftspan.TotalSeconds >= game.settings.GiftSendCooldown)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void GiveGiftReward(GiftOpened go)
    {
        Gift gift = go.Gift;

        Debuggable.debug(this, "Give player " + gift.data.reward.Type + "x" + gift.data.reward.Amount);
        game.Player.LifeTimeGiftsOpened++;

        // The reward result is copied into a new RewardGiven that also carries the transform from
        // the opening event. The copy is published through the injected GiftingService.
        RewardGiven rGiven = rewardService.AddBoosterOrResourceReward(gift.data.reward, IncomeType.GIFT);
        RewardGiven rew;
        rew = new RewardGiven
        {
            SlerpTransform = go.SlerpTransform,
            Before = rGiven.Before,
            After = rGiven.After,
            Reward = rGiven.Reward
        };

        Gifting.GiftRewardGiven.Value = rew;

        // Dev gifts record their first gift ID in DevGiftsOpened.
        if(gift.SenderType == GiftSenderType.Dev)
        {
            game.Player.DevGiftsOpened.Add(gift.GiftIDs[0]);
        }
    }

    /// <summary>
    /// Does nothing when there is no one to send to. The IDs are built as "a,b,c," and the trailing
    /// comma is removed.
    /// </summary>
    public void SendGiftAllFriends()
    {
        if(SendItems.Count > 0)
        {
            BlockingState.Value = true;
            string toIDs = string.Empty;

            foreach(var confirmedItms in SendItems)
            {
                toIDs += confirmedItms.GiftItm.ToID + ",";
            }

            toIDs = toIDs.Remove(toIDs.Length-1);

            // The subscription is made before the send so the result is not missed. Skip(1) passes
            // over the first value the stream delivers, and Take(1) then handles exactly one
            // result.
            facebook.GiftsSent
                    .Skip(1)
                    .Do(sent => Debuggable.debug(this, "GIFTS SENT CHANGED TO " + sent.ToString()))
                    .Take(1)
                    .Subscribe(success => {
                        GiftsSent(success);
                    })
                    .AddTo(root);
            
            SendGiftsFB(toIDs);
        }
    }

    public void AppRequestFromGiftingFB()
    {
        string message = loc.Text("CODE.mailbox.AppRequest.Message");
        string title = loc.Text("CODE.mailbox.AppRequest.Title");
        facebook.SendAppRequestFriendSelector(message, title);
    }

    public void SendGiftsFB(string toIDs)
    {
            string message = loc.Text("CODE.mailbox.Gift.Message");
            string title = loc.Text("CODE.mailbox.Gift.Title");
            facebook.GiftWithDirectRequest(toIDs, message, title);
    }

    /// <summary>
    /// On success, the trimmed ID list from Facebook picks the send items to mark as sent. On
    /// failure, a connection error is shown only when offline, and blocking is released either way.
    /// </summary>
    private void GiftsSent(bool success)
    {
        if(success && !string.IsNullOrEmpty(facebook.GiftsSentIDs.Value))
        {
            uiState.Notifications.OnNext(loc.Text("mailbox.ListItem.SentAFreeGift"));

            Debuggable.debug(this, "giftsSent, running animations");

            string ids = facebook.GiftsSentIDs.Value;
            // Assumes the value is non-empty, which the condition above guarantees.
            ids = ids.Remove(ids.Length-1); //remove last comma from fb response
            List<string> GiftsSentIDs = ids.Split(',').ToList();

            List<SendGiftMenuItem> confirmedSendItemsToUse = new List<SendGiftMenuItem>();
            // Matches against a snapshot of SendItems, since marking items sent may change the
            // collection.
            List<SendGiftMenuItem> confirmedSendItems = SendItems.ToList();

            foreach(var gSent in GiftsSentIDs)
            {
                foreach(var confirmedItms in confirmedSendItems)
                {
                    if(gSent == confirmedItms.GiftItm.ToID)
                    {
                        confirmedSendItemsToUse.Add(confirmedItms);
                    }
                }
            }

            foreach(var confirmedItms in confirmedSendItemsToUse)
            {
                confirmedItms.GiftSent(GiftSendType.SendToAll);
            }

        }
        else
        {
            if(!connection.InternetConnectionAvailable.Value)
            {
                uiState.Notifications.OnNext(loc.Text("CODE.GenericConnectionError.Text"));
            }

            BlockingState.Value = false;
        }

            
    }

    /// <summary>
    /// A coroutine that opens receive items one at a time and collects the senders who can be
    /// gifted back. It works on a copy because items are removed from ReceiveItems while gifts
    /// open, and changing a list during enumeration throws.
    /// </summary>
    public IEnumerator OpenGiftsOneByOne()
    {
        if(ReceiveItems.Count > 0)
        {
            BlockingState.Value = true;
            List<GiftMenuItem> tmp = ReceiveItems.ToList();
            string toIDs = string.Empty;

            foreach(var g in tmp)
            {
                // A sender is gifted back only if they are a known Facebook friend, not a dev
                // sender, and their gift cooldown has passed.
                if(g.Gift.SenderType != GiftSenderType.Dev && game.Player.FBPlayers.ContainsKey(g.Gift.FromID)) //remove duplicate gifts from opening
                {
                    FBPlayer fbPlayer = game.Player.FBPlayers[g.Gift.FromID];

                    TimeSpan giftspan = TimeSpan.FromTicks(timeService.NowTicks() - fbPlayer.GiftTimeStamp);
                    if(giftspan.TotalSeconds >= game.settings.GiftSendCooldown)
                    {
                        toIDs += g.Gift.FromID + ",";
                    }
                }
                
                g.OpenAll();
                // Waits until this gift finishes opening before starting the next, so openings
                // never overlap.
                yield return new WaitUntil(() => !g.Opening );

                if(g.FailedToOpen)
                {
                    // A failed open stops the loop and releases blocking; no gifts are sent back,
                    // even to senders already collected.
                    BlockingState.Value = false;
                    yield break;
                }
            }

            if(toIDs.Length > 0) {
                toIDs = toIDs.Remove(toIDs.Length-1); //remove last comma from toIDs

                GiftBack(toIDs, GiftSendType.ReciprocatedFromOpenAll);
            }
            else{
                // With no one to gift back, blocking is released here; otherwise GiftBack releases
                // it once the send result arrives.
                BlockingState.Value = false;
            }
        }
    }

    /// <summary>
    /// The result subscription is set up before the delayed send, so it catches the one result that
    /// follows. Blocking is released on that result whether the send succeeded or not.
    /// </summary>
    public void GiftBack(string toIDs, GiftSendType sendType)
    {        
        facebook.GiftsSent
                .Skip(1)
                .Take(1)
                .Subscribe(success => {
                    GiftsSentBack(success, sendType);
                    BlockingState.Value = false;
                })
                .AddTo(root);

        Observable.Return(true)
                  .Delay(TimeSpan.FromSeconds(1.5f)) //wait for other gift animations to finish
                  .Subscribe(_ => {
                      SendGiftsFB(toIDs);
                  })
                  .AddTo(root);
            
            
    }

    /// <summary>
    /// Raises GiftSent, then for each returned ID that matches a send item, stamps that friend's
    /// gift time and fires GiftSentToID. That event removes the item from SendItems, which is why
    /// the loop walks a snapshot.
    /// </summary>
    private void GiftsSentBack(bool success, GiftSendType sendType)
    {
        if(success && !string.IsNullOrEmpty(facebook.GiftsSentIDs.Value))
        {
            GiftSent.Value = new GiftSent(sendType);

            string ids = facebook.GiftsSentIDs.Value;
            ids = ids.Remove(ids.Length-1); //remove last comma from fb response
            List<string> GiftsSentIDs = ids.Split(',').ToList();

            List<SendGiftMenuItem> confirmedSendItems = SendItems.ToList();

            foreach(var gSent in GiftsSentIDs)
            {
                foreach(var confirmedItms in confirmedSendItems)
                {
                    if(confirmedItms.GiftItm.ToID == gSent)
                    {
                        Debuggable.debug(this, "found a player in the send list that we sent a gift back already");
                        GiftSentToPlayer(confirmedItms.GiftItm.ToID);
                        GiftSentToID.SetValueAndForceNotify(confirmedItms.GiftItm.ToID);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Counts the send even when the ID is not a known friend; the timestamp, which later cooldown
    /// checks read, is set only for known friends.
    /// </summary>
    public void GiftSentToPlayer(string toID)
    {
        Debuggable.debug(this, "Sent a gift to player " + toID);
        game.Player.LifeTimeGiftsSent++;

        FBPlayer fbPlayer;
        if(game.Player.FBPlayers.TryGetValue(toID, out fbPlayer)){
            fbPlayer.GiftTimeStamp = timeService.NowTicks();
        }
    }

    /// <summary>
    /// Draws one entry from the weighted table. Draws that land on a suitcase reward are retried,
    /// up to 200 times. After that, it returns the non-suitcase entry with the highest weight; on a
    /// tie the earliest one wins, because the comparison is strictly greater. The table must hold
    /// at least one entry, or Last() throws.
    /// </summary>
    public GiftData RandomizeGift(int triedTimes=0)
    {
        int maxRange;
        // One past the last Maximum, because Random.Next excludes its upper bound. With weights 3
        // and 5, maxRange is 11 and r falls in 1 through 10.
        maxRange = m_giftRandomizer.Last().Item1.Maximum + 1;

        int r = m_random.Next(1, maxRange);

        int giftSameIndex;
        // Picks the first range that contains r.
        giftSameIndex = m_giftRandomizer.First(entry => entry.Item1.ContainsValue(r)).Item2;

        GiftData giftData = m_giftDatas[giftSameIndex];

        if(giftData.reward.isSuitcaseReward())
        {
            if(triedTimes < 200)
            {
                return RandomizeGift(triedTimes + 1);
            }
            else
            {
                int maxWeight = 0;
                // Starts from the drawn suitcase gift, so it is returned when no non-suitcase
                // entry has a positive weight.
                GiftData nonSuitCaseData = giftData;

                for(int i = 0; i < m_giftDatas.Count; i++)
                {
                    if(m_giftDatas[i].weight > maxWeight && !m_giftDatas[i].reward.isSuitcaseReward())
                    {
                        nonSuitCaseData = m_giftDatas[i];
                        maxWeight = nonSuitCaseData.weight;
                    }
                }

                return nonSuitCaseData;
            }

            
        }
        
        return m_giftDatas[giftSameIndex];
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by callers show up in later calls.
    /// </summary>
    public List<string> GetDevGifts()
    {
        return m_devGiftData;
    }

    //will return empty list if global file config is returned null
    public static List<string> JSONToDevGiftIDs(JSONObject obj)
    {
        List<string> devGiftChoicesIDs = new List<string>();

        if(obj != null)
        {
            // Keeps the element order and takes each element's str value.
            for(int i = 0; i < obj.Count; ++i) 
            {
                devGiftChoicesIDs.Add(obj[i].str);
            }
        }

        return devGiftChoicesIDs;
    }
}

/// <summary>
/// Used in two forms. A received gift carries data, the sender and one gift ID; a send target
/// carries only ToID and ToName, leaving data and GiftIDs null.
/// </summary>
public class Gift
{
    public GiftData data;
    public string FromID;
    public string FromName;
    public string ToID;
    public string ToName;
    public List<string> GiftIDs;
    public GiftSenderType SenderType;


    public Gift(GiftData gd, string fromid, string fromname, string giftID, GiftSenderType senderType = GiftSenderType.FBFriend)
	{
        data = gd;
        FromID = fromid;
        FromName = fromname;
        GiftIDs = new List<string>();
        GiftIDs.Add(giftID);
        SenderType = senderType;
	}

    public Gift(string toID, string toName)
    {
        ToID = toID;
        ToName = toName;
    }
}

public class GiftData
{
    public Reward reward;
    /// <summary>
    /// Sets how wide this gift's range is in the randomizer table built by Init.
    /// </summary>
    public int weight; //chance to get this gift

    public GiftData(Reward gr, int w)
	{
        reward = gr;
        weight = w;
	}

}

public class GiftOpened {
    public Gift Gift;
    public GiftOpenType OpenType;
    public GiftSenderType SenderType;
    public string ReceivedIn;
    public Transform SlerpTransform;

    public GiftOpened()
    {
    }

    /// <summary>
    /// If Gift or its data is null, the exception is caught. Entries added before the failure are
    /// kept and an "Error" entry is added.
    /// </summary>
    public Dictionary<string, string> asDictionary()
    {
        Dictionary<string, string> gOpen = new Dictionary<string, string>();

        try
        {
            gOpen.Add("RewardType", Gift.data.reward.Type.ToString());
            gOpen.Add("RewardAmount", Gift.data.reward.Amount.ToString());
            gOpen.Add("OpenType", OpenType.ToString());
            gOpen.Add("SenderType", SenderType.ToString());
            gOpen.Add("ReceivedIn", ReceivedIn);
        }
        catch (Exception e)
        {
            gOpen.Add("Error", e.Message);
        }

        return gOpen;
    }
}

public class GiftSent
{
    public GiftSendType SendType;
    public string ReasonSent;

    public GiftSent(GiftSendType sendType, string reason = "FromMailbox")
    {
        SendType = sendType;
        ReasonSent = reason;
    }

    /// <summary>
    /// Any exception is caught and reported in an "Error" entry.
    /// </summary>
    public Dictionary<string, string> asDictionary() 
    {
        Dictionary<string, string> gSent = new Dictionary<string, string>();

        try
        {
            gSent.Add("SendType", SendType.ToString());
            gSent.Add("ReasonSent", ReasonSent);
        }
        catch (Exception e)
        {
            gSent.Add("Error", e.Message);
        }

        return gSent;
    }
}
