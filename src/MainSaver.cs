using UnityEngine;
using Zenject;

/// <summary>
/// Saves the game when the application pauses or quits.
/// </summary>
public class MainSaver : MonoBehaviour {
	[Inject] SaveLoad saveLoad;
	[Inject] PlayerData player;

	void OnApplicationPause(bool paused) {
		if (paused) saveLoad.Save(player, "pause");
	}

	void OnApplicationQuit() {
		saveLoad.Save(player, "quit");
	}

	public void QuitApplicationFromAndroidQuitMenu() {
		saveLoad.Save(player, "android_quit_menu");
		Application.Quit();
	}
}
