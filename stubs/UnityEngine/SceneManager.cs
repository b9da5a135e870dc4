// Stand-in for Unity's SceneManager and Scene (not the real engine): a scene is a set-up registered under a name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		// The scene's root objects, inactive ones too, not those kept with DontDestroyOnLoad.
		public GameObject[] GetRootGameObjects() { return PlayerLoop.Roots().Where(g => !g.m_DontDestroy).ToArray(); }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> s_Setups = new Dictionary<string, Action>();

		// Stand-in: setup builds the scene's objects; their Awake/OnEnable run after it returns, as in a scene load.
		public static void Register(string name, Action setup) { s_Setups[name] = setup; }

		public static Scene GetActiveScene() { return new Scene(); }

		// Destroys the scene's objects (not DontDestroyOnLoad ones) and runs the set-up; at the end of the frame when
		// called during one.
		public static void LoadScene(string sceneName)
		{
			if (PlayerLoop.s_InFrame) PlayerLoop.s_PendingSceneLoad = () => Load(sceneName);
			else Load(sceneName);
		}

		static void Load(string sceneName)
		{
			Action setup;
			if (!s_Setups.TryGetValue(sceneName, out setup)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: not registered with SceneManager.Register"); return; }
			foreach (var go in GetActiveScene().GetRootGameObjects()) PlayerLoop.DestroyNow(go);
			PlayerLoop.s_Loading = true;
			try { setup(); }
			finally { PlayerLoop.s_Loading = false; }
			PlayerLoop.ActivateScene();
		}
	}
}
