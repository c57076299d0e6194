// The start: plays the Unity player's part. It gives the build list, loads the first scene, creates
// what the two launch scenes hold when they load, runs frames and prints what the game logs, plays
// and loads, until the game has switched to HomeScene.
using System;
using JALVETRO;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	public static readonly string[] BuildScenes =
	{
		"EmptyScene", "LaunchPage", "HomeScene", "StoryScene", "ChooseScene", "SpringRollScene",
		"DimSumScene", "DumplingScene", "NoodleScene", "CookieScene", "TransitionScene", "LoadingPage"
	};

	static int Main()
	{
		Headless.onLog += message => Console.WriteLine("[{0,6:F2}s] {1}", Time.time, message);
		Headless.Reset(BuildScenes);
		Headless.AddTag("Canvas");
		Headless.AddTag("Dialog");
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			if (scene.name == "EmptyScene")
			{
				new GameObject("EmptySceneManager").AddComponent<EmptySceneManager>();
			}
			else if (scene.name == "LaunchPage")
			{
				var launch = new GameObject("LaunchPageManager").AddComponent<LaunchPageManager>();
				launch.m_loadings = new[] { new GameObject("Loading") };
			}
		};
		SceneManager.LoadScene(0);
		bool home = Headless.RunUntil(() => SceneManager.GetActiveScene().name == "HomeScene", 30);
		Console.WriteLine(home ? "HomeScene is active." : "HomeScene was not reached in 30 s.");
		return home ? 0 : 1;
	}
}
