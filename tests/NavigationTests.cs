/*
 * Checks navigation scene by scene. Helpers build the smallest object trees each controller reads
 * (story props, dish list, kneading layers). Each test then steps the headless clock, clicks or
 * taps, and asserts on active objects, scene names, PlayerPrefs and the host log. Singletons such
 * as GameDatas, UnlockManager, PluginManager and MySceneManager keep state from step to step
 * within a test, and each test opens with World.Fresh.
 */
using System.Collections.Generic;
using System.Linq;
using JALVETRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NavigationTests
{
	static GameObject Child(string name, Transform parent)
	{
		var go = new GameObject(name);
		// Passing false keeps the child's local transform, so it sits at the parent's origin
		// instead of keeping its world position.
		go.transform.SetParent(parent, false);
		return go;
	}

	[Fact]
	public void HomeShowsItsButtonsAndStartGoesToTheStory()
	{
		World.Fresh();
		Shell.Build("HomeScene");
		GameObject foods = Child("Foods", Shell.GameLayer.transform);
		Shell.Controller<HomeSceneController>(null).m_foods = foods;
		// Set beforehand so the test can see the home scene clear it.
		GameDatas.Instance.m_moduleBack = true;
		// Timeline: foods are still at scale zero at 0.9 s, at full scale by 1.4 s with Start
		// still hidden, and all four buttons are shown by 2.4 s.
		World.Run(0.9f);
		Assert.Equal(Vector3.zero, foods.transform.localScale);
		Assert.True(World.Logged("Play: home_them"));
		Assert.True(World.Logged("Play: bgm_home (loop)"));
		Assert.False(GameDatas.Instance.m_moduleBack);
		World.Run(0.5f);
		Assert.Equal(Vector3.one, foods.transform.localScale);
		Assert.False(Shell.Button("Btn_Start").activeSelf);
		World.Run(1f);
		foreach (string b in new[] { "Btn_Shop", "Btn_Rateus", "Btn_Policy", "Btn_Start" })
			Assert.True(Shell.Button(b).activeSelf);

		World.Click(Shell.Button("Btn_Policy"));
		// The second click comes straight after the first, and the count of one shows it opened
		// nothing.
		World.Click(Shell.Button("Btn_Policy"));
		Assert.Equal(1, World.Count("Open URL: https://www.studioa.example/privacy/"));
		World.Run(0.6f);
		World.Click(Shell.Button("Btn_Rateus"));
		Assert.NotNull(Shell.Canvas.GetComponentInChildren<RateUsPopUp>());
		World.Run(0.6f);
		World.Click(Shell.Button("Btn_Start"));
		Assert.True(World.Logged("Play: shop_door_bell"));
		Assert.True(World.Logged("Play: let_play"));
		// Pressing Start leaves the button's particle at sorting order 5.
		Assert.Equal(5, Shell.Button("Btn_Start").GetComponentInChildren<Particle2DSystem>().sortingOrder);
		World.Run(0.6f);
		// The click-sound count doesn't change across the Shop click, so the other buttons stop
		// responding once Start has been pressed.
		int clicks = World.Count("Play: click_button");
		World.Click(Shell.Button("Btn_Shop"));
		Assert.Equal(clicks, World.Count("Play: click_button"));
		// 0.6 + 0.8 = 1.4 s after Start the scene is still HomeScene; by 1.6 s it is StoryScene.
		World.Run(0.8f);
		Assert.Equal("HomeScene", World.ActiveScene);
		World.Run(0.2f);
		Assert.Equal("StoryScene", World.ActiveScene);
	}

	static void Story()
	{
		// The lion carries a renderer, DynamicAsset and AnimationHelp, and the scroll gets its
		// four parts. LionNode starts inactive.
		Shell.Build("StoryScene");
		Transform layer = Shell.GameLayer.transform;
		GameObject lion = Child("Lion", layer);
		lion.AddComponent<SpriteRenderer>();
		lion.AddComponent<DynamicAsset>();
		lion.AddComponent<AnimationHelp>();
		GameObject paper = Child("Paper", layer);
		ScrollPapper scroll = paper.AddComponent<ScrollPapper>();
		scroll.m_left = Child("Left", paper.transform);
		scroll.m_right = Child("Right", paper.transform);
		scroll.m_middle = Child("Middle", paper.transform);
		scroll.m_content = Child("Content", paper.transform);
		scroll.m_root = paper.transform;
		var story = Shell.Controller<StorySceneController>(null);
		story.m_flowerNode = Child("Flower", layer);
		story.m_lionNode = Child("LionNode", layer);
		story.m_lionNode.SetActive(false);
		story.m_lion = lion;
		story.m_particleGold = Child("Gold", layer);
		story.m_particleGold.AddComponent<Particle2DSystem>();
		story.m_particleFlower = Child("Petals", layer);
		story.m_particleFlower.AddComponent<Particle2DSystem>();
		story.m_scrollPapper = paper;
	}

	[Fact]
	public void TheStoryEndsInTheMenuAndOnceSeenCanBeSkipped()
	{
		World.Fresh();
		Story();
		// First viewing: by 26 s story6 has played and Next never showed. The skip preference is
		// set only when ChooseScene loads, 0.5 s later.
		World.Run(26f);
		Assert.True(World.Logged("Play: story6"));
		Assert.False(Shell.Button("Btn_Next").activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("skip", 0));
		World.Run(0.5f);
		Assert.Equal("ChooseScene", World.ActiveScene);
		Assert.Equal(1, PlayerPrefs.GetInt("skip", 0));

		// No World.Fresh here, so the skip flag of 1 carries over. On this run Next appears
		// between 11.2 and 11.4 s, and one frame after a click ChooseScene is active.
		Story();
		World.Run(11.2f);
		Assert.False(Shell.Button("Btn_Next").activeSelf);
		World.Run(0.2f);
		World.Click(Shell.Button("Btn_Next"));
		Headless.Frame();
		Assert.Equal("ChooseScene", World.ActiveScene);
	}

	static ChooseSceneController Choose()
	{
		Shell.Build("ChooseScene");
		GameObject view = Shell.UIObject("ScrollView", Shell.Canvas.transform);
		view.SetActive(false);
		GameObject content = Shell.UIObject("Content", view.transform);
		((RectTransform)content.transform).sizeDelta = new Vector2(3000, 600);
		// The layer is switched off while the controller is added, because Unity doesn't call
		// Awake on an inactive object. The controller's start-up code therefore runs only after
		// the fields below are set, when the layer is switched back on.
		Shell.GameLayer.SetActive(false);
		var choose = Shell.GameLayer.AddComponent<ChooseSceneController>();
		choose.m_nextStepLayer = new GameObject[0];
		choose.m_scrollView = view;
		choose.m_content = content;
		// Five dish entries, Food0 to Food4, under a content area 3000 by 600.
		choose.m_chooseList = Enumerable.Range(0, 5).Select(i => Shell.UIObject("Food" + i, content.transform)).ToList();
		Shell.GameLayer.SetActive(true);
		return choose;
	}

	/// <summary>
	/// Even dish indices expect the looping bgm_make and odd ones bgm_make2, each with its own
	/// target scene.
	/// </summary>
	[Theory]
	[InlineData(0, "SpringRollScene", "bgm_make (loop)")]
	[InlineData(1, "DimSumScene", "bgm_make2")]
	[InlineData(2, "DumplingScene", "bgm_make (loop)")]
	[InlineData(3, "NoodleScene", "bgm_make2")]
	[InlineData(4, "CookieScene", "bgm_make (loop)")]
	public void ATappedDishOpensItsSceneAndNoSecondTapIsTaken(int dish, string scene, string music)
	{
		World.Fresh();
		var choose = Choose();
		World.Run(4.6f);
		// The first tap, at 4.6 s, leaves m_moduleBack false; the selection comes from the second
		// tap 0.3 s later.
		World.Click(choose.m_chooseList[dish]);
		Assert.False(GameDatas.Instance.m_moduleBack);
		World.Run(0.3f);
		World.Click(choose.m_chooseList[dish]);
		Assert.Equal(dish, GameDatas.Instance.m_packageIndex);
		Assert.True(GameDatas.Instance.m_moduleBack);
		Assert.True(World.Logged("Play: " + music));
		// A tap on the next dish (for dish 4, (4 + 1) % 5 = 0) leaves the chosen index as it was.
		World.Click(choose.m_chooseList[(dish + 1) % 5]);
		Assert.Equal(dish, GameDatas.Instance.m_packageIndex);
		// The voice line plays by 1.9 s, and the scene changes between 1.9 and 2.1 s.
		World.Run(1.9f);
		Assert.True(World.Logged("Play: choose" + dish));
		Assert.Equal("ChooseScene", World.ActiveScene);
		World.Run(0.2f);
		Assert.Equal(scene, World.ActiveScene);
	}

	[Fact]
	public void BackFromADishCountsTheLevelAsksForAnAdAndForARatingEverySecondLevel()
	{
		World.Fresh();
		for (int level = 1; level <= 4; level++)
		{
			// Each pass stands for a return from a dish. The completed-level count and the number
			// of 2722 ad requests both equal the pass number.
			GameDatas.Instance.m_moduleBack = true;
			Choose();
			World.Run(0.5f);
			Assert.Equal(level, UnlockManager.instance.GetLvCompleteCount());
			Assert.Equal(level, World.Count("SDK: AdsManager.showAd(2722)"));
			var rate = Shell.Canvas.GetComponentInChildren<RateUsPopUp>();
			// Only pass 2 shows the rating popup. Rating there marks the player as rated, so pass
			// 4, the next even level, shows none.
			Assert.Equal(level == 2, rate != null);
			if (rate != null) World.Click(rate.btnRateus.gameObject);
		}
		Assert.True(UnlockManager.instance.GetRateused());
		// Four passes and one rating give exactly one store rating call.
		Assert.Equal(1, World.Count("SDK: InternalSDK.rateUs()"));
	}

	// The kneading step as the dumpling scene holds it: the board slides in, then the dough takes taps.
	static GameObject Knead(string name, float x)
	{
		GameObject layer = Shell.Layer(name);
		var knead = layer.AddComponent<KneadDoughLayer>();
		knead.m_board = Child("Board", layer.transform);
		knead.m_board.AddComponent<UIEffect>();
		// The dough is a 1 by 1 touch box at x, and its down and up events are sent to the layer's
		// handlers.
		knead.m_dough = Shell.Box(Shell.Sprite("Dough", layer.transform, new Vector3(x, 0)), 1, 1);
		SpriteTouchEvent touch = Shell.Touch(knead.m_dough);
		touch.onDown.AddListener(go => knead.OnDouchTouchDown());
		touch.onUp.AddListener(go => knead.OnDouchTouchUp());
		return layer;
	}

	static void KneadFourTimes(GameObject layer)
	{
		// Each test taps the dough four times to finish one kneading step.
		for (int i = 0; i < 4; i++) World.Tap(layer.GetComponent<KneadDoughLayer>().m_dough.transform.position);
	}

	[Fact]
	public void StepsShowInTurnWithTheFinishEffectAndBackSwapsToThePreviousStep()
	{
		World.Fresh();
		Shell.Build("DumplingScene");
		// The second step's dough sits at x = 2.
		GameObject first = Knead("Knead", 0), second = Knead("Knead2", 2);
		GameObject eat = Shell.Layer("Eat");
		var eatLayer = eat.AddComponent<DumplingEatLayer>();
		eatLayer.m_foods = new System.Collections.Generic.List<GameObject>();
		eatLayer.m_bowl = Child("Bowl", eat.transform);
		eatLayer.m_recipy = Child("Recipe", eat.transform);
		eatLayer.m_spoon = Child("Spoon", eat.transform);
		eatLayer.m_spoon.AddComponent<SpriteDrag>();
		eatLayer.m_spoon.AddComponent<CollisionSpriteTool>();
		// The spoon's effect has autoShow turned off.
		eatLayer.m_spoon.AddComponent<UIEffect>().autoShow = false;
		eatLayer.m_tapEat = Child("TapEat", eat.transform);
		eatLayer.m_tapEat.AddComponent<UIEffect>();
		// The controller gets ChooseScene as its next scene and three step layers, in order.
		Shell.Controller<DumplingScene>("ChooseScene", first, second, eat);
		// The first step is hidden on the first frame and shown by 1.2 s, once the board has slid
		// in.
		Headless.Frame();
		Assert.False(first.activeSelf);
		World.Run(1.2f);
		Assert.True(first.activeSelf);

		KneadFourTimes(first);
		// The finish particle is made under the game layer on the UI sorting layer, and the magic
		// sound plays.
		Transform finish = Shell.GameLayer.transform.Find("FinishParticle");
		Assert.Equal("UI", finish.GetComponent<Particle2DSystem>().sortingLayerName);
		Assert.True(World.Logged("Play: magic_effect"));
		// The next step shows between 0.9 and 1.0 s after the finish, and the one before is
		// hidden.
		World.Run(0.9f);
		Assert.False(second.activeSelf);
		World.Run(0.1f);
		Assert.True(second.activeSelf);
		Assert.False(first.activeSelf);

		World.Run(1.2f);
		KneadFourTimes(second);
		World.Run(1f);
		Assert.True(eat.activeSelf);
		Assert.False(second.activeSelf);
		// The second finish reuses the same particle object: same transform and a single
		// Particle2DSystem.
		Assert.Same(finish, Shell.GameLayer.transform.Find("FinishParticle"));
		Assert.Single(Shell.GameLayer.GetComponentsInChildren<Particle2DSystem>());

		// Btn_Back is switched on by hand before the click. The click reshows the second step and
		// hides the eat layer.
		Shell.Button("Btn_Back").SetActive(true);
		World.Click(Shell.Button("Btn_Back"));
		Assert.True(second.activeSelf);
		Assert.False(eat.activeSelf);
	}

	static void Escape()
	{
		// Pressed for one frame and released on the next, so both key states are seen.
		Headless.SetKey(KeyCode.Escape, true);
		Headless.Frame();
		Headless.SetKey(KeyCode.Escape, false);
		Headless.Frame();
	}

	/// <summary>
	/// Returns null when no PopupLayer is under the canvas.
	/// </summary>
	static PopupLayer Dialog() { return Shell.Canvas.GetComponentInChildren<PopupLayer>(); }

	[Fact]
	public void HomeButtonAndBackKeyAskBeforeLeavingAndOnTheHomeScreenBeforeQuitting()
	{
		World.Fresh();
		Shell.Build("NoodleScene");
		Shell.Controller<NoodleScene>(null);
		World.Run(0.5f);
		Assert.True(Shell.Button("Btn_Home").activeSelf);
		World.Click(Shell.Button("Btn_Home"));
		Headless.Frame();
		Assert.Contains("selection page", Dialog().txtInfo.text);
		// No closes the dialog within 1.1 s.
		World.Click(Dialog().btnNo.gameObject);
		World.Run(1.1f);
		Assert.Null(Dialog());

		Escape();
		Assert.Contains("selection page", Dialog().txtInfo.text);
		// A second Escape while the dialog is open closes it, and the scene stays.
		Escape();
		World.Run(1.1f);
		Assert.Null(Dialog());
		Assert.Equal("NoodleScene", World.ActiveScene);

		// With m_btnHomeMap false, Escape asks about the home page instead, and Yes loads
		// HomeScene within one frame.
		Shell.UI.m_btnHomeMap = false;
		Escape();
		Assert.Contains("home page", Dialog().txtInfo.text);
		World.Click(Dialog().btnYES.gameObject);
		Headless.Frame();
		Assert.Equal("HomeScene", World.ActiveScene);

		Shell.Build("NoodleScene");
		Shell.Controller<NoodleScene>(null);
		World.Run(0.5f);
		World.Click(Shell.Button("Btn_Home"));
		Headless.Frame();
		// Yes from the home button changes to ChooseScene between 0.25 and 0.35 s.
		World.Click(Dialog().btnYES.gameObject);
		World.Run(0.25f);
		Assert.Equal("NoodleScene", World.ActiveScene);
		World.Run(0.1f);
		Assert.Equal("ChooseScene", World.ActiveScene);

		Shell.Build("HomeScene");
		Shell.Controller<HomeSceneController>(null).m_foods = Child("Foods", Shell.GameLayer.transform);
		World.Run(0.5f);
		// On the home screen Escape asks before quitting, and Yes calls Application.Quit.
		Escape();
		Assert.Contains("quit this game", Dialog().txtInfo.text);
		World.Click(Dialog().btnYES.gameObject);
		Assert.True(World.Logged("Application.Quit"));
	}

	[Fact]
	public void TheConfirmDialogIsOneAtATimeSizedToItsTextAndAnswersOnce()
	{
		World.Fresh();
		Shell.Build("NoodleScene");
		Shell.Controller<NoodleScene>(null);
		World.Run(0.5f);
		World.Click(Shell.Button("Btn_Home"));
		World.Run(0.6f);
		// The second click, 0.6 s later, leaves a single dialog: the background is 500 by 500 and
		// the text area 300 by 300.
		World.Click(Shell.Button("Btn_Home"));
		Headless.Frame();
		PopupLayer dialog = Assert.Single(Shell.Canvas.GetComponentsInChildren<PopupLayer>());
		Assert.Equal(new Vector2(500, 500), dialog.bg.sizeDelta);
		Assert.Equal(new Vector2(300, 300), dialog.txtInfo.rectTransform.sizeDelta);
		Assert.True(World.Logged("Play: popup"));

		// Only the first answer counts. No then Yes clears curDialog, removes the dialog by 1.1 s
		// and leaves the scene unchanged.
		World.Click(dialog.btnNo.gameObject);
		World.Click(dialog.btnYES.gameObject);
		Assert.Null(ConfirmPopUpController.Instance.curDialog);
		World.Run(1.1f);
		Assert.Null(Dialog());
		Assert.Equal("NoodleScene", World.ActiveScene);
	}

	[Fact]
	public void RatingIsRecordedAndAskedOfTheStoreFromRateOrFromWhysConfirm()
	{
		World.Fresh();
		Shell.Build("HomeScene");
		Shell.Button("Btn_Rateus").SetActive(true);
		Headless.Frame();
		World.Click(Shell.Button("Btn_Rateus"));
		Headless.Frame();
		var rate = Shell.Canvas.GetComponentInChildren<RateUsPopUp>();
		// The close button starts hidden. Why opens a suggestion dialog, and its Yes both records
		// the rating and makes one store call.
		Assert.False(rate.btnClose.gameObject.activeSelf);
		World.Click(rate.btnWhy.gameObject);
		Headless.Frame();
		Assert.Contains("Your suggestion", Dialog().txtInfo.text);
		Assert.False(UnlockManager.instance.GetRateused());
		World.Click(Dialog().btnYES.gameObject);
		Assert.True(UnlockManager.instance.GetRateused());
		Assert.Equal(1, World.Count("SDK: InternalSDK.rateUs()"));
		World.Run(1.1f);
		Assert.Null(Shell.Canvas.GetComponentInChildren<RateUsPopUp>());

		// Clearing PlayerPrefs resets the rated flag, so the direct rate button can record it
		// again and makes a second store call.
		PlayerPrefs.DeleteAll();
		World.Click(Shell.Button("Btn_Rateus"));
		Headless.Frame();
		World.Click(Shell.Canvas.GetComponentInChildren<RateUsPopUp>().btnRateus.gameObject);
		Assert.True(UnlockManager.instance.GetRateused());
		Assert.Equal(2, World.Count("SDK: InternalSDK.rateUs()"));
	}

	static bool Near(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.01f; }

	[Fact]
	public void GuidesAppearWhereAskedAndGoWithTheSceneChange()
	{
		World.Fresh();
		World.Load("NoodleScene");
		GuideManager guides = GuideManager.Instance;
		World.Run(0.1f);
		// Moving from (-2, 0) to (2, 1) is an offset of (4, 1), which the finger has covered from
		// its start by 1.5 s.
		guides.ShowGuideMove(new Vector3(-2, 0), new Vector3(2, 1));
		guides.ShowGuideDisplay("arrow1", new Vector3(0, 3));
		// The touch ring sits at (3, -2) and goes from frame click1 to click3 by 1.5 s.
		guides.ShowGuideTouch(new Vector3(3, -2));
		Transform move = guides.transform.Find("finger_move"), display = guides.transform.Find("display");
		Transform touch = guides.transform.Find("finger_touch/circle_click");
		Vector3 start = move.position;
		Headless.Frame();
		Assert.Equal("hand", move.GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(move.GetComponent<SpriteRenderer>().enabled);
		Assert.True(Near(new Vector3(3, -2), touch.position));
		Assert.Equal("click1", touch.GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(Near(new Vector3(0, 3), display.position));
		World.Run(1.5f);
		Assert.True(Near(start + new Vector3(4, 1), move.position));
		Assert.Equal(1f, display.GetComponent<SpriteRenderer>().color.a, 2);
		Assert.Equal("click3", touch.GetComponent<SpriteRenderer>().sprite.name);
		guides.ShowGuideClick(new Vector3(-3, -2));
		Headless.Frame();
		Transform click = guides.transform.Find("finger_click");
		Assert.True(Near(new Vector3(-3, -2), click.position));
		Assert.Equal("click", click.Find("circle").GetComponent<SpriteRenderer>().sprite.name);
		var fingers = new List<string>();
		for (int i = 0; i < 120; i++)
		{
			Headless.Frame();
			string finger = click.GetComponent<SpriteRenderer>().sprite.name;
			// Only changes of sprite are recorded. Over 120 frames the click finger shows
			// finger3_1 then finger3_2, switching once.
			if (fingers.Count == 0 || fingers[fingers.Count - 1] != finger) fingers.Add(finger);
		}
		Assert.Equal(new[] { "finger3_1", "finger3_2" }, fingers);
		guides.ShowGuideArrow(new Vector3(1, 1), GuideManager.Direction.down);
		Transform down = guides.transform.Find("arrow_down");
		// For the down arrow, local up points downward in world space.
		Assert.True(down.TransformPoint(Vector3.up).y < down.position.y);
		guides.ShowGuideDisplay("arrow1", new Vector3(1, 0), false);
		guides.ShowGuideDisplay("arrow1", new Vector3(2, 0), false);
		// Count of displays: one from earlier, plus two, minus one, plus one, gives three.
		guides.RemoveGuideDisplay(0);
		guides.ShowGuideDisplay("arrow1", new Vector3(3, 0), false);
		Headless.Frame();
		Assert.Equal(3, guides.transform.Cast<Transform>().Count(t => t.name == "display"));

		// Even with a 1 s delay, all guide children are gone by the next frame while NoodleScene
		// is still active.
		MySceneManager.Instance.ReplaceScene("ChooseScene", 1f);
		Headless.Frame();
		Assert.Equal(0, guides.transform.childCount);
		Assert.Equal("NoodleScene", World.ActiveScene);
	}

	[Fact]
	public void AnAlertShowsWhereItSitsOnTheCanvasAndShrinksAwayWhenClosed()
	{
		World.Fresh();
		Shell.Build("HomeScene");
		GameObject alert = Shell.UIObject("Alert", Shell.Canvas.transform);
		// The test expects local (100, 200) on the canvas to give world (1, 2).
		alert.transform.localPosition = new Vector3(100, 200);
		GameObject close = Shell.UIObject("ButtonClose", Shell.UIObject("Content", alert.transform).transform);
		alert.AddComponent<ViewEffect>();
		alert.AddComponent<AlertPopUp>();
		World.Run(1f);
		Assert.True(Near(new Vector3(1, 2), alert.transform.position));
		// ButtonClose sits under Content, and clicking it removes the alert within 0.5 s.
		World.Click(close);
		World.Run(0.5f);
		Assert.True(alert == null);
	}

	static void TransitionSceneHolds(Scene scene, LoadSceneMode mode)
	{
		// Gives TransitionScene its manager whenever that scene loads.
		if (scene.name == "TransitionScene") new GameObject("Transition").AddComponent<TransitionSceneManager>();
	}

	[Fact]
	public void ScenesChangeDirectlyThroughTheTransitionSceneAndOnTopOfEachOther()
	{
		World.Fresh();
		SceneManager.sceneLoaded += TransitionSceneHolds;
		MySceneManager scenes = MySceneManager.Instance;
		AudioManager.Instance.PlayBgMusic(SoundConifgs.Bgm_home);
		// With no delay the replace takes effect on the next frame and sets the level user
		// property.
		scenes.ReplaceScene("HomeScene");
		Headless.Frame();
		Assert.Equal("HomeScene", World.ActiveScene);
		Assert.True(World.Logged("SDK: Analytics.setUserProperty(level, homescene)"));

		// With a 0.5 s delay and the flag set, the scene is still HomeScene at 0.45 s. By 0.55 s
		// it has passed through TransitionScene to NoodleScene, and the background music is still
		// playing.
		scenes.ReplaceScene("NoodleScene", 0.5f, true);
		World.Run(0.45f);
		Assert.Equal("HomeScene", World.ActiveScene);
		World.Run(0.1f);
		Assert.True(World.Logged("Scene loaded: TransitionScene"));
		Assert.Equal("NoodleScene", World.ActiveScene);
		Assert.True(World.Logged("SDK: Analytics.setUserProperty(level, noodlescene)"));
		Assert.True(GameObject.Find("/[AudioManager]").GetComponent<AudioSource>().isPlaying);

		// A pushed scene loads on top, so two scenes are loaded while NoodleScene stays active.
		// Unloading it brings the count back to one.
		scenes.PushScene("LoadingPage", 0.2f);
		World.Run(0.3f);
		Assert.Equal(2, SceneManager.sceneCount);
		Assert.Equal("NoodleScene", World.ActiveScene);
		scenes.UnloadScene("LoadingPage");
		Headless.Frame();
		Assert.Equal(1, SceneManager.sceneCount);
	}

	[Fact]
	public void TheLoadingSceneOverlayFadesInLoadsTheSceneAndRemovesItself()
	{
		World.Fresh();
		World.Load("ChooseScene");
		int replaced = 0;
		Messenger.AddListener(MySceneManager.EVENT_REPLACE_SCENE, () => replaced++);
		GameObject panel = new GameObject("Panel");
		// The panel's UIEffect gets a 0.3 s disappear time, and the panel is inactive after 0.5 s.
		panel.AddComponent<UIEffect>().tweenTimeDisappear = 0.3f;
		Headless.Frame();
		// Timeline: at 0.5 s the replace event has fired once and the overlay alpha is 0. At 1.6 s
		// the alpha is 1 and CookieScene is active, with no event logged. By 2.4 s the overlay is
		// destroyed and exactly one analytics event has been logged.
		MySceneManager.Instance.replaceSceneNoAds("CookieScene", true, 0.5f);
		World.Run(0.5f);
		Assert.Equal(1, replaced);
		Assert.False(panel.activeSelf);
		var overlay = Object.FindObjectOfType<LoadingScene>();
		Assert.Equal(0f, overlay.group.alpha);
		World.Run(1.1f);
		Assert.Equal(1f, overlay.group.alpha, 2);
		Assert.Equal("CookieScene", World.ActiveScene);
		Assert.Equal(0, World.Count("logEvent"));
		World.Run(0.8f);
		Assert.True(overlay == null);
		Assert.Equal(1, World.Count("SDK: Analytics.logEvent(cookiescene)"));
	}

	[Fact]
	public void TheLoadingOverlayPassesThroughTheLoadingPageAndIsCurrentUntilRemoved()
	{
		World.Fresh();
		World.Load("HomeScene");
		Loading loading = Loading.Create("ChooseScene", 0.5f);
		// Create makes the overlay both current and Instance, and input counts as being on UI.
		Assert.Same(loading, Loading.current);
		Assert.Same(loading, Loading.Instance);
		Assert.True(InputUtil.isOnUI);
		// The studio animation is hidden at 0.4 s and on clip 1 by 0.6 s, by which time
		// LoadingPage is active. LoadingPage stays until 3.5 s, and ChooseScene is active by 3.7
		// s.
		World.Run(0.4f);
		Assert.False(loading.studioAnim.activeSelf);
		World.Run(0.2f);
		Assert.Equal(1, loading.studioAnim.GetComponent<Bones2D.Armature>().animIndex);
		Assert.Equal("LoadingPage", World.ActiveScene);
		World.Run(2.9f);
		Assert.Equal("LoadingPage", World.ActiveScene);
		World.Run(0.2f);
		Assert.Equal("ChooseScene", World.ActiveScene);
		Assert.Same(loading, Loading.current);
		Shell.Build("ChooseScene");
		Shell.Controller<BasePageManager>(null);
		// While the overlay is current, Escape opens no dialog.
		Escape();
		Assert.Null(Dialog());

		// Within 0.3 s Remove clears current, releases the UI input flag and destroys the overlay.
		loading.Remove();
		World.Run(0.3f);
		Assert.Null(Loading.current);
		Assert.False(InputUtil.isOnUI);
		Assert.True(loading == null);
	}

	[Fact]
	public void AnInterstitialIsAskedForOnlyPastTheLaunchWithoutAPurchaseAndWhenNoneShows()
	{
		World.Fresh();
		Shell.Build("LaunchPage");
		MyGlobalManager ads = MyGlobalManager.Instance;
		// No request is made on the launch page, after ads are removed by purchase, or with isIap
		// set.
		ads.ShowInterstitialAds();
		Shell.Build("HomeScene");
		PluginManager.Instance.IsAdRemovedByIAP = true;
		ads.ShowInterstitialAds();
		PluginManager.Instance.IsAdRemovedByIAP = false;
		PluginManager.Instance.isIap = true;
		ads.ShowInterstitialAds();
		PluginManager.Instance.isIap = false;
		// While another ad type (2724) is expanded, no block layer is made. Its collapse leaves
		// the time scale at 1.
		Sdk.NativeSdk.Report("OnAdsExpanded", "{\"ad_type\":\"2724\"}");
		Headless.Frame();
		ads.ShowInterstitialAds();
		Assert.Null(Shell.Canvas.GetComponentInChildren<BlockLayer>());
		Sdk.NativeSdk.Report("OnAdsCollapsed", "{\"ad_type\":\"2724\"}");
		Headless.Frame();
		Assert.Equal(1f, Time.timeScale);

		// With no ad available, the block layer is shown but nothing is requested at 0.2 s. One
		// request goes out by 0.35 s, and the block is gone.
		ads.ShowInterstitialAds();
		var block = Shell.Canvas.GetComponentInChildren<BlockLayer>();
		World.Run(0.2f);
		Assert.False(World.Logged("showAd"));
		World.Run(0.15f);
		Assert.Equal(1, World.Count("SDK: AdsManager.showAd(2722)"));
		Assert.True(block == null);

		Sdk.NativeSdk.adAvailable = true;
		// With an ad available, time stops and the block stays until a 2722 collapse. Time comes
		// back on the first frame after it, and the block goes on the next.
		ads.ShowInterstitialAds();
		World.Run(0.4f);
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(Shell.Canvas.GetComponentInChildren<BlockLayer>());
		Sdk.NativeSdk.Report("OnAdsCollapsed", "{\"ad_type\":\"2722\"}");
		Headless.Frame();
		Assert.Equal(1f, Time.timeScale);
		Headless.Frame();
		Assert.Null(Shell.Canvas.GetComponentInChildren<BlockLayer>());
	}

	[Fact]
	public void PastTheLastStepTheScenesNextSceneLoads()
	{
		World.Fresh();
		Shell.Build("DumplingScene");
		GameObject knead = Knead("Knead", 0);
		// With one step and ChooseScene as the next scene, ChooseScene loads between 0.9 and 1.05
		// s after the last kneading tap.
		Shell.Controller<DumplingScene>("ChooseScene", knead);
		World.Run(2.2f);
		KneadFourTimes(knead);
		World.Run(0.9f);
		Assert.Equal("DumplingScene", World.ActiveScene);
		World.Run(0.15f);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}

	[Fact]
	public void ATapAfterTheGraceTimeClosesAnAdTheSdkNeverClosed()
	{
		World.Fresh();
		Shell.Build("HomeScene");
		Sdk.NativeSdk.adAvailable = true;
		MyGlobalManager.Instance.ShowInterstitialAds();
		World.Run(0.4f);
		// A tap at 0.4 s doesn't close the ad. At 5.3 s a tap restores time, removes the block and
		// clears the shown-ad state.
		World.Tap(Vector3.zero);
		Assert.Equal(0f, Time.timeScale);
		World.Run(4.9f);
		World.Tap(Vector3.zero);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Shell.Canvas.GetComponentInChildren<BlockLayer>());
		Assert.False(PluginManager.Instance.CheckScreenAdIsShowed());
	}
}
