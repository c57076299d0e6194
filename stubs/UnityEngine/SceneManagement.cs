// Stands in for the Unity engine (UnityEngine.SceneManagement): scenes hold no objects of their own;
// a load switches the active scene, destroys the objects of the scenes it leaves and raises
// sceneLoaded, where the host or a test creates what the scene holds.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly Headless.SceneData m_data;
		internal Scene(Headless.SceneData data) { m_data = data; }
		public string name { get { return m_data == null ? null : m_data.name; } }
		public int buildIndex { get { return m_data == null ? -1 : m_data.buildIndex; } }
		public GameObject[] GetRootGameObjects() { return m_data == null ? new GameObject[0] : m_data.roots.ToArray(); }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCount { get { return Headless.SceneCount; } }
		public static Scene GetActiveScene() { return Headless.ActiveScene; }
		public static Scene GetSceneAt(int index) { return Headless.SceneAt(index); }
		public static void LoadScene(int sceneBuildIndex) { Headless.LoadScene(null, sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName) { Headless.LoadScene(sceneName, -1, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Headless.LoadScene(sceneName, -1, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Headless.LoadScene(sceneName, -1, mode); }
		public static AsyncOperation UnloadSceneAsync(string sceneName) { return Headless.UnloadScene(sceneName); }

		internal static void ClearHandlers() { sceneLoaded = null; }
		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) { if (sceneLoaded != null) sceneLoaded(scene, mode); }
	}
}
