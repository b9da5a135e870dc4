using System.Linq;
using UniRx;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Card of an unlocked building in the replace screen: its price and love gained on the selected lot, and the replace button.
/// </summary>
public class StructureCardManager : CardManager, ICardManager {
	[Inject] LotInfos lotInfos;
	[Inject] PlayerData player;

	public Text Price;
	public Text LoveGained;
	public Button ReplaceButton;

	public void Init(BuildingState state, LotState lotState) {
		Init(state);
		var info = lotInfos.StructureSelectInfos[lotState.BlockSpot].ReplaceableInfos.Value.First(i => i.Candidate == state);
		info.Price.Select(p => p.ToString(2)).SubscribeToText(Price).AddTo(this);
		info.LoveGained.Select(l => l.ToString(2)).SubscribeToText(LoveGained).AddTo(this);
		info.Price.CombineLatest(player.Money, (price, money) => price <= money).SubscribeToInteractable(ReplaceButton).AddTo(this);
		ReplaceButton.OnClickAsObservable().Subscribe(_ => info.Replace()).AddTo(this);
	}
}
