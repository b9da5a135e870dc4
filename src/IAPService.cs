/*
 * Loads in-app purchase items from the "iap" TSV resource into a static table keyed by product ID.
 * It starts the store layer the first time an internet connection is reported available, and
 * exposes purchase events as reactive properties. Init either copies the fetched flag from an
 * existing UnityIAPs instance, or parses the table, records base gem amounts and rescales gem
 * rewards whenever GemPackFactor changes. BuyIAP publishes IAPStarted, then either passes the
 * product ID to the store controller or publishes IAPNotCompleted. IAPItem wraps one row plus its
 * store metadata and derives price and title text from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UniRx;
using Zenject;


public class IAPService
{
	/// <summary>
	/// Static, so it is shared across instances; Init replaces it with a fresh parse and
	/// SetGemFactor looks items up in it.
	/// </summary>
	public static Dictionary<string, IAPItem> Items = new Dictionary<string, IAPItem>();
	public static IAPService CurrentInstance = null;

	[Inject(Id = "Root")]
	GameObject Root;
	
	[Inject]
	ConnectivityService ConnectivityService;

	/// <summary>
	/// Built from a never-emitting source with no initial value, so subscribers receive nothing
	/// until the first assignment.
	/// </summary>
	public ReactiveProperty<IAPStarted> IAPStarted = Observable.Never<IAPStarted>().ToReactiveProperty();
	public ReactiveProperty<IAPNotCompleted> IAPNotCompleted = Observable.Never<IAPNotCompleted>().ToReactiveProperty();
	
	public ReactiveProperty<IAPTransactionState> IAPCompleted = Observable.Never<IAPTransactionState>().ToReactiveProperty();
	public ReactiveProperty<IAPTransactionState> IAPValidated = Observable.Never<IAPTransactionState>().ToReactiveProperty();

	public ReactiveProperty<bool> ProductDataFetched = new ReactiveProperty<bool>(false);
	/// <summary>
	/// Set with SetValueAndForceNotify so a repeated true still notifies subscribers.
	/// </summary>
	public ReactiveProperty<bool> PurchaseInProgress = Observable.Never<bool>().ToReactiveProperty();

	[Inject]
	public PlayerData Player;
	public bool HasSale = false;

	public ReactiveProperty<float> GemPackFactor = new ReactiveProperty<float>(1f);

	/// <summary>
	/// Holds unscaled gem amounts so each factor multiplies the base value: a base of 100 gives 150
	/// at factor 1.5, then 200 at factor 2, not 300.
	/// </summary>
	static Dictionary<string, float> GemAmounts = new Dictionary<string, float>();

	public IAPItem CurrentlyActiveIAP;

	public static Dictionary<string, IAPItem> ParseIAPs()
	{
		// Skip(1) drops the header row.
		var unparsed = TSVParser.parser.parseResource("iap").Skip(1);

		// Column layout: 0 product ID, 1 type, 2 name, 3 main reward, 4 to 7 extra rewards, 8
		// bonus item, 9 on-sale flag (default false), 10 original product ID (default null); empty
		// reward cells become null.
		var items = unparsed.Select(line => new IAPItem(
			line[0],
			line.asEnum<IAPItemType>(1, line.toError<IAPItemType>()),
			line[2],
			ParseRewardOrNull(line[3]),
			ParseRewardOrNull(line[4]),
			ParseRewardOrNull(line[5]),
			ParseRewardOrNull(line[6]),
			ParseRewardOrNull(line[7]),
			line.asEnum<IAPBonusItemType>(8, line.toError<IAPBonusItemType>()),
			line.asBool(9, _ => false),
			line.asString(10, _ => null)
		)).ToList();

		foreach(var item in items)
		{
			if (item.IAPType == IAPItemType.Gems)
			{
				// A Gems row needs a reward in column 3, because Reward.Amount is read here.
				GemAmounts[item.ProductID] = item.Reward.Amount;
			}
		}
		
		// ToDictionary throws if two rows share a product ID.
		return items.ToDictionary(t => t.ProductID, t => t);
	}

	static Reward ParseRewardOrNull(string str)
	{	if (string.IsNullOrEmpty(str)) return null;
		return Reward.parseReward(str);
	}

	[Inject]
	public void Init()
	{	Debug.Log("Initialising IAPService.");

		// Assigned before the early return, so it points at the latest injected service in both
		// branches.
		CurrentInstance = this;

		// When the store layer already exists, only the fetched flag is copied; parsing, sale
		// detection and both subscriptions are skipped.
		if (UnityIAPs.Instance != null)
		{	ProductDataFetched.Value = UnityIAPs.Instance.DataFetched;
			return;
		}

		Items = IAPService.ParseIAPs();
		// True only if some on-sale item's name starts with "city.iap".
		this.HasSale = Items.Any(i => i.Value.OnSale && i.Value.Name.StartsWith("city.iap"));
		
		// The property emits its current value on subscribe, so gem rewards are scaled by 1 right
		// away; the forced notify tells listeners of a change even though the flag's value is
		// unchanged.
		GemPackFactor
			.Subscribe((factor) => { SetGemFactor(factor); ProductDataFetched.SetValueAndForceNotify(ProductDataFetched.Value); })
			.AddTo(Root);

		// Take(1) makes the store start only once, on the first available connection; both
		// subscriptions end with Root.
		ConnectivityService.InternetConnectionAvailable
			.Where(avail => avail)
			.Take(1)
			.Subscribe(_ => InitIAPs())
			.AddTo(Root);
	}

	void SetGemFactor(float gemFactor)
	{
		foreach(var amount in GemAmounts)
		{	
			IAPItem item = null;
			// Amounts whose product ID is absent from Items are skipped.
			Items.TryGetValue(amount.Key, out item);

			if (item != null)
			{
				item.Reward.Amount = amount.Value * gemFactor;
			}
		}
	}

	void InitIAPs()
	{	Debug.Log("IAPService: Preparing to fetch store data.");

		UnityIAPs iaps = new UnityIAPs();
	}

	public void BuyIAP(IAPItem item, string placement)
	{
		Debug.Log("BuyIAP: " + item.ProductID + " placement " + placement);

		// Published before the store check, so every call produces a started event followed by
		// either a purchase request or IAPNotCompleted.
		IAPStarted.Value = new IAPStarted(item, placement);

		if (UnityIAPs.Instance != null && UnityIAPs.Instance.StoreController != null)
		{
			CurrentlyActiveIAP = item;
			PurchaseInProgress.SetValueAndForceNotify(true);
			UnityIAPs.Instance.StoreController.InitiatePurchase(item.ProductID);
		}
		else
		{
			IAPNotCompleted.Value = new IAPNotCompleted(item, "Failed", "UnityIAPs not initialized.");
		}
	}

	public void RestorePurchases()
	{
		// Does nothing when the store controller is not ready.
		if (UnityIAPs.Instance != null && UnityIAPs.Instance.StoreController != null)
		{	UnityIAPs.Instance.RestorePurchases();
		}
	}
}

public class IAPNotCompleted
{
	public IAPItem Item;
	public string Status;
	public string Error;

	public IAPNotCompleted(IAPItem itm, string s, string e)
	{
		Item = itm;
		Status = s; 
		Error = e; 
	}
	/// <summary>
	/// Empty fields are written as "null"; a null Item makes the exception message the "Error"
	/// value instead.
	/// </summary>
	public Dictionary<string, string> asDictionary()
	{
		var dict = new Dictionary<string, string>();
		try
		{
			dict.Add("ProductID", !String.IsNullOrEmpty(Item.ProductID) ? Item.ProductID : "null");
			dict.Add("Status", !String.IsNullOrEmpty(Status) ? Status : "null");
			dict.Add("Error", !String.IsNullOrEmpty(Error) ? Error : "null");
		} catch (Exception e){ dict.Add("Error", e.Message); }

		return dict;
	}
}

public class IAPStarted
{
	public IAPItem Item;
	public string Placement;

	public IAPStarted(IAPItem itm, string p)
	{
		Item = itm;
		Placement = p; 
	}
	public Dictionary<string, string> asDictionary()
	{
		var dict = new Dictionary<string, string>();
		try
		{
			dict.Add("ProductID", Item.ProductID);
			dict.Add("Placement", Placement);
		} catch (Exception e){ dict.Add("Error", e.Message); }

		return dict;
	}
}

public class IAPItem
{
	public Reward Reward {get; private set;}
	public IAPBonusItemType BonusItem {get; private set;}
	public string ProductID {get; private set;}
	public string OriginalProductID {get; private set;}
	public string Name {get; private set;}
	public IAPItemType IAPType {get; private set;}

	/// <summary>
	/// Sized by NumExtraRewards to hold the constructor's four extra rewards.
	/// </summary>
	public Reward[] ExtraReward = new Reward[NumExtraRewards];
	public const int NumExtraRewards = 4;

	ProductMetadata storeProduct;
	public ReadOnlyReactiveProperty<string> ReactivePriceString;

	public bool OnSale;

	public ProductMetadata StoreProduct
	{
		get { return storeProduct; }
		// Updates the reactive copy too, so ReactivePriceString recomputes.
		set
		{
			storeProduct = value;
			reactiveStoreProduct.Value = value;
		}
	}
	ReactiveProperty<ProductMetadata> reactiveStoreProduct = new ReactiveProperty<ProductMetadata>();

	/// <summary>
	/// Without store data the reward amount serves as the price.
	/// </summary>
	public decimal PriceOrDefault => StoreProduct != null ? StoreProduct.localizedPrice : (decimal) (Reward.Amount);
	public string PriceStringOrNull => StoreProduct != null ? StoreProduct.localizedPriceString : null;

	public IAPItem(string id, IAPItemType type, string name,
		Reward reward, Reward extraReward1, Reward extraReward2, Reward extraReward3, Reward extraReward4,
		IAPBonusItemType bonusItem, bool onSale = false, string originalId = null)
	{
		this.ProductID = id;
		this.Name = name;
		this.IAPType = type;
		this.Reward = reward;
		
		this.OriginalProductID = originalId;

		this.ExtraReward[0] = extraReward1;
		this.ExtraReward[1] = extraReward2;
		this.ExtraReward[2] = extraReward3;
		this.ExtraReward[3] = extraReward4;

		this.BonusItem = bonusItem;

		this.OnSale = onSale;

		// Starts as null because the store product is initially null.
		ReactivePriceString = 
			reactiveStoreProduct
			.Select(_ => PriceStringOrNull)
			.ToReadOnlyReactiveProperty();
	}

	public string TitleOrNull
	{
		get 
		{
			string fixedTitle = null;
			try
			{
				if (StoreProduct != null)
				{
					// For "Gem Pack (City)", "(" is at 9, so 8 characters are kept, giving "Gem
					// Pack" without the trailing space; without "(" or with it at index 0, the
					// whole title is kept.
					int stripValue = StoreProduct.localizedTitle.IndexOf("(") - 1;
					if (stripValue<0)
						stripValue = StoreProduct.localizedTitle.Length;
						
					 fixedTitle = StoreProduct.localizedTitle.Substring(0, stripValue);
				}
			}
			catch(Exception e)
			{
				UnityEngine.Debug.Log("Error in parsing localizedTitle " + e);
			}
			
			return fixedTitle;
		}
	}

	public Dictionary<string, string> asDictionary()
	{
		var dict = new Dictionary<string, string>();
		try
		{
			// Unlike TitleOrNull, a null StoreProduct throws here and the result holds only an
			// "Error" entry.
			int stripValue = StoreProduct.localizedTitle.IndexOf("(") - 1;
			if (stripValue<0)
				stripValue = StoreProduct.localizedTitle.Length;
				
			 string fixedTitle = StoreProduct.localizedTitle.Substring(0, stripValue);

			dict.Add("Title", fixedTitle);
			dict.Add("Description", StoreProduct.localizedDescription);
			dict.Add("Price", StoreProduct.localizedPrice.ToString());
		} catch (Exception e){ dict.Add("Error", e.Message); }

		return dict;
	}
}
