using System.Linq;
using UniRx;
using Zenject;

/// <summary>
/// When a gem purchase falls short, offers the smallest gem pack that covers the shortfall (the largest if none does).
/// </summary>
public class NotEnoughGemsRunner
{
	[Inject] UIState uiState;

	public ReactiveProperty<IAPItem> GemOffer = Observable.Never<IAPItem>().ToReactiveProperty();

	public void NotEnoughGems(long missingGems) {
		var packs = IAPService.Items.Values.Where(i => i.IAPType == IAPItemType.Gems).OrderBy(i => i.Reward.Amount).ToList();
		if (packs.Count > 0)
			GemOffer.SetValueAndForceNotify(packs.FirstOrDefault(p => p.Reward.Amount >= missingGems) ?? packs.Last());
		uiState.MenuOpen.Value = Menu.NotEnoughGems;
	}
}
