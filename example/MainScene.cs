using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// Unity's part of the scene "Main": the root object with its SceneContext and GameInstaller, and the
/// scene objects the installer hands on.
/// </summary>
public static class MainScene {
	public static SceneContext Context;

	public static void Register() {
		SceneManager.Register("Main", () => {
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			var root = new GameObject("Root");
			var installer = root.AddComponent<GameInstaller>();
			installer.PlusTexts = new GameObject("PlusTexts").AddComponent<PoolManager>();
			installer.PlusTexts.Prefab = Resources.Load("UI/FloatingText") as GameObject;
			installer.UiCamera = new GameObject("UiCamera").AddComponent<Camera>();
			installer.FullScreenLoading = new GameObject("FullScreenLoading").AddComponent<FullScreenLoadingManager>();
			Context = root.AddComponent<SceneContext>();
			Context.Installers.Add(installer);
		});
	}
}
