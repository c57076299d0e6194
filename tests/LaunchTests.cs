/*
 * Runs the launch flow headlessly: a scene-load hook fills the two boot scenes with their
 * managers, then each test steps time and checks sounds, SDK calls and scene changes in the host
 * log. The static fields hand the hook's objects to the first test.
 */
using JALVETRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests
{
	static LaunchPageManager s_launch;
	static GameObject s_loading;

	// What the two launch scenes hold, as the host creates it.
	static void BootScenes(Scene scene, LoadSceneMode mode)
	{
		// The hook fires on every scene load, so only these two names get objects.
		if (scene.name == "EmptyScene")
		{
			new GameObject("EmptySceneManager").AddComponent<EmptySceneManager>();
		}
		else if (scene.name == "LaunchPage")
		{
			s_loading = new GameObject("Loading");
			s_launch = new GameObject("LaunchPageManager").AddComponent<LaunchPageManager>();
			// The loading object is the manager's only loading entry, which lets the test see it
			// hidden after start-up.
			s_launch.m_loadings = new[] { s_loading };
		}
	}

	[Fact]
	public void LaunchReachesHomeFiveSecondsAfterTheNetworkCheck()
	{
		World.Fresh();
		PlayerPrefs.SetInt("audio", 0);
		SceneManager.sceneLoaded += BootScenes;
		SceneManager.LoadScene(0);
		Headless.Frame();
		Headless.Frame();

		Assert.Equal(2, SceneManager.sceneCount);
		Assert.False(s_loading.activeSelf);
		World.Run(0.2f);
		Assert.NotNull(GameObject.Find("/[Guide]"));
		Assert.Equal(0f, AudioListener.volume);
		World.Run(1.5f);
		Assert.Equal(2, World.Count("Play: loading_decoration"));
		Assert.True(World.Logged("Play: loading_1"));
		Assert.True(World.Logged("SDK: InternalSDK.checkNetwork()"));
		Assert.False(PluginManager.netAvailable);

		// After 0.2 + 1.5 + 3 = 4.7 s the launch page is still on top; one more second reaches
		// HomeScene.
		World.Run(3f);
		Assert.Equal("LaunchPage", SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name);
		World.Run(1f);
		Assert.Equal("HomeScene", World.ActiveScene);
	}

	[Fact]
	public void LaunchLoadingAsksForAnInterstitialThenGoesHome()
	{
		World.Fresh();
		Sdk.NativeSdk.adAvailable = true;
		World.Load("LoadingPage");
		new GameObject("LaunchLoading").AddComponent<LaunchLoading>();
		Headless.Frame();

		Assert.True(World.Logged("SDK: AdsManager.showAd(2722)"));
		World.Run(0.2f);
		Assert.Equal("LoadingPage", World.ActiveScene);
		// The collapse reports the same ad type, 2722, that was requested, which releases the move
		// home.
		Sdk.NativeSdk.Report("OnAdsCollapsed", "{\"ad_type\":\"2722\"}");
		World.Run(0.2f);
		Assert.Equal("HomeScene", World.ActiveScene);
		Assert.True(World.Logged("SDK: Analytics.setUserProperty(level, homescene)"));
	}

	[Fact]
	public void LaunchLoadingShowsNoAdOnceAdsWereRemovedByPurchase()
	{
		World.Fresh();
		// With ads removed by purchase, the test expects no ad request and HomeScene within 0.2 s.
		PluginManager.Instance.IsAdRemovedByIAP = true;
		World.Load("LoadingPage");
		new GameObject("LaunchLoading").AddComponent<LaunchLoading>();
		World.Run(0.2f);

		Assert.False(World.Logged("showAd"));
		Assert.Equal("HomeScene", World.ActiveScene);
	}
}
