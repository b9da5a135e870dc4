using System;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EconomyTests {
	static ProfitManager ProfitScreen(GameFixture game, int lot) {
		var screen = game.Screen<ProfitManager>(p => {
			p.ProfitAmount = GameFixture.UI<Text>();
			p.ProfitSlider = GameFixture.UI<Image>();
			p.ProfitSliderBG = new GameObject("SliderBG");
			p.CollectButton = GameFixture.UI<Button>();
			p.CoinParticles = GameFixture.UI<ParticleSystem>();
		});
		screen.Init(lot);
		return screen;
	}

	[Fact]
	public void LotEarnsARoundAndCollectingAddsMoney() {
		using (var game = new GameFixture()) {
			var player = game.Get<PlayerData>();
			var screen = ProfitScreen(game, 0);
			var lot = game.Get<GameService>().EconomyRunners[0].myState;
			game.Skip(TimeSpan.FromMinutes(1));
			game.Seconds(1);
			var profit = lot.AccumulatedProfit.Value;
			Assert.True(profit > 0);
			Assert.Equal(profit.ToString(2), screen.ProfitAmount.text.TrimStart('+'));
			var before = player.Money.Value;
			screen.CollectButton.onClick.Invoke();
			game.Frames(1);
			Assert.Equal(before + profit, player.Money.Value);
			Assert.Equal(BigDouble.ZERO, lot.AccumulatedProfit.Value);
		}
	}
}
