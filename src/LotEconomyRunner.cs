/*
 * Runs the income cycle of one lot: it derives reactive prices, milestones, time and profit
 * multipliers, round length and per-round profit from the lot's state, the player's upgrades and
 * other runners. Time is counted in ticks, 10,000,000 per second. A round starts when Started is
 * set to the current tick and is complete once fullRoundLength has passed. Completion adds
 * currentRoundProfit to AccumulatedProfit and then either restarts the round (automated) or resets
 * Started to 0 until profits are collected. Idle time is credited in whole rounds through TimeSkip
 * or the tax-break signal, with an extra bonus for rounds covered by a tax break.
 */
using Big;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using Zenject;

public class LotEconomyRunner {
	[Inject(Id = "Root")] GameObject root;
	[Inject] PlayerData player;
	[Inject] PlayerUpgrades upgrades;
	[Inject] GameSettings settings;
	[Inject] Economies economies;
	[Inject] CharacterRunner characterRunner;
	[Inject] GameService game;
	[Inject] TimeService timeService;
	[Inject] CarnivalRunner carnival;
	[Inject] TaxbreakRunner taxbreakRunner;
	[Inject] BlueprintLevels blueprintLevels;
	[Inject] FacebookService facebook;
	[Inject] NewsEventRunner NewsRunner;

	/// <summary>
	/// Zenject factory that builds a runner for a given LotState; the injected fields and Init are
	/// filled in after construction.
	/// </summary>
	public class Factory : Factory<LotState, LotEconomyRunner> {}

	public Subject<BigDouble> MoneyCollects = new Subject<BigDouble>();
	public LotState myState;
	public ReactiveProperty<BuildingEconomy> Economy;
	public ReadOnlyReactiveProperty<BuildingState> BuildingState;
	public IObservable<IEnumerable<MilestoneLevel>> ConstructionMilestones;
	public IObservable<IEnumerable<MilestoneLevel>> PowerMilestones;
	public IObservable<IEnumerable<MilestoneLevel>> AquiredConstructionMilestones;
	public IObservable<IEnumerable<MilestoneLevel>> AquiredPowerMilestones;
	public ReadOnlyReactiveProperty<long> PowerRequirement;
	public ReadOnlyReactiveProperty<bool> PowerShortage;
	public IObservable<bool> hasProfits;
	public ReactiveProperty<long> timeLeft;
	public ReactiveProperty<long> fullRoundLength;
	public IObservable<long> roundReadies;
	public ReactiveProperty<BigDouble> currentRoundProfit;
	public ReactiveProperty<BigDouble> currentRoundProfitIdle;
	public ReadOnlyReactiveProperty<int> currentVisualLevel;
	public ReactiveProperty<BigDouble> CurrentConstructionPrice;
	public ReactiveProperty<BigDouble> CurrentPowerPrice;
	public IObservable<BigDouble> ConstructionMilestoneProfitMultiplier;
	IObservable<BigDouble> UnCutTimeMultiplier;
	public IObservable<BigDouble> TimeMultiplier;
	public IObservable<BigDouble> CutTimeProfitMultiplier;
	public IObservable<BigDouble> PowerMilestoneTimeMultiplier;
	public IObservable<BigDouble> SuitcaseMultiplier;
	public IObservable<BigDouble> CharacterProfitMultiplier;
	public IObservable<BigDouble> CharacterProfitMultiplierWhilePlaying;
	public IObservable<BigDouble> CharacterProfitMultiplierWhileOffline;
	public IObservable<BigDouble> CharacterProductionTimeMultiplier;
	public IObservable<bool> CharacterShortageEnabled;
	public ReactiveProperty<BigDouble> EarnedLovePoints;
	public ReadOnlyReactiveProperty<BigDouble> EarnigsPerSecond;
	public ReadOnlyReactiveProperty<BigDouble> ConstructUnlockPrice;
	public ReadOnlyReactiveProperty<BigDouble> PowerUnlockPrice;
	public ReadOnlyReactiveProperty<MilestoneLevel> LatestConstructionMilestone;
	public ReadOnlyReactiveProperty<int> NumAcquiredConstructionMilestone;
	public ReadOnlyReactiveProperty<int> NumAcquiredPowerMilestone;
	public ReadOnlyReactiveProperty<bool> Automated;

	/// <summary>
	/// Shortest allowed round, in seconds; time multipliers are clamped so that a round never gets
	/// shorter than this.
	/// </summary>
	public const float MinimumCycleLength= 0.05f;
	IObservable<BigDouble> MinimumCycleTimeMultiplier;


	public LotEconomyRunner(LotState state) {
		this.myState = state;
	}

	/// <summary>
	/// Zenject calls this after injection, so every derived stream is built here and not in the
	/// constructor. Streams defined later depend on earlier ones, so the order of assignments
	/// matters.
	/// </summary>
	[Inject]
	void Init(){

		// Resolves the lot's building to its economy record by economyID. It re-resolves whenever
		// the building changes.
		Economy = myState.Building.Select( b => b.economyID ).Select(id => economies.BuildingEconomies.Find(b => b.economyID == id)).ToReactiveProperty();
		BuildingState = myState.Building.Select(b => player.BuildingStates.First( bs => bs.Building == b )).ToReadOnlyReactiveProperty();
		ConstructionMilestones = Economy.Select(e => economies.ConstructionMilestones[e.economyID]);
		PowerMilestones = Economy.Select(e => economies.PowerMilestones[e.economyID]);
		hasProfits = myState.AccumulatedProfit.Select(p => p > 0).DistinctUntilChanged();
		ConstructUnlockPrice = Economy.Select(economy => economy.structureCost).ToReadOnlyReactiveProperty();
		CurrentConstructionPrice = myState.ConstructionLevel
			.CombineLatest(Economy, (l, e) => constructionPrice(e, l) )
			.Select(m => m.RoundSmall(200))
			.ToReactiveProperty();
		PowerUnlockPrice = Economy.Select(economy => economy.powerUnlockCost).ToReadOnlyReactiveProperty();
		CurrentPowerPrice = myState.PowerLevel
			.CombineLatest(Economy, (l, e) => powerPrice(e, l) )
			.Select(m => m.RoundSmall(200))
			.ToReactiveProperty();
		AquiredConstructionMilestones = acquiredMilestones(myState.ConstructionLevel, ConstructionMilestones);
		LatestConstructionMilestone = AquiredConstructionMilestones.Select(ms => ms.LastOr(() => MilestoneLevel.ZERO_LEVEL)).ToReadOnlyReactiveProperty();
		AquiredPowerMilestones = acquiredMilestones(myState.PowerLevel, PowerMilestones);
		PowerRequirement = LatestConstructionMilestone.Select(ms => powerRequirementLevel(ms)).ToReadOnlyReactiveProperty();

		// True while the aggregate of removeShortage character boosters for this building is zero
		// or less. Switch rebinds the aggregate when the building state changes.
		CharacterShortageEnabled =
			this.BuildingState
				.Select(bs => characterRunner.AggregateAbsoluteValue(characterRunner.BuildingCharacterBoosters, boo => boo.Booster.Data.type == CharacterBoosterType.removeShortage && boo.AppliesToTarget(bs)))
				.Switch()
				.Select(b => b <= 0);

		// A shortage exists only when the required power level exceeds the current one and no
		// character booster removes shortages.
		PowerShortage = PowerRequirement
			.CombineLatest(
				myState.PowerLevel, CharacterShortageEnabled,
				(req, current, enabled) => req > current ? enabled : false
			)
			.ToReadOnlyReactiveProperty();

		// The lot counts as automated only while its own flag is set and it has no power shortage.
		Automated = myState.Automated.And(PowerShortage.Select(s => !s)).ToReadOnlyReactiveProperty();

		ConstructionMilestoneProfitMultiplier = acquiredMultiplier(AquiredConstructionMilestones, BoosterType.profit);
		NumAcquiredConstructionMilestone = NumAcquiredMilestones(AquiredConstructionMilestones).ToReadOnlyReactiveProperty();
		NumAcquiredPowerMilestone = NumAcquiredMilestones(AquiredPowerMilestones).ToReadOnlyReactiveProperty();
		PowerMilestoneTimeMultiplier = acquiredMultiplier(AquiredPowerMilestones, BoosterType.cutTime);
		// Ratio of the minimum cycle to the base production time; for example, a 2 s base gives
		// 0.05 / 2 = 0.025.
		MinimumCycleTimeMultiplier = Economy.Select(e => new BigDouble(MinimumCycleLength / e.baseProductionTime));

		CharacterProductionTimeMultiplier =
			BuildingState
				.Select(bs => characterRunner.AggregateBuildingMultiplier(bs, CharacterBoosterType.minusProductionTime))
				.Switch();

		UnCutTimeMultiplier = upgrades.ProductionTimeMultiplier
			.CombineLatest(
				PowerMilestoneTimeMultiplier,
				CharacterProductionTimeMultiplier,
				(a, b, c) => a * b * c
			);
		// TimeMultiplier takes the larger of the combined multiplier and the minimum ratio.
		// CutTimeProfitMultiplier pays back the speed lost to that clamp. With a minimum of 0.025
		// and an uncut multiplier of 0.01, the round uses 0.025 and profit is multiplied by 0.025
		// / 0.01 = 2.5. Without clamping it stays 1.
		TimeMultiplier = UnCutTimeMultiplier.CombineLatest(MinimumCycleTimeMultiplier, BigDouble.Max);
		CutTimeProfitMultiplier = UnCutTimeMultiplier.CombineLatest(MinimumCycleTimeMultiplier, (multiplier, min) => BigDouble.Max(1, min/multiplier));

		SuitcaseMultiplier = 
			this.BuildingState
				.Select(bs => bs.Level.AsObservable())
				.Switch()
				.Select(level => blueprintLevels.CurrentLevel(level).ProfitMultiplier)
				.Select(m => new BigDouble(m));

		CharacterProfitMultiplier =
			this.BuildingState
				.Select(bs => characterRunner.AggregateBuildingMultiplier(bs, CharacterBoosterType.multiplyCoins))
				.Switch();

		CharacterProfitMultiplierWhilePlaying =
			this.BuildingState
				.Select(bs => characterRunner.AggregateBuildingMultiplier(bs, CharacterBoosterType.multiplyCoinsWhilePlaying))
				.Switch();

		CharacterProfitMultiplierWhileOffline =
			this.BuildingState
				.Select(bs => characterRunner.AggregateBuildingMultiplier(bs, CharacterBoosterType.multiplyCoinsWhileOffline))
				.Switch();


		// Round length in ticks, with the base production time taken as seconds.
		fullRoundLength = TimeMultiplier.CombineLatest(Economy, (m, e) => (m * e.baseProductionTime) * 10000000).Select(f => f.ToLong()).ToReactiveProperty();

		currentVisualLevel = this.BuildingState.Select(state => state.Level.Select(lvl => blueprintLevels.CurrentLevel(lvl).CurrentVisualLevel())).Switch().DistinctUntilChanged().ToReadOnlyReactiveProperty();

		// Income factor of 1, except during a BonusBuilding news event whose building id occurs
		// within this building's id; then the event's multiplier applies. StartWith makes it emit
		// before any news arrives.
		var newsIncome = NewsRunner.ActiveNewsEvent.CombineLatest(this.BuildingState, NewsRunner.BonusBuildingOrUnusedBuilding, (ne, bs, id) => (ne.NewsType != NewsEventType.BonusBuilding || bs.Building.id.IndexOf(id) == -1 ) ? new BigDouble(1) : new BigDouble(ne.BonusBuildingMultiplier)).StartWith(new BigDouble(1));

		// CombineLatest emits only after every source has produced a value, so profit stays unset
		// until all multipliers have emitted once.
		currentRoundProfit = myState.ConstructionLevel
			.Select( l => l)
			.CombineLatest( ConstructionMilestoneProfitMultiplier, (a,b) => (BigDouble)a * b )      //1
			.CombineLatest(Economy, (a,e) => a * e.baseProfitFromConstruct )                                  //2
			.CombineLatest(upgrades.ProfitMultiplier, (a,b) => a * b )                                //4
			.CombineLatest(taxbreakRunner.TaxbreakProfitMultiplier, (a,b) => a * (BigDouble)b )       //5
			.CombineLatest(upgrades.CurrentLoveMultiplier, (a,b) => a * b )                           //5.5
			.CombineLatest(CutTimeProfitMultiplier, (a, b) => a * b)			//6
			.CombineLatest(SuitcaseMultiplier, (a, b) => a * b)			//7
			.CombineLatest(CharacterProfitMultiplier, (a, b) => a * b)
			.CombineLatest(CharacterProfitMultiplierWhilePlaying, (a, b) => a * b)
			.CombineLatest(player.CityGlobalMultiplier, (a,b) => a * (BigDouble) b)    //8
			.CombineLatest(facebook.CurrentProfitBonus, (a, b) => a * (BigDouble)b)	//9
			.CombineLatest(newsIncome, (a, b) => a * b)	//10
			.Select(m => m.RoundSmall(200))
			.ToReactiveProperty();

		// Idle profit removes the while-playing character multiplier and applies the while-offline
		// one instead.
		currentRoundProfitIdle = currentRoundProfit
			.CombineLatest(CharacterProfitMultiplierWhilePlaying, (profit, multiplier) => profit/multiplier)
			.CombineLatest(CharacterProfitMultiplierWhileOffline, (profit, multiplier) => profit * multiplier)
			.Select(m => m.RoundSmall(200))
			.ToReactiveProperty();

		// An inactive lot earns 0. Otherwise per-tick profit is scaled to per second; for example,
		// 100 per 5 s round is 100 / 50,000,000 × 10,000,000 = 20 per second.
		EarnigsPerSecond = myState.Active
			.Select(active => !active ? Observable.Return((BigDouble)0) : currentRoundProfit.CombineLatest(fullRoundLength, (profit, length) => profit / length))
			.Switch()
			.Select(t => t * 10000000)
			.ToReadOnlyReactiveProperty();

		// Seconds spent away under a tax break arrive here, are converted to ticks and are
		// credited as idle rounds.
		taxbreakRunner.LastSecsAwayWithTaxBreak.Select(secsWithTaxbreak => secsWithTaxbreak*10000000)
			.Subscribe(s => {
				advanceIdle((long)s);
			}).AddTo(root);

		bindTimeLeft();
		bindStartingOfCycleInitial();
		bindCollecting();

		EarnedLovePoints = myState.GenerationEarnings.Select(e => calculateNewLovePoints(e)).ToReactiveProperty();
	}

	/// <summary>
	/// Smallest power level whose price exceeds the milestone's requirement multiplier times the
	/// construction price at the milestone level. A requirement under 0.1 means no power is needed.
	/// For example, with an initial power cost of 10, a multiplier of 2 and a requirement of 50,
	/// levels cost 20, 40 and 80, so 3 is returned.
	/// </summary>
	long powerRequirementLevel(MilestoneLevel constructionMilestone) {
		var requirement = constructionMilestone.requirementMultiplier * constructionPrice(Economy.Value, constructionMilestone.level);
		if (requirement < 0.1)
			return 0;

		var lvl = 1;
		while(true) {
			var v = powerPrice(Economy.Value, lvl);
			if (v > requirement)
				return lvl;
			lvl++;
		}
	}

	/// <summary>
	/// Price grows geometrically: initial cost times multiplier to the power of level.
	/// </summary>
	BigDouble constructionPrice(BuildingEconomy e, long level)
	{
		return e.constructInitialCost * BigDouble.Pow((BigDouble)e.constructCostMultiplier, level );
	}

	/// <summary>
	/// Inverts the geometric price with base-10 logarithms: log10(money / initial cost) /
	/// log10(multiplier), read from the BigDouble as numerator × 10^exponent and truncated. With an
	/// initial cost of 10, a multiplier of 10 and money of 10,000, this is log10(1000) / 1 = 3.
	/// </summary>
	public long affordsConstructionLevel(BuildingEconomy e, BigDouble money)
	{
		var exp = Mathf.Log( e.constructCostMultiplier, 10);
		var init = money/e.constructInitialCost;
		var numerator = init.exponent + Mathf.Log((float)init.numerator, 10);

		return (long)(numerator/exp);
	}
	/// <summary>
	/// Same inversion as affordsConstructionLevel, using the power cost fields.
	/// </summary>
	public long affordsPowerLevel(BuildingEconomy e, BigDouble money)
	{
		var exp = Mathf.Log( e.powerCostMultiplier, 10);
		var init = money/e.powerInitialCost;
		var numerator = init.exponent + Mathf.Log((float)init.numerator, 10);

		return (long)(numerator/exp);
	}

	private BigDouble powerPrice(BuildingEconomy e, long level)
	{
		return e.powerInitialCost * BigDouble.Pow((BigDouble)e.powerCostMultiplier, level);
	}

	/// <summary>
	/// Credits ticks as idle time. The whole span counts as tax-break time only while the player's
	/// tax-break timer is positive. The round start is moved forward afterwards.
	/// </summary>
	public void TimeSkip(long ticks)
	{
		var ticksAwayWithTaxbreak = player.TaxbreakTimer.Value <= 0 ? 0 : ticks;
		myState.AccumulatedProfit.Value += calculateIdleProfits(ticksAwayWithTaxbreak, ticks);

		updateReadyRound(ticks);
	}

	/// <summary>
	/// Estimates idle profit from the round start until the given foreground time, without changing
	/// any state.
	/// </summary>
	public BigDouble calculateFutureProfits(long ticksAwayWithTaxbreak, long appComesForegroundTimeTicks)
	{
		var foregroundTimeTimeAway = appComesForegroundTimeTicks - myState.Started.Value;
		return calculateIdleProfits(ticksAwayWithTaxbreak, foregroundTimeTimeAway);
	}

	/// <summary>
	/// Measures elapsed time from the current round start, not from the tax-break span, and credits
	/// the rounds finished in it.
	/// </summary>
	void advanceIdle(long ticksAwayWithTaxbreak)
	{
		var currentTimeDelta = timeService.NowTicks() - myState.Started.Value;
		myState.AccumulatedProfit.Value += calculateIdleProfits(ticksAwayWithTaxbreak, currentTimeDelta);
		updateReadyRound(currentTimeDelta);
	}

	/// <summary>
	/// Returns 0 when no round has finished. Finished rounds are paid at the idle rate, not the
	/// live rate.
	/// </summary>
	BigDouble calculateIdleProfits(long ticksAwayWithTaxbreak, long timeAway)
	{
		var profits = new BigDouble(0);

		var readyRounds = calculateReadyRounds(timeAway);
		if(readyRounds > 0) {
			profits += readyRounds * currentRoundProfitIdle.Value;
			if(ticksAwayWithTaxbreak > 0 && !taxbreakRunner.TaxbreakEventOn.Value)
			{
				// Whole tax-break rounds only; the bonus adds the tax-break multiplier minus one,
				// but at least 1x, on top of the rounds already counted, so a 3x break adds 2x per
				// round.
				// No more tax-break rounds than the rounds counted.
				var readyRoundsTaxbreak = Mathf.Min(readyRounds, Mathf.FloorToInt(ticksAwayWithTaxbreak / fullRoundLength.Value));
				var taxbreakBonusProfits = readyRoundsTaxbreak * currentRoundProfitIdle.Value * Math.Max(1.0f, settings.TaxbreakBonusX * player.DurableTaxbreakMultiplier.Value - 1.0f);
				profits += taxbreakBonusProfits;
			}
		}

		return profits;
	}

	/// <summary>
	/// Keeps the unfinished part of the last round by backdating Started. With 5 s rounds and 12 s
	/// away, 2 rounds finish and Started becomes now minus 2 s, leaving 3 s. A manual lot stops at
	/// 0 instead and waits for a collect.
	/// </summary>
	void updateReadyRound(long timeAway) {
		var readyRounds = calculateReadyRounds(timeAway);
		if(readyRounds > 0)
		{
			var remainingTime = timeAway - readyRounds * fullRoundLength.Value;
			myState.Started.Value = Automated.Value ? timeService.NowTicks() - remainingTime : 0;
		}
	}

	/// <summary>
	/// Started of 0 or less means no round is running. Integer division floors whole rounds, for
	/// example 12 s / 5 s = 2. A manual lot can finish at most one round before it must be
	/// collected.
	/// </summary>
	int calculateReadyRounds(long timeAway) {
		if(myState.Started.Value <= 0)
			return 0;
		
		var readyRounds = Mathf.FloorToInt(timeAway / fullRoundLength.Value);
		if(!Automated.Value)
			readyRounds = Mathf.Min(readyRounds, 1);
		return readyRounds;
	}


	/// <summary>
	/// Product of the multipliers of all acquired milestones with the given booster type; 1 when
	/// there are none.
	/// </summary>
	ReactiveProperty<BigDouble> acquiredMultiplier(IObservable<IEnumerable<MilestoneLevel>> acquiredMilestones, BoosterType type){
		return acquiredMilestones
			.Select(aq => aq.ofType(type).Select(l => l.booster.Multiplier).Aggregate(new BigDouble(1), (a, b) => a * b))
			.ToReactiveProperty();
	}

	ReactiveProperty<int> NumAcquiredMilestones(IObservable<IEnumerable<MilestoneLevel>> acquiredMilestones){
		return acquiredMilestones.Select(aq => (int)aq.Aggregate(0, (a,b)=>a+1)).ToReactiveProperty();
	}

	/// <summary>
	/// Owned milestones for the current level. The result is re-emitted only when their count
	/// changes, not on every level change.
	/// </summary>
	IObservable<IEnumerable<MilestoneLevel>> acquiredMilestones(IObservable<long> level, IObservable<IEnumerable<MilestoneLevel>> milestones){
		var aq = level.CombineLatest(milestones, (currentLevel, m) =>  m.owned(currentLevel));

		return aq.DistinctUntilChanged( ms => ms.Count() );
	}


	/// <summary>
	/// Time left is polled every frame and never goes below 0.
	/// </summary>
	void bindTimeLeft() {
		var timeLeftObs = Observable.EveryUpdate()
			.Select(_ => Math.Max(0, myState.Started.Value + fullRoundLength.Value - timeService.NowTicks()));

		timeLeft = timeLeftObs.ToReactiveProperty();

		var pauses = Observable.EveryApplicationPause();

		// Polling is restarted two frames after startup and after each resume from pause, and it
		// stops while paused, so completion is not detected during a pause.
		var updatesFixed = Observable.Merge(
				Observable.Return(true), 
				pauses.Where(p => !p)
			)
			.DelayFrame(2);

		var updates = updatesFixed.Select(_ => timeLeftObs.TakeUntil(pauses.Where(p => p)))
			.Switch();

		// A round completes when time left reaches 0 while a round is running, and the result
		// carries the current tick. Setting Started to 0 afterwards for manual lots stops further
		// completions.
		roundReadies = updates
			.Where(tl => tl <= 0 && myState.Started.Value > 0 )
			.Select( _ => timeService.NowTicks() )
			.TakeUntilDestroy(root)
			.ToReadOnlyReactiveProperty();
		
		// Adds one round's live profit to the uncollected total.
		roundReadies
			.Select( _ => myState.AccumulatedProfit.Value + currentRoundProfit.Value )
			.Subscribe( p => myState.AccumulatedProfit.Value = p )
			.AddTo(root);

		// Automated lots restart the next round at the completion tick; manual lots stop.
		roundReadies
			.Select( readyTime => !Automated.Value ? 0 : readyTime )
			.Subscribe( started => myState.Started.Value = started )
			.AddTo(root);

		// Starts a round as soon as the lot becomes automated with no round running.
		Automated
			.Where(a => a && !(myState.Started.Value > 0))
			.Subscribe( _ => startRound() )
			.AddTo(root);
	}

	/// <summary>
	/// In manual mode, collecting is what starts the next round; automated lots restart themselves
	/// on completion.
	/// </summary>
	void bindCollecting() {
		MoneyCollects
			.Where( _ => !Automated.Value )
			.Subscribe( _ => startRound() )
			.AddTo(root);
	}

	/// <summary>
	/// Starts the first round when the lot becomes active, only if no round is running and no
	/// profit is waiting.
	/// </summary>
	void bindStartingOfCycleInitial() {
		myState.Active
			.Where( active => active && myState.Started.Value <= 0 && myState.AccumulatedProfit.Value <= 0 )
			.Subscribe( a => startRound() )
			.AddTo(root);
	}

	public void startRound() {
		myState.Started.Value = timeService.NowTicks();
	}

	/// <summary>
	/// Profit is cleared before the collect is published, and subscribers receive the collected
	/// amount.
	/// </summary>
	public void collectProfits() {
		var prof = myState.AccumulatedProfit.Value;
		myState.AccumulatedProfit.Value = 0;
		MoneyCollects.OnNext( prof );
	}

	/// <summary>
	/// Computes the fixed multiplier of 1337 times (earnings / 10^exp) raised to the root, plus the
	/// intersect. For example, with exp 6, root 0.5 and earnings 10^8: (100)^0.5 = 10, giving
	/// 13,370 plus the intersect before rounding.
	/// </summary>
	public BigDouble calculateNewLovePoints(BigDouble currentGenerationEarnings) {
		//A · (( B / ( 10 ^ C )) ^ D) + E.
		BigDouble earnings = currentGenerationEarnings;
		BigDouble denominator = BigDouble.create(1, settings.PrestigePointFormulaDenominatorExp);
		double root = settings.PrestigePointFormulaRoot;
		int intersect = settings.PrestigePointFormulaIntersect;

		BigDouble multiplier = new BigDouble(1337);
		return ( multiplier * BigDouble.Pow(earnings/denominator, root)).RoundSmall(200) + (BigDouble) intersect;
	}


	public void UnlockLot(){

		//unlock gives lvl 1
		myState.ConstructionLevel.Value = 1;

		// Counts each time this lot is erected.
		var b = myState.ErectedTimes;
		b.Value = b.Value + 1;

		// The building's level is raised to at least 1 and never lowered.
		var bs = player.BuildingStates.Find(state => state.Building == myState.Building.Value);
		bs.Level.Value = Mathf.Max(1, bs.Level.Value);

		var c = player.LifetimeConstructed;
		c.Value = c.Value + 1;
	}
}
