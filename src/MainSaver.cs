using UnityEngine;
using Zenject;
using UniRx;

/// <summary>
/// Saves the game when the application pauses or quits; a pause also saves to the cloud.
/// </summary>
public class MainSaver : MonoBehaviour {
	[Inject] SaveLoad saveLoad;
	[Inject] PlayerData player;
	[Inject] CloudSaveManager cloud;

	void OnApplicationPause(bool paused) {
		if (!paused) return;
		saveLoad.Save(player, "pause");
		// Uploads only while logged in to Facebook.
		cloud.SaveToCloud(player).Subscribe(_ => {}, e => Debug.Log("Could not save to cloud: " + e.Message));
	}

	void OnApplicationQuit() {
		saveLoad.Save(player, "quit");
	}

	public void QuitApplicationFromAndroidQuitMenu() {
		saveLoad.Save(player, "android_quit_menu");
		Application.Quit();
	}
}
