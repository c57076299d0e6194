/*
 * Drives the shop, the mini shop, lock icons, ad unlocks and the recipe card through the headless
 * scene shell. The native SDK is stood in for by NativeSdk flags and reported callbacks. Results
 * are read from the log of SDK calls, sounds and alerts, from PlayerPrefs, and from lock state.
 * Each test starts with World.Fresh and Shell.Build, then helpers build the objects a scene holds:
 * locked items, decoration lists, the recipe card and a spring roll eat layer. Unlocks persist
 * through PlayerPrefs keys such as tool_unlock_UnLockMiniShop_food_3, which is why rebuilt scenes
 * keep them.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using JALVETRO;
using Sdk;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// The prefix of each product id the shop asks for and accepts: purchases log it followed by
	/// unlockall, food, decorations or noads, and reports must carry it to count.
	/// </summary>
	const string Store = "com.studioa.chinese_food_puppy.";
	const string Owned = "popAlertDialog(You have already purchased this package!)";

	// The home screen's shop button, shown, and the shop it opens.
	static ShopLayer OpenShop()
	{
		// Shell.Build leaves the shop button hidden, so it is shown and given a frame before the
		// click.
		GameObject button = Shell.Button(GameUIManager.sHomeShop);
		button.SetActive(true);
		Headless.Frame();
		World.Click(button);
		Headless.Frame();
		// Returns the ShopLayer the click put under the canvas.
		return Shell.Canvas.GetComponentInChildren<ShopLayer>();
	}

	// The SDK's answer to the launch's network check.
	static void Connection(bool on)
	{
		// The PluginManager is created only when none exists at the root, so a second call reuses
		// it.
		if (GameObject.Find("/PluginManager") == null) new GameObject("PluginManager").AddComponent<PluginManager>();
		Assert.NotNull(MyGlobalManager.Instance);
		// The flag and the reported value agree, "1" or "0", so a later check and the launch
		// callback give the same answer.
		NativeSdk.networkAvailable = on;
		NativeSdk.Report("OnNetworkIsReady", on ? "1" : "0");
		Headless.Frame();
	}

	// A locked item as a scene holds it: a world object under /GameLayer with its LockIcon.
	static LockIcon Locked(string id, UnlockManager.UnlockContent content)
	{
		var item = new GameObject(id);
		item.transform.SetParent(Shell.GameLayer.transform, false);
		LockIcon icon = item.AddComponent<LockIcon>();
		icon.id = id;
		// Creates a blank 8 by 8 sprite that stands as the lock picture.
		icon.lockSprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one * 0.5f);
		// With UnLockMiniShop, a tap or a purchase unlocks the item under the key
		// tool_unlock_UnLockMiniShop_ plus its id.
		icon.unlockType = UnlockManager.UnLockType.UnLockMiniShop;
		icon.unlockContent = content;
		icon.isLocked = true;
		return icon;
	}

	// A decoration list as a decorating layer holds it: a ScrollViewController on /Canvas with its
	// RewardManager, its content grid and the item cell it copies; picks land in selected.
	static ScrollViewController Scroll(string type, List<int> selected, LockIcon held = null)
	{
		GameObject view = Shell.UIObject("ScrollView", Shell.Canvas.transform);
		// The view stays inactive while its components are set, and is activated after
		// onItemSelected is in place.
		view.SetActive(false);
		view.AddComponent<ScrollRect>().vertical = false;
		view.AddComponent<RewardManager>().m_lockSprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one * 0.5f);
		GameObject content = Shell.UIObject("Content", view.transform, typeof(GridLayoutGroup));
		// The unparented cell is the template the list copies for each item.
		GameObject cell = Shell.UIObject("Cell", null);
		ItemCell item = cell.AddComponent<ItemCell>();
		item.m_Bg = Shell.UIObject("Bg", cell.transform);
		item.m_Btn = Shell.UIObject("Btn", cell.transform, typeof(Image), typeof(DynamicAsset));
		item.m_Lock = Shell.UIObject("LockMark", cell.transform);
		item.m_Lock.SetActive(false);
		// A held lock goes into the template, and the tests then find it on the list's locked
		// items.
		if (held != null) held.transform.SetParent(cell.transform, false);
		ScrollViewController scroll = view.AddComponent<ScrollViewController>();
		scroll.m_content = content;
		scroll.m_decType = type;
		scroll.m_itemPrefab = cell;
		scroll.m_animation = false;
		// Picks only append their index, so a tap that opens a shop or an ad leaves selected
		// unchanged.
		scroll.onItemSelected = (index, util) => selected.Add(index);
		view.SetActive(true);
		// A tenth of a second lets the list fill before ItemsList is read.
		World.Run(0.1f);
		return scroll;
	}

	// The recipe card with the dishes' recipes, its mask's size and its share buttons wired to it.
	static RecipeLayer Recipe(out GameObject share)
	{
		RecipeLayer recipe = Shell.Recipe();
		// m_packageIndex selects from these names; index 0 gives springroll, so the frame loads
		// recipe/springroll.png.
		recipe.m_contentName = new[] { "springroll", "dimsum", "dumpling", "noodle", "cookie" };
		((RectTransform)recipe.m_mask.transform).sizeDelta = new Vector2(400, 300);
		share = Shell.UIObject("Share", recipe.transform);
		// Each share button calls its own share method on the card when clicked.
		EventTriggerListener.Get(Shell.UIObject("Facebook", share.transform)).OnClick += (go, data) => recipe.OnClickFB();
		EventTriggerListener.Get(Shell.UIObject("Twitter", share.transform)).OnClick += (go, data) => recipe.OnClickTwitter();
		EventTriggerListener.Get(Shell.UIObject("Email", share.transform)).OnClick += (go, data) => recipe.OnClickEmail();
		return recipe;
	}

	// The spring roll eat layer that holds the card, started by its scene controller.
	static void Eat(RecipeLayer recipe)
	{
		GameObject layer = Shell.Layer("EatLayer");
		SpringRollEatLayer eat = layer.AddComponent<SpringRollEatLayer>();
		eat.m_foods = new List<EatUnit>();
		eat.m_sauceCup = new GameObject("SauceCup");
		eat.m_sauceCup.AddComponent<Container>();
		eat.m_plate = new GameObject("Plate");
		eat.m_recipy = recipe.gameObject;
		eat.m_tapEat = new GameObject("TapEat");
		// The tap hint does not show itself; the layer shows it.
		eat.m_tapEat.AddComponent<UIEffect>().autoShow = false;
		eat.m_tapEat.SetActive(false);
		// The controller's only layer is the eat layer, so its Next leads to ChooseScene.
		Shell.Controller<SpringRollScene>("ChooseScene", layer);
	}

	[Fact]
	public void ShopButtonOpensTheShopWhosePacksAskTheStoreAndUnlockNothingUnpaid()
	{
		World.Fresh();
		Shell.Build("HomeScene");
		ShopLayer shop = OpenShop();
		Assert.NotNull(shop);
		Headless.Frame();
		// Opening the shop plays the popup sound.
		Assert.True(World.Logged("Play: popup"));

		// Each pack click asks the store for its id, followed by 0. Without a reported success
		// nothing unlocks and ads stay on.
		World.Click(shop.m_fullPack);
		World.Click(shop.m_foodPack);
		World.Click(shop.m_decPack);
		World.Click(shop.m_adsPack);
		World.Run(0.2f);
		Assert.True(World.Logged("SDK: IapManager.purchase(" + Store + "unlockall, 0)"));
		Assert.True(World.Logged("SDK: IapManager.purchase(" + Store + "food, 0)"));
		Assert.True(World.Logged("SDK: IapManager.purchase(" + Store + "decorations, 0)"));
		Assert.True(World.Logged("SDK: IapManager.purchase(" + Store + "noads, 0)"));
		World.Click(shop.m_restorePack);
		World.Run(0.2f);
		Assert.True(World.Logged("SDK: IapManager.restore()"));
		UnlockManager unlocks = UnlockManager.instance;
		Assert.False(unlocks.isAllUnlocked || unlocks.isFoodUnlocked || unlocks.isDecorationUnlocked || unlocks.isAdsUnlocked);
		Assert.False(PluginManager.Instance.IsAdRemovedByIAP);
		Assert.False(PluginManager.Instance.isIap);

		// Once unlock_food is set, the food pack answers with the owned alert and no second
		// purchase is logged.
		PlayerPrefs.SetInt("unlock_food", 1);
		World.Click(shop.m_foodPack);
		Assert.True(World.Logged(Owned));
		Assert.Equal(1, World.Count("purchase(" + Store + "food"));

		// Closing plays the popup a second time and destroys the shop, which Unity's == null then
		// reports.
		World.Click(shop.m_close);
		World.Run(1.5f);
		Assert.True(shop == null);
		Assert.Equal(2, World.Count("Play: popup"));
	}

	[Fact]
	public void ReportedPurchaseUnlocksItsPackForGoodAndTheLocksListeningForIt()
	{
		World.Fresh();
		Shell.Build("HomeScene");
		LockIcon food = Locked("food_3", UnlockManager.UnlockContent.UnlockFood);
		LockIcon decoration = Locked("candy_8", UnlockManager.UnlockContent.UnlockDecoration);
		ShopLayer shop = OpenShop();
		Assert.NotNull(food.lockImg);
		// The lock picture is drawn on the UI sorting layer.
		Assert.Equal("UI", food.lockImg.GetComponent<SpriteRenderer>().sortingLayerName);

		// A food success unlocks only the food lock and stores its key, leaving the decoration
		// lock and ads as they were.
		NativeSdk.Report("OnPurchaseSuccess", Store + "food");
		Headless.Frame();
		Assert.True(UnlockManager.instance.isFoodUnlocked);
		Assert.False(food.isLocked);
		Assert.Equal(1, PlayerPrefs.GetInt("tool_unlock_UnLockMiniShop_food_3"));
		Assert.True(decoration.isLocked);
		Assert.False(PluginManager.Instance.IsAdRemovedByIAP);
		// After 1.5 seconds the lock picture is gone, the magic sound has played, and the shop has
		// closed.
		World.Run(1.5f);
		Assert.True(food.lockImg == null);
		Assert.True(World.Logged("Play: magic_effect"));
		Assert.True(shop == null);

		shop = OpenShop();
		// A restore lists several ids separated by commas; unlockall and noads unlock everything,
		// remove ads and free even video locks for good.
		NativeSdk.Report("OnRestoreQuerySuccess", Store + "unlockall," + Store + "noads");
		Headless.Frame();
		Assert.True(UnlockManager.instance.isAllUnlocked);
		Assert.True(UnlockManager.instance.isAdsUnlocked);
		Assert.True(PluginManager.Instance.IsAdRemovedByIAP);
		Assert.False(decoration.isLocked);
		Assert.False(UnlockManager.instance.Islocked(UnlockManager.UnlockContent.UnlockDecoration,
			UnlockManager.UnLockType.UnLockVideo, UnlockManager.UnLockTime.Forever, "any"));
	}

	[Fact]
	public void LockedListItemShowsItsLockAndATapAsksTheMiniShopInsteadOfPicking()
	{
		World.Fresh();
		Shell.Build("SpringRollScene");
		var selected = new List<int>();
		ScrollViewController scroll = Scroll("springroll_sauce", selected);
		List<GameObject> items = scroll.ItemsList;
		// The sauce list has 12 items: item 5 has no lock, while item 7 carries one named
		// springroll_sauce_7.
		Assert.Equal(12, items.Count);
		Assert.Null(items[5].GetComponentInChildren<LockIcon>());
		Assert.False(items[5].GetComponent<ItemCell>().m_Lock.activeSelf);
		LockIcon icon = items[7].GetComponentInChildren<LockIcon>();
		Assert.Equal("springroll_sauce_7", icon.id);
		// The lock picture takes no raycasts, so the click reaches the item.
		Assert.False(icon.lockImg.GetComponent<Image>().raycastTarget);
		Assert.True(items[7].GetComponent<ItemCell>().m_Lock.activeSelf);

		World.Click(items[5]);
		// Item 5 is picked, and locked item 7 opens the mini shop instead of being picked.
		World.Click(items[7]);
		Assert.Equal(new[] { 5 }, selected);
		MiniShopLayer mini = Shell.Canvas.GetComponentInChildren<MiniShopLayer>();
		// For a decoration list the mini shop offers only the decoration pack.
		Assert.True(mini.IsDec);
		Headless.Frame();
		Assert.False(mini.m_foodPack.activeSelf);
		Assert.True(mini.m_decPack.activeSelf);

		World.Click(mini.m_decPack);
		Assert.True(World.Logged("SDK: IapManager.purchase(" + Store + "decorations, 0)"));
		// Buying decorations closes the mini shop and unlocks every decoration item, including
		// item 11, so item 7 can now be picked.
		NativeSdk.Report("OnPurchaseSuccess", Store + "decorations");
		World.Run(1.5f);
		Assert.True(mini == null);
		Assert.True(icon.lockImg == null);
		Assert.False(items[11].GetComponent<ItemCell>().m_Lock.activeSelf);
		World.Click(items[7]);
		Assert.Equal(new[] { 5, 7 }, selected);

		// A rebuilt scene shows no locks, because the unlock persists.
		Shell.Build("SpringRollScene");
		Scroll("springroll_sauce", selected);
		Assert.Empty(Shell.Canvas.GetComponentsInChildren<LockIcon>());
	}

	[Fact]
	public void MiniShopVideoNeedsAConnectionAndAnAdThenUnlocksThatItemForGood()
	{
		World.Fresh();
		Shell.Build("SpringRollScene");
		var selected = new List<int>();
		Connection(false);
		List<GameObject> items = Scroll("springroll_sauce", selected).ItemsList;
		World.Click(items[8]);
		MiniShopLayer mini = Shell.Canvas.GetComponentInChildren<MiniShopLayer>();
		Headless.Frame();
		// Offline, the free pack shows the network alert and starts no ad.
		World.Click(mini.m_getFreePack);
		Assert.True(World.Logged("popAlertDialog(" + AppConfigs.Net_NotAvailable2 + ")"));
		Assert.Equal(2, World.Count("Play: popup"));
		Assert.Null(Shell.Canvas.GetComponentInChildren<RewardAds>());

		Connection(true);
		// Online with no ad ready, the reward state is asked but no ad is shown and the mini shop
		// stays open.
		World.Click(mini.m_getFreePack);
		Headless.Frame();
		Assert.True(World.Logged("SDK: AdsManager.isRewardReady()"));
		Assert.False(World.Logged("showAd"));
		Assert.Null(Shell.Canvas.GetComponentInChildren<RewardAds>());
		Assert.True(mini != null);
		NativeSdk.adAvailable = true;
		// With an ad ready it shows, the music drops to 0, and the item stays locked until the
		// reward comes.
		World.Click(mini.m_getFreePack);
		Headless.Frame();
		Assert.True(World.Logged("SDK: AdsManager.showAd(2724)"));
		Headless.Frame();
		Assert.Equal(0f, AudioManager.Instance.bgMusicVolume);
		Assert.NotNull(Shell.Canvas.GetComponentInChildren<RewardAds>());
		Assert.True(items[8].GetComponentInChildren<LockIcon>().isLocked);

		// The reward and then the close bring the music back to 1 and close the mini shop. A Good
		// clone appears at item 8 with a bling, the key is stored, and the item can now be picked.
		NativeSdk.Report("OnRewarded", "{\"item\":\"springroll_sauce\",\"amount\":\"1\"}");
		NativeSdk.Report("OnAdsCollapsed", "{\"ad_type\":\"2724\"}");
		World.Run(0.5f);
		Assert.Equal(1f, AudioManager.Instance.bgMusicVolume);
		Assert.True(mini == null);
		Assert.Null(Shell.Canvas.GetComponentInChildren<RewardAds>());
		Transform good = Shell.GameLayer.transform.Find("Good(Clone)");
		Assert.Equal(items[8].transform.position, good.position);
		Assert.True(World.Logged("Play: bling"));
		Assert.Equal(1, PlayerPrefs.GetInt("tool_unlock_UnLockMiniShop_springroll_sauce_8"));
		World.Click(items[8]);
		Assert.Equal(new[] { 8 }, selected);

		// The mini shop's shop pack closes it and opens the full shop under the canvas.
		World.Click(items[9]);
		mini = Shell.Canvas.GetComponentInChildren<MiniShopLayer>();
		Headless.Frame();
		World.Click(mini.m_shopPack);
		World.Run(1.5f);
		Assert.True(mini == null);
		Assert.Equal(Shell.Canvas.transform, Object.FindObjectOfType<ShopLayer>().transform.parent);

		// After a rebuild, item 8 stays unlocked and item 9 stays locked.
		Shell.Build("SpringRollScene");
		items = Scroll("springroll_sauce", selected).ItemsList;
		Assert.Null(items[8].GetComponentInChildren<LockIcon>());
		Assert.NotNull(items[9].GetComponentInChildren<LockIcon>());
	}

	[Fact]
	public void AdLocksGrantNothingWithoutAnAdAndUnlockOnceTheAdShowed()
	{
		World.Fresh();
		Shell.Build("DimSumScene");
		Connection(false);
		// An interstitial lock is placed in the template; the test then expects it on item 6.
		LockIcon held = Shell.UIObject("AdLock", null).AddComponent<LockIcon>();
		held.id = "ad_cell";
		held.unlockType = UnlockManager.UnLockType.UnLockInterstitial;
		held.isLocked = true;
		var selected = new List<int>();
		List<GameObject> items = Scroll("dimsum_saucedec", selected, held).ItemsList;
		LockIcon icon = items[6].GetComponentInChildren<LockIcon>();
		Assert.Equal("ad_cell", icon.id);
		// Offline, the tap shows the network alert and no ad.
		World.Click(items[6]);
		Assert.True(World.Logged("popAlertDialog(" + AppConfigs.Net_NotAvailable2 + ")"));
		Assert.Null(Shell.Canvas.GetComponentInChildren<InterstitialAds>());

		Connection(true);
		// Online with no ad ready, the ad call is logged but nothing shows, nothing unlocks and
		// nothing is picked.
		World.Click(items[6]);
		Headless.Frame();
		Assert.True(World.Logged("SDK: AdsManager.showAd(2722)"));
		Assert.Null(Shell.Canvas.GetComponentInChildren<InterstitialAds>());
		Assert.True(icon.isLocked);
		Assert.Empty(selected);

		NativeSdk.adAvailable = true;
		// With an ad ready, two frames bring up the ad and silence the music.
		World.Click(items[6]);
		Headless.Frame();
		Headless.Frame();
		Assert.Equal(0f, AudioManager.Instance.bgMusicVolume);
		Assert.NotNull(Shell.Canvas.GetComponentInChildren<InterstitialAds>());
		// When the ad closes, the music comes back, the lock opens and stores its key, and the
		// magic sound plays, yet the item is not picked.
		NativeSdk.Report("OnAdsCollapsed", "{\"ad_type\":\"2722\"}");
		Headless.Frame();
		Headless.Frame();
		Assert.Equal(1f, AudioManager.Instance.bgMusicVolume);
		Assert.Null(Shell.Canvas.GetComponentInChildren<InterstitialAds>());
		Assert.False(icon.isLocked);
		Assert.Equal(1, PlayerPrefs.GetInt("tool_unlock_UnLockInterstitial_ad_cell"));
		Assert.True(World.Logged("Play: magic_effect"));
		Assert.Empty(selected);

		held = Shell.UIObject("VideoLock", null).AddComponent<LockIcon>();
		held.id = "video_cell";
		held.unlockType = UnlockManager.UnLockType.UnLockVideo;
		held.isLocked = true;
		icon = Scroll("dimsum_saucedec", selected, held).ItemsList[9].GetComponentInChildren<LockIcon>();
		// A video lock pauses time at 0 while its ad is up.
		World.Click(icon.transform.parent.gameObject);
		World.Run(0.1f);
		Assert.Equal(0f, Time.timeScale);
		// A failed ad restores music and time and leaves the lock closed.
		NativeSdk.Report("OnAdsFailed", "{\"ad_type\":\"2724\"}");
		World.Run(0.1f);
		Assert.Null(Shell.Canvas.GetComponentInChildren<RewardAds>());
		Assert.Equal(1f, AudioManager.Instance.bgMusicVolume);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(icon.isLocked);
		World.Click(icon.transform.parent.gameObject);
		World.Run(0.1f);
		// A second try rewarded even with an empty payload unlocks the item and stores its key.
		NativeSdk.Report("OnRewarded", "{}");
		World.Run(0.1f);
		Assert.False(icon.isLocked);
		Assert.Equal(1, PlayerPrefs.GetInt("tool_unlock_UnLockVideo_video_cell"));
		Assert.Null(Shell.Canvas.GetComponentInChildren<RewardAds>());
	}

	[Fact]
	public void EatLayerShowsTheDishRecipeWhosePhotoIsSavedAndSharedThenNextLeaves()
	{
		World.Fresh();
		// The screenshot is deleted so that its size below comes from this run.
		System.IO.File.Delete(Application.persistentDataPath + "/screenshot.png");
		Shell.Build("SpringRollScene");
		GameDatas.Instance.m_packageIndex = 0;
		GameObject share;
		RecipeLayer recipe = Recipe(out share);
		Eat(recipe);
		// Waits up to 3 seconds for the frame's url to be set.
		Assert.True(Headless.RunUntil(() => recipe.m_foodFrame.GetComponent<DynamicAsset>().url != null, 3));
		Assert.Equal("JALVETRO/recipe/springroll.png", recipe.m_foodFrame.GetComponent<DynamicAsset>().url);
		World.Run(0.1f);
		Assert.Equal(new Vector2(Screen.width, Screen.height), ((RectTransform)recipe.m_food.transform).sizeDelta);
		Assert.Equal(0.4f, recipe.m_food.transform.localScale.x, 3);
		Assert.True(Shell.UI.gameObject.activeSelf);
		// The card waits at y 10, above the screen, with Next hidden.
		Assert.Equal(10f, recipe.transform.position.y, 3);
		Assert.False(recipe.m_btnNext.activeSelf);

		GameObject next = Shell.Button(GameUIManager.sNext);
		next.SetActive(true);
		// The shared Next slides the card down to y 0 and shows its Next and Photo buttons.
		World.Click(next);
		World.Run(1.2f);
		Assert.Equal(0f, recipe.transform.position.y, 3);
		Assert.True(recipe.m_btnNext.activeSelf && recipe.m_btnPhoto.activeSelf);

		// The photo plays the camera sound, requests permission and saves the image, then hides
		// the flash.
		World.Click(recipe.m_btnPhoto);
		World.Run(0.5f);
		Assert.True(World.Logged("Play: camera"));
		Assert.True(World.Logged("SDK: PermissionManager.requestPermission(1)"));
		// The second argument must repeat the byte count, and group 1 is compared with the file's
		// length below.
		Match saved = Regex.Match(string.Join("\n", World.Log), "SDK: SharePlugin.saveImage\\(Chinese Food Maker, <(\\d+) bytes>, \\1\\)");
		Assert.True(saved.Success);
		Assert.True(World.Logged("popAlertDialog(Saved succesfully.)"));
		Assert.False(recipe.m_photoMask.gameObject.activeSelf);

		// Clicks every share button once.
		foreach (Transform button in share.transform) World.Click(button.gameObject);
		Headless.Frame();
		// The trailing parenthesis makes the string match the end of each logged share call;
		// TrimEnd removes it to get the file path.
		string file = Application.persistentDataPath + "/screenshot.png)";
		Assert.Equal(long.Parse(saved.Groups[1].Value), new System.IO.FileInfo(file.TrimEnd(')')).Length);
		Assert.True(World.Logged("SDK: SharePlugin.shareToFacebook(, " + file));
		Assert.Contains(World.Log, l => l.StartsWith("SDK: SharePlugin.shareToTwitter(") && l.EndsWith(file));
		Assert.Contains(World.Log, l => l.StartsWith("SDK: SharePlugin.shareToEmail(") && l.EndsWith(file));
		// All three shares fail in the headless world, each with its own alert.
		Assert.Equal(3, World.Count("popAlertDialog(Fail to share. Please check your setting.)"));

		int clicks = World.Count("Play: click_button");
		World.Click(recipe.m_btnNext);
		// The card's Next plays exactly one click sound.
		Assert.Equal(clicks + 1, World.Count("Play: click_button"));
		World.Run(1.2f);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}

	[Fact]
	public void OwnedPacksAreRefusedWithAnAlertAndNeverBoughtAgain()
	{
		World.Fresh();
		Shell.Build("HomeScene");
		// With food, decorations and ads owned, the full pack is refused with the alert for the
		// other four packs.
		PlayerPrefs.SetInt("unlock_food", 1);
		PlayerPrefs.SetInt("unlock_decoration", 1);
		PlayerPrefs.SetInt("unlock_ads", 1);
		ShopLayer shop = OpenShop();
		World.Click(shop.m_fullPack);
		Assert.True(World.Logged("popAlertDialog(You have already purchased the other four packages!)"));

		PlayerPrefs.SetInt("unlock_food", 0);
		PlayerPrefs.SetInt("unlock_decoration", 0);
		PlayerPrefs.SetInt("unlock_ads", 0);
		// With unlock_all set, each of the four packs gives the owned alert and no purchase is
		// made.
		PlayerPrefs.SetInt("unlock_all", 1);
		World.Click(shop.m_fullPack);
		World.Click(shop.m_foodPack);
		World.Click(shop.m_decPack);
		World.Click(shop.m_adsPack);
		World.Run(0.2f);
		Assert.Equal(4, World.Count(Owned));
		Assert.False(World.Logged("IapManager.purchase"));
	}

	[Fact]
	public void PurchasesCountOnlyForThisStoresIdsAndWhileAShopIsOpen()
	{
		World.Fresh();
		Shell.Build("HomeScene");
		ShopLayer shop = OpenShop();
		// An id under another store prefix unlocks nothing, yet 1.5 seconds later the shop is
		// gone.
		NativeSdk.Report("OnPurchaseSuccess", "com.studioa.school_lunchmaker.food");
		World.Run(1.5f);
		Assert.False(UnlockManager.instance.isFoodUnlocked);
		Assert.True(shop == null);

		// With no shop open, even this store's reports unlock nothing and leave ads on.
		NativeSdk.Report("OnPurchaseSuccess", Store + "food");
		NativeSdk.Report("OnRestoreQuerySuccess", Store + "unlockall");
		Headless.Frame();
		Assert.False(UnlockManager.instance.isFoodUnlocked || UnlockManager.instance.isAllUnlocked);
		Assert.False(PluginManager.Instance.IsAdRemovedByIAP);
	}

	[Fact]
	public void SkippedVideoClosesTheMiniShopAndUnlocksNothing()
	{
		World.Fresh();
		Shell.Build("SpringRollScene");
		Connection(true);
		NativeSdk.adAvailable = true;
		List<GameObject> items = Scroll("springroll_sauce", new List<int>()).ItemsList;
		World.Click(items[6]);
		MiniShopLayer mini = Shell.Canvas.GetComponentInChildren<MiniShopLayer>();
		Headless.Frame();
		World.Click(mini.m_getFreePack);
		World.Run(0.1f);
		Assert.Equal(0f, AudioManager.Instance.bgMusicVolume);
		// An ad closed without a reward closes the mini shop and restores the music, but the item
		// stays locked, no key is stored, and no bling or Good clone appears.
		NativeSdk.Report("OnAdsCollapsed", "{\"ad_type\":\"2724\"}");
		World.Run(0.5f);
		Assert.True(mini == null);
		Assert.Equal(1f, AudioManager.Instance.bgMusicVolume);
		Assert.True(items[6].GetComponentInChildren<LockIcon>().isLocked);
		Assert.Equal(0, PlayerPrefs.GetInt("tool_unlock_UnLockMiniShop_springroll_sauce_6"));
		Assert.False(World.Logged("Play: bling"));
		Assert.Null(Shell.GameLayer.transform.Find("Good(Clone)"));
	}

	[Fact]
	public void RecipePhotoAsksAgainAfterADenialButNotOnceNextWasTapped()
	{
		World.Fresh();
		Shell.Build("SpringRollScene");
		GameObject share;
		RecipeLayer recipe = Recipe(out share);
		Eat(recipe);
		World.Run(1.5f);
		GameObject next = Shell.Button(GameUIManager.sNext);
		next.SetActive(true);
		World.Click(next);
		World.Run(1.2f);

		// With permission denied, each photo tap asks again and nothing is saved.
		NativeSdk.permissionGranted = false;
		World.Click(recipe.m_btnPhoto);
		World.Run(0.5f);
		World.Click(recipe.m_btnPhoto);
		World.Run(0.5f);
		Assert.Equal(2, World.Count("SDK: PermissionManager.requestPermission(1)"));
		Assert.False(World.Logged("saveImage"));

		// After the card's Next, a photo tap no longer asks, so the count stays at 2.
		World.Click(recipe.m_btnNext);
		World.Click(recipe.m_btnPhoto);
		World.Run(0.5f);
		Assert.Equal(2, World.Count("requestPermission"));
	}
}
