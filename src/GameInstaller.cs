/*
 * Fills the scene's dependency container. Scene objects set in the inspector are bound under
 * string ids, followed by data and save, time, UI and audio services, the game runners, ad
 * providers, purchases, and social and analytics services. Singletons are created on first
 * injection, while those marked NonLazy are created when installing ends, so their Init
 * subscriptions run even if nothing injects them.
 */
using UnityEngine;
using Zenject;

/// <summary>
/// Binds the game's services for the scene "Main". It sits on the scene's root object; the scene hands it
/// the pool of floating texts, the UI camera, the full-screen loading overlay and the built-in sounds.
/// </summary>
public class GameInstaller : MonoInstaller {
	public PoolManager PlusTexts;
	public Camera UiCamera;
	public FullScreenLoadingManager FullScreenLoading;
	public DefaultAudioLoader DefaultAudio = new DefaultAudioLoader();

	public override void InstallBindings() {
		// Runners tie their subscriptions to "Root" with AddTo, which disposes them when this
		// object is destroyed.
		Container.BindInstance(gameObject).WithId("Root");
		Container.BindInstance(PlusTexts).WithId("PlusTexts");
		Container.BindInstance(UiCamera).WithId("UiCamera");
		Container.BindInstance(FullScreenLoading).WithId("FullScreenLoading");

		// A single GameSettings instance serves both the GameSettings and the BaseSettings
		// contracts.
		Container.Bind(typeof(GameSettings), typeof(BaseSettings)).To<GameSettings>().AsSingle();
		Container.Bind<Economies>().AsSingle();
		Container.Bind<Encryptor>().To<EncryptorImpl>().AsSingle();
		Container.Bind<BaseDataConverterImpl>().To<PlayerDataLoader>().AsSingle();
		Container.Bind<BuildingStateLoader>().AsSingle();
		Container.Bind<SaveLoad>().AsSingle();
		// The save is loaded on first resolve, and the same object then serves both PlayerData and
		// BaseData.
		Container.Bind(typeof(PlayerData), typeof(BaseData)).FromMethod(c => (PlayerData)c.Resolve<SaveLoad>().Load()).AsSingle();
		// The component is added to the root object at install time, not when it is first
		// requested.
		Container.BindInstance(gameObject.AddComponent<MainSaver>());

		// A single UnbiasedTimeService serves both time contracts.
		Container.Bind(typeof(TimeService), typeof(UnbiasedTimeService)).To<UnbiasedTimeService>().AsSingle();
		Container.Bind<ServerTimeService>().AsSingle();
		Container.Bind<SessionService>().AsSingle().NonLazy();
		Container.Bind<UIState>().AsSingle();
		Container.Bind<LocalizationService>().AsSingle();
		Container.Bind<GameInstantiator>().AsSingle();
		Container.Bind<TouchDetector>().AsSingle();
		Container.BindInstance(DefaultAudio);
		Container.Bind<AudioLoader>().To<FileAudioLoader>().AsSingle();
		Container.Bind<AudioService>().AsSingle();

		// Factories create one runner or item per lot state or goal, each with its injections
		// filled.
		Container.BindFactory<LotState, LotEconomyRunner, LotEconomyRunner.Factory>();
		Container.BindFactory<LotState, LotEconomyRunner, StructureSelectInfo, StructureSelectInfo.Factory>();
		Container.BindFactory<PlayerGoalData, PlayerGoalItem, PlayerGoalItemFactory>();
		Container.Bind<GameService>().AsSingle().NonLazy();
		Container.Bind<LotInfos>().AsSingle();
		Container.Bind<PlayerUpgrades>().AsSingle().NonLazy();
		Container.Bind<BlueprintLevels>().AsSingle();
		Container.Bind<CharacterRunner>().AsSingle().NonLazy();
		Container.Bind<CharacterIndicatorRunner>().AsSingle();
		Container.Bind<TaxbreakRunner>().AsSingle().NonLazy();
		Container.Bind<PrestigeRunner>().AsSingle().NonLazy();
		Container.Bind<RewardService>().AsSingle().NonLazy();
		Container.Bind<VisualRewardRunner>().AsSingle();
		Container.Bind<SuitcaseRunner>().AsSingle().NonLazy();
		Container.Bind<NotEnoughGemsRunner>().AsSingle();
		Container.Bind<NewBuildingFoundRunner>().AsSingle().NonLazy();
		Container.Bind<CarnivalRunner>().AsSingle().NonLazy();
		Container.Bind<NewsEventRunner>().AsSingle().NonLazy();
		Container.Bind<DailyRewardsRunner>().AsSingle().NonLazy();
		Container.Bind<PlayerXpRunner>().AsSingle().NonLazy();
		Container.Bind<TutorialRunner>().AsSingle().NonLazy();
		Container.Bind<ActiveElementRunner>().AsSingle().NonLazy();
		Container.Bind<ZaltatiaRunner>().AsSingle().NonLazy();

		// Several bindings share the AdProvider contract. A List<AdProvider> injection receives
		// one instance per binding, while a single AdProvider injection would be ambiguous.
		Container.Bind<AdProvider>().To<AppLovinProvider>().AsSingle();
		Container.Bind<AdProvider>().To<ChartboostProvider>().AsSingle();
		Container.Bind<AdProvider>().To<ChartboostDirectProvider>().AsSingle();
		Container.Bind<AdProvider>().To<ChartboostXPromoProvider>().AsSingle();
		Container.Bind<AdProvider>().To<VintraProvider>().AsSingle();
		Container.Bind<AdProvider>().To<VungleAdProvider>().AsSingle();
		Container.Bind<AdProvider>().To<UnityEmptyAdProvider>().AsSingle();
		Container.Bind<AdProvider>().To<AdColonyEmptyAdProvider>().AsSingle();
		Container.Bind<AdProvider>().To<FacebookEmptyAdProvider>().AsSingle();
		Container.Bind<AdService>().AsSingle().NonLazy();
		Container.Bind<FrequencyCaps>().AsSingle().NonLazy();
		Container.Bind<IAPService>().AsSingle().NonLazy();
		Container.Bind<IAPBundleRunner>().AsSingle().NonLazy();
		Container.Bind<XPromoService>().AsSingle();
		Container.Bind<ConnectivityService>().AsSingle();
		Container.Bind<FacebookService>().AsSingle().NonLazy();
		Container.Bind<CloudSaveManager>().AsSingle().NonLazy();
		Container.Bind<DeeplinkWatcher>().AsSingle().NonLazy();
		Container.Bind<SessionStartPopups>().AsSingle();
		Container.Bind<AnalyticsService>().AsSingle();
		Container.Bind<GameAnalyticsParameters>().To<GlobalAnalyticsParameters>().AsSingle();
		// Each of these is bound under its own type and under every interface it implements.
		Container.BindInterfacesAndSelfTo<GiftingService>();
		Container.BindInterfacesAndSelfTo<NotificationService>();
		Container.BindInterfacesAndSelfTo<GameAnalytics>();
	}
}
