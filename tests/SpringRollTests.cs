/*
 * Tests for the steps of SpringRollScene, each driven headlessly with xUnit. A test calls Layer to
 * start a new shell holding the step layer and a following "Next" layer, then wires the step
 * component's fields to objects it builds, and only then calls Play. After that it drives drags,
 * taps, tilts, pointer circles and timed runs, and checks logged sounds, asset urls, active flags
 * and counts. Mix, Pancake, Fry and Eat play their step up to a known point and return the
 * component, so several tests can carry on from the same state.
 */
using System;
using System.Collections.Generic;
using JALVETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpringRollTests
{
	/// <summary>
	/// Prefix of every expected asset url, so asserted paths read as RP plus a path relative to the
	/// assets root.
	/// </summary>
	static readonly string RP = AppConfigs.RootPath;

	// A fresh SpringRollScene shell with the step layer under test and the layer after it.
	static GameObject Layer(string name, out GameObject next)
	{
		// Called before anything is built, so everything a test builds afterwards goes into this
		// new shell.
		World.Fresh();
		Shell.Build("SpringRollScene");
		// "Next" is made before the layer under test, so the caller can hand both to Play and
		// watch Next light up when the step ends.
		next = Shell.Layer("Next");
		return Shell.Layer(name);
	}

	// SpringRollScene on /GameLayer with these steps; the first shows once the preloads answer.
	static void Play(params GameObject[] layers)
	{
		// Layers are passed in step order, and Play must only run after every field of the step
		// component is set. The assert fails the test if the first layer is not active within one
		// second.
		Shell.Controller<SpringRollScene>("ChooseScene", layers);
		Assert.True(Shows(layers[0], 1));
	}

	/// <summary>
	/// Builds a Vector3 with z left at 0, which is enough for the 2D positions used throughout.
	/// </summary>
	static Vector3 V(float x, float y) { return new Vector3(x, y); }
	static Vector3 P(Component c) { return c.transform.position; }
	static Vector3 P(GameObject go) { return go.transform.position; }

	/// <summary>
	/// Returns the DynamicAsset url, which is what the tests compare with RP plus a relative path.
	/// </summary>
	static string Url(Component c) { return c.GetComponent<DynamicAsset>().url; }
	static string Url(GameObject go) { return go.GetComponent<DynamicAsset>().url; }

	/// <summary>
	/// Runs headless frames until the layer is active or the time is up, and returns whether it
	/// came active.
	/// </summary>
	static bool Shows(GameObject layer, float seconds)
	{
		return Headless.RunUntil(() => layer.activeSelf, seconds);
	}

	static void Hide(params GameObject[] all)
	{
		foreach (GameObject go in all) go.SetActive(false);
	}

	// A painter on a 64 px picture with an 8 px pen, as the scene gives it.
	static RenderTexturePainter Painter(GameObject go) { return Shell.Painter(go, 64, 64, 8); }

	// The pointer pressed at start, then moved round a circle of radius 0.5 below it.
	static void Stir(Vector3 start, int frames, Func<bool> until = null, float turn = Mathf.PI / 20)
	{
		// The pointer goes down at start. At step i it sits at start + 0.5·(sin(i·turn),
		// cos(i·turn) − 1), so the circle is centred 0.5 below start. With the default π/20 one
		// lap takes 40 frames. With π/2 each frame is a quarter turn: (0.5,−0.5), (0,−1),
		// (−0.5,−0.5), then back to (0,0).
		Headless.SetPointer(World.Screen(start), true);
		Headless.Frame();
		// until is checked before each move, so it ends the stroke early. When until is null,
		// exactly frames moves are made.
		for (int i = 1; i <= frames && (until == null || !until()); i++)
		{
			Headless.SetPointer(World.Screen(start + 0.5f * V(Mathf.Sin(i * turn), Mathf.Cos(i * turn) - 1)), true);
			Headless.Frame();
		}
		// The pointer is released back at start, so the gesture ends where it began.
		Headless.SetPointer(World.Screen(start), false);
		Headless.Frame();
	}

	static void Press(string button)
	{
		World.Click(Shell.Button(button));
		// Waits 0.6 s after the click so the layer can react before the next assert.
		World.Run(0.6f);
	}

	[Fact]
	public void SceneShowsItsFirstLayerOnceAllPreloadsAnswerEvenTwiceQueued()
	{
		// After the scene's first layer shows, the pan image must already be in ResManager under
		// StreamingAssets.
		Shell.FirstLayerShowsAfterPreloads<SpringRollScene>("SpringRollScene");
		Assert.NotNull(ResManager.Instance.GetAsset(RP + "1springrolls/tools/baking_pan0.png", ResManager.AssetPath.StreamingAssets));
	}

	// The batter step, played until the flour is in the sieve.
	static MixFlourLayer Mix(out GameObject next)
	{
		GameObject layer = Layer("MixFlour", out next);
		Transform lt = layer.transform;
		var mix = layer.AddComponent<MixFlourLayer>();
		mix.m_bowl = Shell.Box(Shell.Obj("Bowl", lt, V(0, -2), typeof(Container)), 3, 2);
		Transform bowl = mix.m_bowl.transform;
		mix.m_Ingredients = Shell.Obj("Ingredients", lt, Vector3.zero);
		Transform ing = mix.m_Ingredients.transform;
		GameObject kettle = Shell.Tool("Kettle", ing, V(-6, 2), 4, bowl, typeof(PourIngredient));
		GameObject salt = Shell.Tool("Salt", ing, V(-4, 2), 3, bowl, typeof(PourIngredient));
		mix.m_sieve = Shell.Obj("Sieve", lt, V(2, 1), typeof(Container), typeof(FlourFall), typeof(UIEffect));
		Shell.Touch(Shell.Box(mix.m_sieve, 2, 1)).onClick.AddListener(go => mix.OnSieveClick());
		mix.m_flourSpoon = Shell.Tool("Spoon", ing, V(5, 2), 2, mix.m_sieve.transform, typeof(PourIngredient), typeof(Container), typeof(UIEffect));
		mix.m_flour = Shell.Obj("Flour", lt, V(7, 2), typeof(DynamicAsset), typeof(UIEffect));
		// The water and the salt both pour into the bowl, while the flour spoon pours into the
		// sieve.
		kettle.GetComponent<PourIngredient>().target = salt.GetComponent<PourIngredient>().target = mix.m_bowl;
		var spoonPour = mix.m_flourSpoon.GetComponent<PourIngredient>();
		spoonPour.target = mix.m_sieve;
		// Both switches are off, but the step itself is still expected to hide the spoon after the
		// third pour; this is asserted at the end of Mix.
		spoonPour.disAppearAffterEffect = spoonPour.destoryAffterDisppear = false;
		mix.m_mixToolNormalIcon = Shell.Tool("HandIcon", lt, V(-6, -3), 0, bowl, typeof(UIEffect));
		mix.m_mixToolElectricIcon = Shell.Tool("ElectricIcon", lt, V(-4, -3), 1, bowl, typeof(UIEffect));
		mix.m_mixCollider = Shell.Box(Shell.Obj("MixCollider", lt, V(0, -2)), 4, 3);
		mix.m_mixToolNormal = Shell.Tool("Hand", lt, V(1, -1), 0, mix.m_mixCollider.transform, typeof(Agitator), typeof(UIEffect));
		mix.m_mixToolNormal.GetComponent<CollisionSpriteTool>().isMove = true;
		var hand = mix.m_mixToolNormal.GetComponent<Agitator>();
		hand.m_originalPath = hand.m_inContainerPath = string.Empty;
		mix.m_mixToolElectric = Shell.Tool("Electric", lt, V(1, 1), 1, mix.m_mixCollider.transform, typeof(Agitator), typeof(UIEffect));
		mix.m_progress = Shell.Progress();
		mix.m_capture = Shell.Obj("Capture", lt, Vector3.zero, typeof(ScreenCaptureRect)).GetComponent<ScreenCaptureRect>();
		// Every object the step reveals during play starts hidden, so the later activeSelf checks
		// show that the layer turned them on.
		Hide(mix.m_sieve, mix.m_flourSpoon, mix.m_flour, mix.m_mixToolNormalIcon, mix.m_mixToolElectricIcon, mix.m_mixCollider,
			mix.m_mixToolNormal, mix.m_mixToolElectric);
		Play(layer, next);
		World.Run(1);

		// Pouring the water must log the juice sound, which shows the kettle was accepted by the
		// bowl.
		World.Drag(P(kettle), bowl.position);
		World.Run(5);
		Assert.True(World.Logged("Play: pouring_juice"));
		World.Drag(P(salt), bowl.position);
		World.Run(5);
		// The sieve and spoon show only after both liquids are in.
		Assert.True(mix.m_sieve.activeSelf && mix.m_flourSpoon.activeSelf);
		World.Run(1);
		for (int i = 0; i < 3; i++)
		{
			// Each pour drags from the spoon's starting spot (5,2), so the spoon has to return
			// there after each of the three pours.
			World.Drag(V(5, 2), P(mix.m_sieve));
			World.Run(6);
		}
		Assert.Equal(3, World.Count("Play: pour_flour"));
		Assert.False(mix.m_flourSpoon.activeSelf);
		return mix;
	}

	// The hand whisk icon dropped on the bowl brings the hand whisk.
	static void TakeHandWhisk(MixFlourLayer mix)
	{
		Assert.True(mix.m_mixToolNormalIcon.activeSelf);
		World.Run(1);
		// Drags from the hand icon's spot (−6,−3) onto the bowl. The whisk must be active right
		// away, before any further run.
		World.Drag(V(-6, -3), P(mix.m_bowl));
		Assert.True(mix.m_mixToolNormal.activeSelf);
		World.Run(1.5f);
	}

	[Fact]
	public void MixFlourPoursWaterAndSaltSiftsThreeSpoonsAndStirsTheBatter()
	{
		GameObject next;
		MixFlourLayer mix = Mix(out next);
		for (int i = 0; i < 3; i++)
		{
			// Taps the sieve at (2,1) three times, 2.5 s apart, one sift per tap.
			World.Tap(V(2, 1));
			World.Run(2.5f);
		}
		TakeHandWhisk(mix);

		// Stirs round the whisk's spot at the default slow turn until Next shows. The mix count
		// must then read exactly 900.
		Stir(V(1, -1), 1000, () => next.activeSelf);
		Assert.Equal(900, MixMananger.Instance.mixCurrentCount);
		Assert.True(Shows(next, 1.5f));
	}

	[Fact]
	public void MixFlourSiftsOnFortyTiltsAndSpillsTheBatterOnSixFastStrokes()
	{
		GameObject next;
		MixFlourLayer mix = Mix(out next);
		float x = 0;
		for (int sift = 1; sift <= 3; sift++)
		{
			for (int i = 0; i < 40; i++)
			{
				// Checked before every frame, so the shake sound must not play before the 40th
				// tilt of each sift.
				Assert.Equal(sift - 1, World.Count("Play: shake"));
				// x alternates 0.5, 0, 0.5, …, so every frame is a tilt with z held at −1.
				x = 0.5f - x;
				Headless.acceleration = new Vector3(x, 0, -1);
				Headless.Frame();
			}
			Assert.Equal(sift, World.Count("Play: shake"));
			World.Run(2.5f);
		}
		TakeHandWhisk(mix);

		// Sixty slow frames raise the mix count above 0. Then eight quarter-turn frames, two fast
		// laps, count as a spill.
		Stir(V(1, -1), 60);
		Assert.True(MixMananger.Instance.mixCurrentCount > 0);
		Stir(V(1, -1), 8, null, Mathf.PI / 2);
		Assert.True(World.Logged("Play: failure"));
		World.Run(4);
		// After the failure the count is back to 0, the bowl holds one food child, the whisk sits
		// at (0,2) and can be dragged again, and Next stays hidden.
		Assert.Equal(0, MixMananger.Instance.mixCurrentCount);
		Assert.Equal(1, mix.m_bowl.GetComponent<Container>().foodRoot.transform.childCount);
		Assert.Equal(V(0, 2), P(mix.m_mixToolNormal));
		Assert.True(mix.m_mixToolNormal.GetComponent<SpriteDrag>().enabled);
		Assert.False(next.activeSelf);
	}

	// The pancake step with its bowl, stove, spoon and stick, shown.
	static MakePancakeLayer Pancake(out GameObject next)
	{
		GameObject layer = Layer("MakePancake", out next);
		Transform lt = layer.transform;
		var make = layer.AddComponent<MakePancakeLayer>();
		make.m_bg = Shell.Obj("Bg", lt, Vector3.zero);
		make.m_bgTemp = Shell.Obj("BgTemp", lt, Vector3.zero);
		make.m_whiteTrans = Shell.UIObject("White", Shell.Canvas.transform, typeof(Image));
		make.m_bowl = Shell.Box(Shell.Obj("Bowl", lt, V(-4, -2), typeof(UIEffect)), 2, 1);
		make.m_stove = Shell.Box(Shell.Obj("Stove", lt, V(2, -2), typeof(DynamicAsset)), 3, 2);
		make.m_batter = Shell.Obj("Batter", lt, V(2, -1.5f), typeof(SpriteRenderer));
		// The batter area is a 2×2 box drawn fully transparent. The pancake below is also clear
		// and must reach alpha 1 by the end.
		Shell.Box(make.m_batter, 2, 2).GetComponent<SpriteRenderer>().color = Color.clear;
		make.m_batterCircle = Shell.Obj("Circle", lt, V(2, -1.5f), typeof(SpriteRenderer));
		make.m_pancake = Shell.Obj("Pancake", lt, V(2, -1.5f), typeof(SpriteRenderer));
		make.m_pancake.GetComponent<SpriteRenderer>().color = Color.clear;
		make.m_batterPainter = Painter(Shell.Obj("Painter", lt, V(2, -1.5f)));
		make.m_smoke = Shell.Obj("Smoke", lt, Vector3.zero);
		make.m_spoon = Shell.Tool("Spoon", lt, V(-6, 2), 0, make.m_bowl.transform, typeof(UIEffect), typeof(SortLayerManager), typeof(Container));
		make.m_stick = Shell.Tool("Stick", lt, V(6, 2), 1, make.m_batter.transform, typeof(UIEffect), typeof(SortLayerManager));
		foreach (string name in new[] { "Triggle", "Triggle2", "Triggle3", "Batter" })
		{
			// The y offset comes from the name length: "Triggle" gives 2 − 0.7 = 1.3, "Triggle2"
			// and "Triggle3" both give 1.2, and "Batter" gives 1.4.
			Shell.Obj(name, make.m_stick.transform, V(6, 2 - name.Length * 0.1f));
		}
		// The stick's own Batter child starts hidden and must show once the stick is dropped on
		// the batter.
		Hide(make.m_bgTemp, make.m_whiteTrans, make.m_stick, make.m_smoke, make.m_stick.transform.Find("Batter").gameObject);
		Play(layer, next);
		World.Run(1);
		return make;
	}

	[Fact]
	public void MakePancakeScoopsPoursAndSpreadsTheBatterWithTheStick()
	{
		GameObject next;
		MakePancakeLayer make = Pancake(out next);

		World.Drag(V(-6, 2), P(make.m_bowl));
		World.Run(2);
		// A flag of 1 on the spoon marks it as filled after the drop on the bowl.
		Assert.Equal(1, make.m_spoon.GetComponent<BaseObject>().flag);
		World.Drag(P(make.m_spoon), P(make.m_stove));
		World.Run(8);
		// After pouring, the stove image switches from pan 0 to pan 1, and the stick shows.
		Assert.Equal(RP + "1springrolls/tools/baking_pan1.png", Url(make.m_stove));
		Assert.True(make.m_stick.activeSelf);
		World.Run(1);
		World.Drag(V(6, 2), P(make.m_batter));
		World.Run(1);
		Assert.True(make.m_stick.transform.Find("Batter").gameObject.activeSelf);

		// The 800-frame stir starts at (6,−2), not at the batter, and must log the talented sound.
		// Next must follow within 10 s.
		Stir(V(6, -2), 800);
		Assert.True(World.Logged("Play: talented"));
		Assert.True(Shows(next, 10));
		// The pancake's alpha must reach 1 to two decimal places.
		Assert.Equal(1f, make.m_pancake.GetComponent<SpriteRenderer>().color.a, 2);
	}

	[Fact]
	public void MakePancakeLeftMidStepLeavesNoHandlerOnTheTouches()
	{
		GameObject next;
		Pancake(out next);
		// Leaves for ChooseScene in the middle of the step. The pointer gesture that follows must
		// not take the game out of ChooseScene.
		World.Load("ChooseScene");
		Stir(V(0, 0), 10);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}

	// A shelf under the canvas as the scene holds it; item is its prefab.
	static T Shelf<T>(string name, GameObject item, GameObject target, string decType, bool isMove) where T : DragItemScrollViewController
	{
		GameObject view = Shell.UIObject(name, Shell.Canvas.transform);
		// The view is hidden before its children are added, so the layer decides when each shelf
		// appears.
		Hide(view);
		GameObject port = Shell.UIObject("Viewport", view.transform, typeof(Mask));
		view.AddComponent<ScrollRect>().viewport = (RectTransform)port.transform;
		T shelf = view.AddComponent<T>();
		shelf.m_content = Shell.UIObject("Content", port.transform);
		shelf.m_prefab = item;
		shelf.m_actionTarget = target;
		shelf.m_decType = decType;
		// Each shelf reads its images from a folder named after the shelf, e.g.
		// "1springrolls/rolling/meat/".
		shelf.m_pathPre = "1springrolls/rolling/" + name + "/";
		shelf.m_isMove = isMove;
		shelf.m_autoLoad = true;
		shelf.m_cellSize = new Vector2(150, 150);
		view.AddComponent<UIEffect>();
		return shelf;
	}

	// A shelf item's prefab: a container with a food to drag, or a bottle.
	static GameObject Item(bool container)
	{
		GameObject item = Shell.UIObject("Item", Shell.Prefabs(), typeof(BaseObject));
		// A container item keeps its drag parts on a DragFood child and shows a separate Food
		// image. A bottle drags the item itself and pours at its Trigger child.
		GameObject drag = container ? Shell.UIObject("DragFood", item.transform) : item;
		foreach (Type t in new[] { typeof(Image), typeof(DynamicAsset), typeof(UGUIDrag), typeof(DragTool) }) drag.AddComponent(t);
		if (container)
		{
			var box = item.AddComponent<UIContainer>();
			box.m_dragFood = drag;
			box.m_food = Shell.UIObject("Food", item.transform, typeof(DynamicAsset));
		}
		else
		{
			drag.GetComponent<UGUIDrag>().triggerPos = Shell.UIObject("Trigger", item.transform).transform;
		}
		return item;
	}

	static GameObject Food(DragItemScrollViewController shelf, int i)
	{
		// Only meant for container shelves, whose items carry a UIContainer.
		return shelf.GetItem(i).GetComponent<UIContainer>().m_dragFood;
	}

	[Fact]
	public void AddInsertsFillsTheShelvesPaintsTheSauceAndRollsThePancake()
	{
		GameObject next, layer = Layer("AddInserts", out next);
		Transform lt = layer.transform;
		var add = layer.AddComponent<AddInsertsLayer>();
		Vector3 centre = V(0, -1);
		add.m_pancake = Shell.Box(Shell.Obj("Pancake", lt, centre, typeof(DynamicAsset)), 4, 2);
		add.m_pancakeFront = Shell.Obj("PancakeFront", lt, centre, typeof(DynamicAsset));
		add.m_insertFood = Shell.Obj("InsertFood", lt, centre);
		add.m_meat = Shell.Obj("Meat", add.m_insertFood.transform, centre, typeof(Container));
		add.m_vegetable = Shell.Obj("Vegetable", add.m_insertFood.transform, centre, typeof(Container));
		add.m_saucePainter = Painter(Shell.Obj("Sauce", lt, centre));
		add.m_startRoundParticle = Shell.Obj("StartRound", lt, Vector3.zero, typeof(Particle2DSystem));
		add.m_capture = Shell.Obj("Capture", lt, Vector3.zero, typeof(ScreenCaptureRect)).GetComponent<ScreenCaptureRect>();
		add.m_foodMat = new Material(Shader.Find("Sprites/Default"));
		var meats = Shelf<ContainerDragScrollView>("meat", Item(true), add.m_pancake, "springroll_meat", false);
		var veges = Shelf<ContainerDragScrollView>("vege", Item(true), add.m_pancake, "springroll_vegetable", false);
		var sauces = Shelf<DragItemScrollViewController>("sauce", Item(false), add.m_pancake, "springroll_sauce", true);
		add.m_meatScrollView = meats.gameObject;
		add.m_vegetableScrollView = veges.gameObject;
		add.m_sauceScrollView = sauces.gameObject;
		Transform meat = add.m_meat.GetComponent<Container>().foodRoot.transform, vege = add.m_vegetable.GetComponent<Container>().foodRoot.transform;
		Play(layer, next);

		World.Run(6.5f);
		World.DragUI(Food(meats, 2), centre);
		// Item index 2 gives image 3.png, so the file number is the index plus one.
		Assert.Equal(RP + "1springrolls/rolling/meat/3.png", meat.GetChild(0).GetComponent<DynamicAsset>().url);
		Press("Btn_Next");
		World.Run(6.5f);
		World.DragUI(Food(veges, 0), centre);
		// Reset clears only the current step's vegetables and leaves the meat placed in the
		// earlier step.
		Press("Btn_Reset");
		Assert.Equal(0, vege.childCount);
		Assert.Equal(1, meat.childCount);
		World.DragUI(Food(veges, 4), centre);
		Assert.Equal(1, vege.childCount);
		Press("Btn_Next");
		World.Run(6.5f);
		Texture2D canvas = add.m_saucePainter.GetComponent<SpriteRenderer>().sprite.texture;
		// (32,32) is the middle of the 64 px picture. It is not white before any sauce and turns
		// white after the bottle passes back and forth over the centre.
		Assert.NotEqual(Color.white, canvas.GetPixel(32, 32));
		Vector3 right = centre + Vector3.right * 0.1f;
		World.DragUI(sauces.GetItem(1), centre, right, centre, right, centre);
		Assert.Equal(Color.white, canvas.GetPixel(32, 32));
		Press("Btn_Next");

		// A 45-frame circle at (5,−3) rolls the pancake. It must show rolling4_0 and store a
		// capture under the key "Capture".
		Stir(V(5, -3), 45);
		Assert.Equal(RP + "1springrolls/rolling/rolling4_0.png", Url(add.m_pancake));
		Assert.True(GameDatas.Instance.m_captureDic.ContainsKey("Capture"));
		Assert.True(Shows(next, 2.5f));
	}

	// The fry step, played until the oil is hot and the three rolls show.
	static FrySpringrollLayer Fry(out GameObject next)
	{
		GameObject layer = Layer("Fry", out next);
		Transform lt = layer.transform;
		var fry = layer.AddComponent<FrySpringrollLayer>();
		Stove stove = fry.m_stove = Shell.Obj("Stove", lt, V(-4, -2), typeof(Stove), typeof(UIEffect)).GetComponent<Stove>();
		stove.m_fire = Shell.Obj("Fire", stove.transform, V(-4, -2), typeof(SpriteRenderer));
		stove.m_switch = Shell.Box(Shell.Obj("Switch", stove.transform, V(-4, -3.5f)), 1, 1);
		Shell.Touch(stove.m_switch).onClick.AddListener(go => stove.OnSwitchClick());
		fry.m_pan = Shell.Box(Shell.Obj("Pan", lt, V(0, -1), typeof(UIEffect)), 3, 3);
		fry.m_panOil = Shell.Obj("Oil", lt, V(0, -1), typeof(SpriteRenderer));
		fry.m_panOilBubble = Shell.Obj("OilBubble", lt, V(0, -1), typeof(SpriteRenderer));
		fry.m_plateLeft = Shell.Box(Shell.Obj("PlateLeft", lt, V(-5, 1)), 2, 2);
		fry.m_plateRight = Shell.Obj("PlateRight", lt, V(5, -1), typeof(UIEffect));
		fry.m_rolls = new List<GameObject>();
		for (int i = 0; i < 3; i++)
		{
			GameObject roll = Shell.Tool("Roll" + i, fry.m_plateRight.transform, V(5, -0.2f - 0.6f * i), i, fry.m_pan.transform, typeof(FryFood), typeof(SortLayerManager));
			// The rolls sit 0.6 apart on the plate, so 0.4 high colliders keep them from
			// overlapping: y = −0.2, −0.8 and −1.4.
			roll.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.4f);
			Shell.Sprite("Up", roll.transform, P(roll));
			Shell.Obj("Bubble", roll.transform, P(roll), typeof(SpriteRenderer));
			fry.m_rolls.Add(roll);
		}
		Hide(fry.m_pan, fry.m_plateLeft, fry.m_plateRight);
		Play(layer, next);
		World.Run(3.5f);
		// The tap on the switch lights the fire. The eight seconds after it give the oil time to
		// heat and the rolls time to show.
		World.Tap(P(stove.m_switch));
		Assert.True(stove.m_fire.activeSelf);
		World.Run(8);
		return fry;
	}

	[Fact]
	public void FrySpringrollFriesEachRollAndPlatesItInTime()
	{
		GameObject next;
		FrySpringrollLayer fry = Fry(out next);

		foreach (GameObject roll in fry.m_rolls)
		{
			World.Drag(P(roll), P(fry.m_pan));
			World.Run(6);
			// Six seconds in the pan turn a roll to dry2. Dropping it on the left plate makes the
			// plate its parent.
			Assert.Equal(RP + "1springrolls/fry/dry2.png", Url(roll));
			World.Drag(P(roll), P(fry.m_plateLeft));
			Assert.Equal(fry.m_plateLeft.transform, roll.transform.parent);
			World.Run(0.5f);
		}
		Assert.True(Shows(next, 4));
		// With all three plated, the left plate ends at scale 1.4, and no explosion was logged.
		Assert.Equal(Vector3.one * 1.4f, fry.m_plateLeft.transform.localScale);
		Assert.False(World.Logged("Play: small_explosion"));
	}

	[Fact]
	public void FrySpringrollBurnsARollLeftInThePanAndLetsItFryAgain()
	{
		GameObject next;
		FrySpringrollLayer fry = Fry(out next);
		GameObject roll = fry.m_rolls[1];
		Vector3 slot = P(roll);

		World.Drag(slot, P(fry.m_pan));
		World.Run(6);
		// Flag 1 marks the roll as done after six seconds. Another 4.2 s in the pan burns it: the
		// explosion plays and its Up child shows dry3.
		Assert.Equal(1, roll.GetComponent<BaseObject>().flag);
		World.Run(4.2f);
		Assert.True(World.Logged("Play: small_explosion"));
		Assert.Equal(RP + "1springrolls/fry/dry3.png", Url(roll.transform.Find("Up")));
		World.Run(6.5f);
		// About 6.5 s later the burnt roll is back: active, flag 0, in its own slot and showing
		// the raw image. Frying it again gives dry2 as usual.
		Assert.True(roll.activeSelf);
		Assert.Equal(0, roll.GetComponent<BaseObject>().flag);
		Assert.Equal(slot, P(roll));
		Assert.Equal(RP + "1springrolls/rolling/rolling4_0.png", Url(roll));

		World.Drag(slot, P(fry.m_pan));
		World.Run(6);
		Assert.Equal(RP + "1springrolls/fry/dry2.png", Url(roll));
	}

	[Fact]
	public void DecorateSpringrollKeepsTheTappedSauceAndGoesOnWithNext()
	{
		GameObject next, layer = Layer("Decorate", out next);
		var dec = layer.AddComponent<DecorateSpringrollLayer>();
		dec.m_rolls = Shell.Obj("Rolls", Shell.GameLayer.transform, V(0, 1), typeof(SpriteRenderer));
		dec.m_saucePlate = Shell.Obj("SaucePlate", layer.transform, V(3, -2));
		dec.m_sauce = Shell.Obj("Sauce", dec.m_saucePlate.transform, V(3, -2), typeof(DynamicAsset));
		dec.m_sauceScrollView = Shell.UIObject("Sauces", Shell.Canvas.transform);
		Hide(dec.m_saucePlate, dec.m_sauceScrollView);
		dec.m_sauceScrollView.AddComponent<ScrollRect>();
		var view = dec.m_sauceScrollView.AddComponent<ScrollViewController>();
		view.m_decType = "springroll_saucedec";
		view.m_content = Shell.UIObject("Content", dec.m_sauceScrollView.transform, typeof(GridLayoutGroup));
		var cell = Shell.UIObject("Cell", Shell.Prefabs(), typeof(Image), typeof(DynamicAsset), typeof(ItemCell)).GetComponent<ItemCell>();
		cell.m_Bg = Shell.UIObject("Bg", cell.transform);
		cell.m_Btn = cell.gameObject;
		view.m_itemPrefab = cell.gameObject;
		Play(layer, next);
		World.Run(1);
		// On play the step moves the rolls from GameLayer under itself and puts them on the "Make"
		// sorting layer.
		Assert.Equal(layer.transform, dec.m_rolls.transform.parent);
		Assert.Equal("Make", dec.m_rolls.GetComponent<SpriteRenderer>().sortingLayerName);

		World.Click(view.ItemsList[4]);
		World.Run(0.2f);
		Assert.True(dec.m_saucePlate.activeSelf);
		Press("Btn_Reset");
		// Reset hides the plate and the Next button but keeps the last chosen index (4).
		Assert.False(dec.m_saucePlate.activeSelf || Shell.Button("Btn_Next").activeSelf);
		Assert.Equal(4, GameDatas.Instance.m_sauceIndex);
		World.Click(view.ItemsList[2]);
		World.Run(0.2f);
		Assert.Equal(2, GameDatas.Instance.m_sauceIndex);
		// Index 2 loads sauce/3.png, again the index plus one.
		Assert.Equal(RP + "decoration/sauce/3.png", Url(dec.m_sauce));
		Press("Btn_Next");
		Assert.True(Shows(next, 1.5f));
		// Moving on must also hide the sauce shelf.
		Assert.False(dec.m_sauceScrollView.activeSelf);
	}

	// The last step: three rolls, the cup of sauce 3 and the recipe card.
	static SpringRollEatLayer Eat()
	{
		GameObject next, layer = Layer("Eat", out next);
		// Set before play so the cups and rolls load sauce 3 (index plus one).
		GameDatas.Instance.m_sauceIndex = 2;
		Transform lt = layer.transform;
		var eat = layer.AddComponent<SpringRollEatLayer>();
		eat.m_sauceCup = Shell.Box(Shell.Obj("Cup", lt, V(4, -2), typeof(Container)), 2, 2);
		eat.m_foods = new List<EatUnit>();
		for (int i = 0; i < 3; i++)
		{
			GameObject roll = Shell.Tool("Roll" + i, lt, V(-5 + 2 * i, -3), i, eat.m_sauceCup.transform, typeof(SortLayerManager));
			RenderTexturePainter painter = Painter(roll);
			// Each roll's painter erases a 64 px source texture. Its checker decides when a roll
			// counts as eaten.
			painter.isErase = true;
			painter.sourceTexture = new Texture2D(64, 64);
			var unit = roll.AddComponent<EatUnit>();
			unit.m_painterList = new List<RenderTexturePainter> { painter };
			unit.m_painterChecker = roll.AddComponent<PaintCompleteChecker>();
			Shell.Sprite("Sauce", roll.transform, P(roll)).GetComponent<SpriteRenderer>().color = Color.clear;
			eat.m_foods.Add(unit);
		}
		eat.m_recipy = Shell.Recipe().gameObject;
		eat.m_tapEat = Shell.Obj("TapEat", lt, V(0, 3), typeof(UIEffect));
		Hide(eat.m_tapEat);
		// Only the layer is passed because this is the last step; the Next layer made by Layer is
		// not used.
		Play(layer);
		World.Run(1.2f);
		Assert.True(eat.m_tapEat.activeSelf);
		return eat;
	}

	static bool Bitten(EatUnit unit)
	{
		// A roll counts as bitten once any pixel of its sprite has alpha below 1.
		return Array.Exists(unit.GetComponent<SpriteRenderer>().sprite.texture.GetPixels(), c => c.a < 1);
	}

	[Fact]
	public void SpringRollEatDipsAndEatsThreeRollsThenTheRecipeLeadsToChooseScene()
	{
		SpringRollEatLayer eat = Eat();
		Assert.Equal(RP + "decoration/food_sauce/3.png", Url(eat.m_foods[0].transform.Find("Sauce")));

		foreach (EatUnit unit in eat.m_foods)
		{
			// Each roll dipped in the cup is eaten within 6.5 s and then hidden, still bitten.
			// After the third, the burp plays and both end buttons show.
			World.Drag(P(unit), P(eat.m_sauceCup));
			World.Run(6.5f);
			Assert.False(unit.gameObject.activeSelf);
			Assert.True(Bitten(unit));
		}
		Assert.True(World.Logged("Play: burp"));
		Assert.True(Shell.Button("Btn_EatAgain").activeSelf && Shell.Button("Btn_Next").activeSelf);

		Press("Btn_Next");
		World.Run(1.5f);
		// Next opens the recipe card, and its own Next button leads to ChooseScene.
		GameObject cardNext = eat.m_recipy.GetComponent<RecipeLayer>().m_btnNext;
		Assert.True(cardNext.activeSelf);
		World.Click(cardNext);
		World.Run(1.5f);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}

	[Fact]
	public void SpringRollEatSendsBackARollDroppedMidBiteAndEatAgainBringsAllBack()
	{
		SpringRollEatLayer eat = Eat();
		EatUnit second = eat.m_foods[1];
		Vector3 home = P(second), cup = P(eat.m_sauceCup);

		World.Drag(P(eat.m_foods[0]), cup);
		World.Run(1);
		// While the first roll is still being eaten, a second drop is refused: the second roll
		// snaps back home and stays active.
		World.Drag(home, cup);
		Assert.Equal(home, P(second));
		World.Run(6);
		Assert.True(second.gameObject.activeSelf);
		World.Drag(home, cup);
		World.Run(6.5f);
		World.Drag(P(eat.m_foods[2]), cup);
		World.Run(6.5f);
		Assert.True(Shell.Button("Btn_EatAgain").activeSelf);

		// Eat-again brings every roll back, whole and in place, and a roll can be eaten again.
		Press("Btn_EatAgain");
		foreach (EatUnit unit in eat.m_foods)
		{
			Assert.True(unit.gameObject.activeSelf);
			Assert.False(Bitten(unit));
		}
		Assert.Equal(home, P(second));
		World.Drag(home, cup);
		World.Run(6.5f);
		Assert.False(second.gameObject.activeSelf);
	}
}
