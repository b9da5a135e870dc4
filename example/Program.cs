using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as Unity would: serves the cloud-save stand-in where GameSettings.CloudSyncUrl points,
/// loads "Main", runs frames in real time for the seconds given, then pauses and quits the application
/// (which saves).
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		var seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 10;
		var cloudSaves = new CloudSaveServer(new Uri(new GameSettings().CloudSyncUrl).Port);
		cloudSaves.Start();
		MainScene.Register();
		SceneManager.LoadScene("Main");
		PlayerLoop.RunRealTime(seconds);
		var container = MainScene.Context.Container;
		var player = container.Resolve<PlayerData>();
		Debug.Log("Money " + player.Money.Value.ToString(2) + ", gems " + player.Gems.Value + ", built lots " + player.CityState.Count(l => l.Active.Value)
			+ ", profit waiting " + string.Join(" ", player.CityState.Select(l => l.AccumulatedProfit.Value.ToString(2))));
		PlayerLoop.Pause(true);
		PlayerLoop.Quit();
		cloudSaves.Stop();
	}
}
