/*
 * Plays the noodle scene's five step layers, from the dough to eating, in a headless world. Each
 * test builds a fresh NoodleScene shell and attaches one step layer with the parts that layer
 * looks up. It starts the controller with that layer and usually the next one, then drives time,
 * drags and taps. It checks the log, GameDatas and the urls and activity of objects.
 * GameDatas.Instance.m_flavorIndex carries the chosen flavour between steps, so later tests set it
 * by hand and expect it in each noodle path, for example noodle/5/4.png for flavour 5.
 */
using System.Linq;
using JALVETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The noodle scene: NoodleScene on /GameLayer and its step layers, from the dough to eating.
public class NoodleTests
{
	/// <summary>
	/// The url last given to the object's DynamicAsset, which the tests compare with the picture
	/// paths the code loads.
	/// </summary>
	static string Url(GameObject go) { return go.GetComponent<DynamicAsset>().url; }

	static string[] Foods(GameObject container)
	{
		// Urls of the container's food children in sibling order, so assertions on pans and plates
		// also check stacking, for example the pan's two oil layers before the noodles.
		return container.GetComponent<Container>().foodRoot.transform.Cast<Transform>().Select(t => Url(t.gameObject)).ToArray();
	}

	// A shelf of ContainerDragScrollView items (decoration type decType) whose drops land on target.
	static ContainerDragScrollView Shelf(string decType, string pathPre, GameObject target, float y)
	{
		// The item template sits under an inactive holder, so the shelf can copy it without the
		// template running itself; each copy shows m_food and is dragged by m_dragFood.
		GameObject item = Shell.UIObject("Item", Shell.Prefabs(), typeof(BaseObject), typeof(UIContainer));
		UIContainer container = item.GetComponent<UIContainer>();
		container.m_food = Shell.UIObject("Food", item.transform, typeof(Image), typeof(DynamicAsset));
		container.m_dragFood = Shell.UIObject("DragFood", item.transform, typeof(Image), typeof(DynamicAsset), typeof(UGUIDrag), typeof(DragTool));

		GameObject view = Shell.UIObject(decType, Shell.Canvas.transform, typeof(ScrollRect));
		// The view stays inactive while its fields are set, so they are in place before the layer
		// shows it; the view is named after its decoration type.
		view.SetActive(false);
		view.transform.position = new Vector3(0, y, 0);
		var shelf = view.AddComponent<ContainerDragScrollView>();
		shelf.m_content = Shell.UIObject("Content", view.transform);
		shelf.m_prefab = item;
		shelf.m_actionTarget = target;
		shelf.m_cellSize = new Vector2(100, 100);
		shelf.m_decType = decType;
		shelf.m_pathPre = pathPre;
		shelf.m_pathSuf = "";
		// With m_autoLoad set, the tests expect the shelf to hold items from m_pathPre without any
		// being added by hand, and ShelfItem reaches them by index.
		shelf.m_autoLoad = true;
		return shelf;
	}

	// A fresh NoodleScene shell with the step layer under test.
	static GameObject Step(string name)
	{
		// Each step test starts from World.Fresh, and the make tests rely on it to find
		// m_flavorIndex back at -1.
		World.Fresh();
		Shell.Build("NoodleScene");
		return Shell.Layer(name);
	}

	// NoodleScene on /GameLayer with these steps, started.
	static void Play(params GameObject[] layers)
	{
		// The layers go in the order the controller shows them, and ChooseScene is where it goes
		// after the last one.
		Shell.Controller<NoodleScene>("ChooseScene", layers);
	}

	static GameObject ShelfItem(ContainerDragScrollView shelf, int i)
	{
		// Returns the drag handle of shelf item i rather than the item, because drops are made
		// with m_dragFood.
		return shelf.GetItem(i).GetComponent<UIContainer>().m_dragFood;
	}

	[Fact]
	public void NoodleSceneShowsItsFirstLayerOnceItsPreloadsAnswer()
	{
		// The shared check is that the first layer shows only after a frame. Here the test also
		// requires that no failure is logged and that the preload has put that dough picture in
		// the StreamingAssets cache.
		Shell.FirstLayerShowsAfterPreloads<NoodleScene>("NoodleScene");
		Assert.False(World.Logged("failed"));
		Assert.NotNull(ResManager.Instance.GetAsset("JALVETRO/noodles/dough/7.png", ResManager.AssetPath.StreamingAssets));
	}

	// What the make step holds: the noodle machine with its button, the plate, the dough and the shelf.
	static MakeNoodleLayer Make(GameObject layer)
	{
		var make = layer.AddComponent<MakeNoodleLayer>();
		// The machine's 3 by 3 box is where dough drops hit-test, and the shelf's m_actionTarget
		// is the machine, so drops at its position count.
		GameObject machineGo = Shell.Box(Shell.Obj("Machine", layer.transform, Vector3.zero), 3, 3);
		var machine = make.m_machine = machineGo.AddComponent<NoodleMachine>();
		machine.m_button = Shell.Box(Shell.Obj("Button", machineGo.transform, new Vector3(0, -2.5f, 0)), 1, 1);
		// A tap reaches the machine only through this SpriteTouchEvent listener, which World.Tap
		// triggers at the button's position 2.5 below the machine.
		Shell.Touch(machine.m_button).onClick.AddListener(go => machine.OnButtonClick());
		machine.m_noodleNode = Shell.Obj("NoodleNode", machineGo.transform, Vector3.zero);
		machine.m_noodle = Shell.Sprite("Noodle", machine.m_noodleNode.transform, Vector3.zero);
		make.m_plate = Shell.Obj("Plate", layer.transform, new Vector3(0, -3, 0), typeof(Container));
		// The plate and the dough start hidden; the test expects the dough to show once a flavour
		// is picked and the plate once the button runs.
		make.m_plate.SetActive(false);
		make.m_dough = Shell.Sprite("Dough", layer.transform, new Vector3(0, 1, 0));
		make.m_dough.SetActive(false);
		make.m_flavorScrollView = Shelf("noodle_flavor", "noodles/dough/", machineGo, -3).gameObject;
		return make;
	}

	// Step 1: a flavour dough onto the machine, the button, the noodles onto the plate.
	[Fact]
	public void MakeNoodleTakesTheChosenDoughThroughTheMachineOntoThePlate()
	{
		GameObject layer = Step("MakeNoodleLayer");
		GameObject next = Shell.Layer("CookNoodleLayer");
		MakeNoodleLayer make = Make(layer);
		var shelf = make.m_flavorScrollView.GetComponent<ContainerDragScrollView>();
		Vector3 machine = make.m_machine.transform.position;

		Play(layer, next);
		// By 6.5 seconds the layer has reported this module's analytics property.
		World.Run(6.5f);
		Assert.True(World.Logged("SDK: Analytics.setUserProperty(module, food1.0_core_friednoodles)"));

		GameObject plain = ShelfItem(shelf, 0);
		Vector3 slot = plain.transform.localPosition;
		// Dropping flavour 0 on the machine hides that shelf item and records index 0.
		World.DragUI(plain, machine);
		Assert.False(plain.activeSelf);
		Assert.Equal(0, GameDatas.Instance.m_flavorIndex);

		// A second drop swaps the doughs: item 0 returns to the slot saved above, the index
		// becomes 3, and the dough shows noodles/dough/3.png.
		World.DragUI(ShelfItem(shelf, 3), machine);
		Assert.True(plain.activeSelf);
		Assert.Equal(slot, plain.transform.localPosition);
		Assert.Equal(3, GameDatas.Instance.m_flavorIndex);
		Assert.EndsWith("noodles/dough/3.png", Url(make.m_dough));

		World.Run(0.1f);
		// With a dough in place the tap runs the machine: the plate shows, the shelf hides and the
		// machine sound starts.
		World.Tap(make.m_machine.m_button.transform.position);
		Assert.True(make.m_plate.activeSelf);
		Assert.False(shelf.gameObject.activeSelf);
		Assert.True(World.Logged("Play: freezer_running"));
		World.Run(4f);
		// Four seconds in, the plate holds one noodle picture, flavour 3 at frame 4.
		Assert.Equal(new[] { "JALVETRO/noodles/noodle/noodle/3/4.png" }, Foods(make.m_plate));
		World.Run(4f);
		// After four more seconds the ding plays and the controller hands over to the cook layer.
		Assert.True(World.Logged("Play: ding"));
		Assert.True(next.activeSelf);
		Assert.False(layer.activeSelf);
	}

	[Fact]
	public void MakeNoodleMachineButtonIsOffUntilADoughIsOnIt()
	{
		GameObject layer = Step("MakeNoodleLayer");
		MakeNoodleLayer make = Make(layer);
		Play(layer);
		World.Run(6.5f);

		// With no dough picked the tap is ignored: after a second there is no plate and no machine
		// sound, and the flavour index still reads -1.
		World.Tap(make.m_machine.m_button.transform.position);
		World.Run(1f);
		Assert.False(make.m_plate.activeSelf);
		Assert.False(World.Logged("Play: freezer_running"));
		Assert.Equal(-1, GameDatas.Instance.m_flavorIndex);
	}

	// A tool the player drags onto target; one that pours, pours onto target.
	static GameObject Tool(string name, GameObject layer, Vector3 pos, int tag, GameObject target, params System.Type[] types)
	{
		// Shell.Tool supplies the collider, the drag and the BaseObject tag. The pour target is
		// set only on tools that carry a PourIngredient, and it can differ from the
		// collidersContainer.
		GameObject go = Shell.Tool(name, layer.transform, pos, tag, target.transform, types);
		if (go.GetComponent<PourIngredient>()) go.GetComponent<PourIngredient>().target = target;
		return go;
	}

	// What the cook step holds: the pot on the stove, the kettle, the thermometer, the plate of
	// noodles, the stove's dial frame, the smoke and the progress bar.
	static CookNoodleLayer Cook(GameObject layer)
	{
		var cook = layer.AddComponent<CookNoodleLayer>();
		// The pot's 2 by 2 box is where the kettle, thermometer and plate are dropped; each of
		// these tools carries its own tag, 0, 1 and 2.
		cook.m_pot = Shell.Box(Shell.Obj("Pot", layer.transform, new Vector3(0, -2, 0), typeof(Container)), 2, 2);
		cook.m_stove = Shell.Obj("Stove", layer.transform, new Vector3(0, -3, 0));
		Stove stove = cook.m_stove.AddComponent<Stove>();
		stove.m_switch = Shell.Obj("Switch", cook.m_stove.transform, new Vector3(2, -4, 0));
		stove.m_fire = Shell.Obj("Fire", cook.m_stove.transform, new Vector3(0, -3, 0), typeof(SpriteRenderer));
		cook.m_water = Tool("Kettle", layer, new Vector3(-5, 2, 0), 0, cook.m_pot, typeof(UIEffect), typeof(PourIngredient));
		cook.m_temperature = Tool("Thermometer", layer, new Vector3(5, 2, 0), 1, cook.m_pot, typeof(UIEffect), typeof(Temperature));
		cook.m_temperature.GetComponent<Temperature>().m_pointNode = Shell.Obj("Needle", cook.m_temperature.transform, new Vector3(5, 2, 0));
		// The thermometer and the plate start hidden, and the cook test expects the plate to show
		// after the boil.
		cook.m_temperature.SetActive(false);
		cook.m_plate = Tool("Plate", layer, new Vector3(5, 0, 0), 2, cook.m_pot, typeof(UIEffect), typeof(Container), typeof(PourIngredient));
		cook.m_plate.SetActive(false);
		cook.m_smoke0 = Shell.Particle("Smoke0", layer.transform);
		cook.m_smoke1 = Shell.Particle("Smoke1", layer.transform);
		cook.m_smoke2 = Shell.Particle("Smoke2", layer.transform);
		cook.m_bubble = Shell.Particle("Bubble", layer.transform);
		GameObject frame = Shell.Obj("TimeFrame", layer.transform, Vector3.zero, typeof(Image));
		frame.SetActive(false);
		cook.m_timeFrame = frame.AddComponent<StoveButtonFrame>();
		cook.m_timeFrame.m_root = Shell.Obj("Root", frame.transform, new Vector3(6, -4, 0));
		// The frame's root, dial and point are all built at (6,-4); the cook test expects the root
		// at the origin once the frame comes up.
		cook.m_timeFrame.m_button = Shell.Box(Shell.Obj("Dial", cook.m_timeFrame.m_root.transform, new Vector3(6, -4, 0)), 2, 2);
		cook.m_timeFrame.m_buttonPoint = Shell.Obj("Point", cook.m_timeFrame.m_button.transform, new Vector3(6, -4, 0));
		cook.m_progress = Shell.Progress();
		return cook;
	}

	// The kettle and then the thermometer dragged to the pot; the dial frame comes up at the centre.
	static void HeatUp(CookNoodleLayer cook)
	{
		// The waits keep each drag after its tool is shown: 1.5 seconds before the kettle, 6.5
		// after the water, and 3 for the dial frame to come up.
		World.Run(1.5f);
		World.Drag(cook.m_water.transform.position, cook.m_pot.transform.position);
		World.Run(6.5f);
		World.Drag(cook.m_temperature.transform.position, cook.m_pot.transform.position);
		World.Run(3f);
	}

	// The dial turned round under the pointer (one step a move), then let go.
	static void Dial(int moves)
	{
		// The press starts at angle 0 on a circle of radius 0.5 round the origin, where the
		// frame's root sits by then.
		Headless.SetPointer(World.Screen(new Vector3(0.5f, 0, 0)), true);
		Headless.Frame();
		for (int i = 0; i < moves; i++)
		{
			// Move i sits at angle 0.5·i + 0.5 radians, so each move advances 0.5 radians; 44
			// moves end at 22 radians, about three and a half turns, and 30 moves end at 15
			// radians.
			Headless.SetPointer(World.Screen(new Vector3(Mathf.Cos(i * 0.5f + 0.5f) * 0.5f, Mathf.Sin(i * 0.5f + 0.5f) * 0.5f, 0)), true);
			Headless.Frame();
		}
		// Releasing the pointer at the centre ends the turn.
		Headless.SetPointer(World.Screen(Vector3.zero), false);
		Headless.Frame();
	}

	// Step 2: water, thermometer, the stove dial turned, the noodles in and cooked.
	[Fact]
	public void CookNoodleBoilsTheWaterAndCooksTheNoodles()
	{
		GameObject layer = Step("CookNoodleLayer");
		GameObject next = Shell.Layer("FishNoodleLayer");
		GameDatas.Instance.m_flavorIndex = 5;
		CookNoodleLayer cook = Cook(layer);

		Play(layer, next);
		HeatUp(cook);
		// After heating, the pot holds only the water picture, and the dial frame is up with its
		// root at the origin.
		Assert.Equal(new[] { "JALVETRO/tool/stove/pan_water1.png" }, Foods(cook.m_pot));
		Assert.True(cook.m_timeFrame.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, cook.m_timeFrame.m_root.transform.position);

		// 44 moves turn the dial far enough: the fire shows and its loop sound plays.
		Dial(44);
		Assert.True(World.Logged("Play: fire_loop"));
		Assert.True(cook.m_stove.GetComponent<Stove>().m_fire.activeSelf);

		// Twelve seconds of boiling bring out the plate. Dropped on the pot, it adds flavour 5's
		// noodles, and 16.5 seconds later well_done plays and the fish layer takes over.
		World.Run(12f);
		Assert.True(cook.m_plate.activeSelf);
		World.Drag(cook.m_plate.transform.position, cook.m_pot.transform.position);
		World.Run(5f);
		Assert.Contains("JALVETRO/noodles/noodle/noodle/5/4.png", Foods(cook.m_pot));
		World.Run(16.5f);
		Assert.True(World.Logged("Play: well_done"));
		Assert.True(next.activeSelf);
		Assert.False(layer.activeSelf);
	}

	// Let go before the dial reaches its mark, the frame stays and the stove stays off; turned on
	// from where it was left, it lights.
	[Fact]
	public void CookNoodleDialLetGoShortOfItsMarkLeavesTheStoveOff()
	{
		GameObject layer = Step("CookNoodleLayer");
		CookNoodleLayer cook = Cook(layer);
		Play(layer);
		HeatUp(cook);

		// 30 moves stop at 15 radians, short of the mark, so two seconds later the frame is still
		// up and the stove is unlit.
		Dial(30);
		World.Run(2f);
		Assert.True(cook.m_timeFrame.gameObject.activeSelf);
		Assert.False(cook.m_stove.GetComponent<Stove>().m_fire.activeSelf);
		Assert.False(World.Logged("Play: fire_loop"));

		// 14 more moves add to the 30 already made, giving the 44 that lit the stove in the full
		// run, so the turn carries over from the earlier drag.
		Dial(14);
		Assert.True(cook.m_stove.GetComponent<Stove>().m_fire.activeSelf);
	}

	// Left for the choice of dishes before the stove is lit, the dial frame no longer answers a
	// rub where it stood.
	[Fact]
	public void CookNoodleLeftBeforeTheDialIsTurnedLeavesNoDialBehind()
	{
		GameObject layer = Step("CookNoodleLayer");
		CookNoodleLayer cook = Cook(layer);
		Play(layer);
		HeatUp(cook);

		// Home asks for confirmation, Yes leaves the scene, and the wait gives up to 3 seconds for
		// ChooseScene to become active.
		World.Click(Shell.Button(GameUIManager.sHome));
		Headless.Frame();
		World.Click(ConfirmPopUpController.Instance.curDialog.btnYES.gameObject);
		Assert.True(Headless.RunUntil(() => World.ActiveScene == "ChooseScene", 3f));
		// The same 44-move rub that lights the stove in the cook test now logs no fire loop.
		Dial(44);
		World.Run(1f);
		Assert.False(World.Logged("Play: fire_loop"));
	}

	// Step 3: the pot drained through the sieve into the bowl.
	[Fact]
	public void FishNoodleDrainsThePotThroughTheSieve()
	{
		GameObject layer = Step("FishNoodleLayer");
		GameObject next = Shell.Layer("FryNoodleLayer");
		// Flavour 2 decides which noodle picture the pot starts with and which cooked picture ends
		// up in the sieve.
		GameDatas.Instance.m_flavorIndex = 2;
		var fish = layer.AddComponent<FishNoodleLayer>();
		fish.m_sieve = Shell.Box(Shell.Obj("Sieve", layer.transform, new Vector3(2, 0, 0), typeof(Container)), 2, 2);
		fish.m_bowl = Shell.Obj("Bowl", layer.transform, new Vector3(2, -1, 0), typeof(Container));
		// Here the pot is the dragged tool, hit-testing and pouring on the sieve.
		fish.m_pot = Tool("Pot", layer, new Vector3(-4, 0, 0), 0, fish.m_sieve, typeof(Container), typeof(UIEffect), typeof(PourIngredient), typeof(SortLayerManager));
		fish.m_smoke0 = Shell.Particle("Smoke0", layer.transform);
		fish.m_smoke1 = Shell.Particle("Smoke1", layer.transform);
		fish.m_smoke2 = Shell.Particle("Smoke2", layer.transform);

		Play(layer, next);
		World.Run(0.5f);
		Assert.Contains("JALVETRO/noodles/noodle/noodle/2/4.png", Foods(fish.m_pot));
		// Half a second in, the pot holds the noodles, but this drop is refused and the pot
		// returns to x -4.
		World.Drag(fish.m_pot.transform.position, fish.m_sieve.transform.position);
		Assert.Equal(-4, fish.m_pot.transform.position.x, 3);
		World.Run(1f);
		// One second later the same drop is taken.
		World.Drag(fish.m_pot.transform.position, fish.m_sieve.transform.position);
		World.Run(5.5f);
		// After pouring, the cooked noodles are in the sieve, the water is in the bowl, the third
		// smoke shows, and the sieve has moved from x 2 to 2.7.
		Assert.Equal(new[] { "JALVETRO/noodles/noodle/cooked/2.png" }, Foods(fish.m_sieve));
		Assert.Equal(new[] { "JALVETRO/noodles/tool/water1.png" }, Foods(fish.m_bowl));
		Assert.True(fish.m_smoke2.gameObject.activeSelf);
		Assert.True(World.Logged("Play: uh_huh"));
		Assert.Equal(2.7f, fish.m_sieve.transform.position.x, 3);
		World.Run(3f);
		Assert.True(next.activeSelf);
		Assert.False(layer.activeSelf);
	}

	static void Next()
	{
		// Taps the shared Next button and gives the layer 0.6 seconds to move on.
		World.Click(Shell.Button(GameUIManager.sNext));
		World.Run(0.6f);
	}

	// Step 4: oil, noodles, meat and vegetables, the seasonings, stirred, onto the plate.
	[Fact]
	public void FryNoodleFriesEverythingAndPlatesIt()
	{
		GameObject layer = Step("FryNoodleLayer");
		GameObject next = Shell.Layer("NoodleEatLayer");
		GameDatas.Instance.m_flavorIndex = 4;
		var fry = layer.AddComponent<FryNoodleLayer>();
		fry.m_plate = Shell.Box(Shell.Obj("Plate", layer.transform, new Vector3(-4, -2, 0), typeof(UIEffect)), 3, 2);
		fry.m_plate.SetActive(false);
		// The pan's drop area where the plate comes in; the plate itself is hidden when the pan starts.
		GameObject plateArea = Shell.Box(Shell.Obj("PlateArea", layer.transform, fry.m_plate.transform.position), 3, 2);
		// The pan hit-tests against PlateArea, and the next line makes it pour on the plate
		// itself.
		fry.m_pan = Tool("Pan", layer, new Vector3(0, 0, 0), 6, plateArea, typeof(Container), typeof(PourIngredient));
		fry.m_pan.GetComponent<PourIngredient>().target = fry.m_plate;
		// The box is enlarged to 4 by 3 so drops at the edge point land inside it.
		fry.m_pan.GetComponent<BoxCollider2D>().size = new Vector2(4, 3);
		// The pan starts undraggable; the drag onto the plate at the end works only once the layer
		// turns its SpriteDrag on.
		fry.m_pan.GetComponent<SpriteDrag>().enabled = false;
		fry.m_stove = Shell.Obj("Stove", layer.transform, new Vector3(0, -1, 0), typeof(UIEffect));
		fry.m_ingredients = Shell.Obj("Ingredients", layer.transform, Vector3.zero);
		// Tools share slots: oil and salt at (6,3), sieve, pepper and spoon at (6,0), bowl and soy
		// at (6,-3). All but the oil start hidden, so one of each slot shows at a time, and the
		// tags 0 to 6 are all different.
		fry.m_oil = Tool("Oil", fry.m_ingredients, new Vector3(6, 3, 0), 2, fry.m_pan, typeof(Container), typeof(UIEffect), typeof(PourIngredient));
		fry.m_oilStream = Shell.Sprite("OilStream", layer.transform, Vector3.zero, typeof(AnimationHelp));
		fry.m_sieve = Tool("Sieve", fry.m_ingredients, new Vector3(6, 0, 0), 1, fry.m_pan, typeof(Container), typeof(UIEffect), typeof(PourIngredient));
		fry.m_bowl = Shell.Obj("Bowl", fry.m_ingredients.transform, new Vector3(6, -3, 0), typeof(Container), typeof(UIEffect));
		fry.m_salt = Tool("Salt", fry.m_ingredients, new Vector3(6, 3, 0), 3, fry.m_pan, typeof(PourIngredient));
		fry.m_pepper = Tool("Pepper", fry.m_ingredients, new Vector3(6, 0, 0), 4, fry.m_pan, typeof(PourIngredient));
		fry.m_pepperHandle = Shell.Obj("Handle", fry.m_pepper.transform, new Vector3(6, 0.5f, 0));
		fry.m_soy = Tool("Soy", fry.m_ingredients, new Vector3(6, -3, 0), 5, fry.m_pan, typeof(PourIngredient));
		fry.m_spoon = Tool("Spoon", fry.m_ingredients, new Vector3(6, 0, 0), 0, fry.m_pan, typeof(UIEffect));
		// isMove is set only on the spoon, the one tool that is moved about in the pan.
		fry.m_spoon.GetComponent<CollisionSpriteTool>().isMove = true;
		fry.m_spoonPhysicsCol = Shell.Obj("SpoonHead", fry.m_spoon.transform, new Vector3(6, 0, 0), typeof(CircleCollider2D)).GetComponent<Collider2D>();
		foreach (GameObject go in new[] { fry.m_sieve, fry.m_bowl, fry.m_salt, fry.m_pepper, fry.m_soy, fry.m_spoon }) go.SetActive(false);
		fry.m_smoke0 = Shell.Particle("Smoke0", layer.transform);
		fry.m_smoke1 = Shell.Particle("Smoke1", layer.transform);
		fry.m_smoke2 = Shell.Particle("Smoke2", layer.transform);
		// The meat and vegetable shelves both drop on the pan at the same height, and the test
		// uses them one after the other, each closed by Next.
		fry.m_meatScrollView = Shelf("noodle_meat", "noodles/dec/meat/", fry.m_pan, -4).gameObject;
		fry.m_vegeScrollView = Shelf("noodle_vegetable", "noodles/dec/vegetable/", fry.m_pan, -4).gameObject;
		// The capture object's name, FriedNoodles, is the key the plated dish is found under in
		// GameDatas.
		fry.m_capture = Shell.Obj("FriedNoodles", layer.transform, Vector3.zero, typeof(ScreenCaptureRect)).GetComponent<ScreenCaptureRect>();
		fry.m_progress = Shell.Progress();
		// (1.8, 0) lies inside the pan's 4 by 3 box centred on the origin, whose x runs from -2 to
		// 2.
		Vector3 edge = new Vector3(1.8f, 0, 0);

		Play(layer, next);
		World.Run(1.5f);
		// Once the oil is poured the sieve appears. After its noodles go in, the pan holds both
		// oil layers and then flavour 4's cooked noodles, in that order.
		World.Drag(fry.m_oil.transform.position, edge);
		World.Run(5f);
		Assert.True(fry.m_sieve.activeSelf);
		World.Run(1.5f);
		World.Drag(fry.m_sieve.transform.position, edge);
		World.Run(5f);
		Assert.Equal(new[] { "JALVETRO/noodles/fry/pot2_oil1.png", "JALVETRO/noodles/fry/pot2_oil2.png", "JALVETRO/noodles/noodle/cooked/4.png" }, Foods(fry.m_pan));

		World.Run(6.5f);
		// Meat item 2 and vegetable item 1, each closed with Next, leave ten pieces of each in the
		// pan, named by their index and an underscore.
		World.DragUI(ShelfItem(fry.m_meatScrollView.GetComponent<ContainerDragScrollView>(), 2), edge);
		Next();
		World.Run(6.5f);
		World.DragUI(ShelfItem(fry.m_vegeScrollView.GetComponent<ContainerDragScrollView>(), 1), edge);
		Next();
		string[] foods = Foods(fry.m_pan);
		Assert.Equal(10, foods.Count(f => f.StartsWith("JALVETRO/noodles/dec/meat/2_")));
		Assert.Equal(10, foods.Count(f => f.StartsWith("JALVETRO/noodles/dec/vegetable/1_")));
		Assert.True(fry.m_soy.activeSelf);

		// Flicked onto a piece in the pan, the salt pours once; taken up again after, it pours no more.
		Transform piece = fry.m_pan.GetComponent<Container>().foodRoot.transform.Cast<Transform>().First(t => t.GetComponent<CircleCollider2D>());
		World.Drag(fry.m_salt.transform.position, piece.position, 1);
		World.Run(1f);
		// Dropped while the salt pours, the pepper goes back where it was taken.
		World.Drag(fry.m_pepper.transform.position, edge);
		// The pepper snaps back to (6,0,0) at once, and the four-second wait lets the salt finish.
		Assert.Equal(new Vector3(6, 0, 0), fry.m_pepper.transform.position);
		World.Run(4f);
		// The salt is dragged again, then the pepper and the soy are poured, five seconds each.
		// The spoon then shows, and the shaker sound has played only once across both salt drags.
		World.Drag(fry.m_salt.transform.position, edge);
		foreach (GameObject seasoning in new[] { fry.m_pepper, fry.m_soy })
		{
			World.Drag(seasoning.transform.position, edge);
			World.Run(5f);
		}
		Assert.True(fry.m_spoon.activeSelf);
		Assert.Equal(1, World.Count("Play: salt_shaker"));
		World.Run(1.5f);

		// Stirring: the spoon held and moved about in the pan.
		Headless.SetPointer(World.Screen(fry.m_spoon.transform.position), true);
		Headless.Frame();
		// Up to 700 frames circle at radius 0.3 round (1.5, 0), stopping early once the spoon's
		// SpriteDrag turns off; the count of 600 expected below falls inside that cap.
		for (int i = 0; i < 700 && fry.m_spoon.GetComponent<SpriteDrag>().enabled; i++)
		{
			Headless.SetPointer(World.Screen(new Vector3(1.5f + 0.3f * Mathf.Sin(i * 0.3f), 0.3f * Mathf.Cos(i * 0.3f), 0)), true);
			Headless.Frame();
		}
		Headless.SetPointer(World.Screen(Vector3.zero), false);
		Headless.Frame();
		// The mix count has reached 600, and flavour 4's fried picture is in the pan.
		Assert.Equal(600, MixMananger.Instance.mixCurrentCount);
		Assert.Contains("JALVETRO/noodles/noodle/fry/4/3.png", Foods(fry.m_pan));

		World.Run(3f);
		Assert.True(fry.m_plate.activeSelf);
		// The pan, draggable now, pours on the plate; the capture is stored, and the food root
		// ends up under the plate.
		World.Drag(fry.m_pan.transform.position, fry.m_plate.transform.position);
		World.Run(5f);
		Assert.True(GameDatas.Instance.m_captureDic.ContainsKey("FriedNoodles"));
		Assert.Equal(fry.m_plate.transform, fry.m_plate.transform.Find("FoodRoot").parent);
		World.Run(1f);
		Assert.True(next.activeSelf);
		Assert.False(layer.activeSelf);
	}

	static RenderTexturePainter Painter(string name, GameObject food, Texture2D pen)
	{
		// Places a painter over the noodles sprite from Resources at the food's position; isErase
		// lets the taps remove pixels with penTex.
		GameObject go = Shell.Obj(name, food.transform, food.transform.position, typeof(SpriteRenderer));
		go.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("noodles");
		var painter = go.AddComponent<RenderTexturePainter>();
		painter.isErase = true;
		painter.penTex = pen;
		return painter;
	}

	static void EatAll(Vector3 centre)
	{
		// x and y step by 0.3 from -0.6, and the 0.61 bound keeps 0.6 despite float rounding. That
		// gives five values each, so 25 taps cover a 1.2 square round the centre.
		for (float x = -0.6f; x <= 0.61f; x += 0.3f)
		{
			for (float y = -0.6f; y <= 0.61f; y += 0.3f) World.Tap(centre + new Vector3(x, y, 0));
		}
	}

	// Step 5: taps eat the noodles; Eat Again restores the plate, Next shows the recipe and goes on.
	[Fact]
	public void NoodleEatIsEatenByTapsThenRecipeLeadsToChooseScene()
	{
		GameObject layer = Step("NoodleEatLayer");
		var eat = layer.AddComponent<NoodleEatLayer>();
		var pen = new Texture2D(30, 30);
		// The 30 by 30 pen gets 900 white pixels, one for each of its pixels.
		pen.SetPixels(Enumerable.Repeat(Color.white, 900).ToArray());
		eat.m_food = Shell.Obj("Food", layer.transform, new Vector3(0, 1, 0));
		var unit = eat.m_food.AddComponent<EatUnit>();
		// Two painters, the noodles and a shadow, are erased by the same taps.
		unit.m_painterList = new System.Collections.Generic.List<RenderTexturePainter> { Painter("Noodles", eat.m_food, pen), Painter("Shadow", eat.m_food, pen) };
		unit.m_painterChecker = Shell.Obj("Checker", eat.m_food.transform, eat.m_food.transform.position, typeof(PaintCompleteChecker)).GetComponent<PaintCompleteChecker>();
		eat.m_plate = Shell.Obj("Plate", layer.transform, new Vector3(0, 1, 0), typeof(UIEffect));
		eat.m_tapEat = Shell.Obj("TapEat", layer.transform, new Vector3(3, 0, 0), typeof(UIEffect));
		eat.m_tapEat.SetActive(false);
		RecipeLayer recipe = Shell.Recipe();
		eat.m_recipy = recipe.gameObject;
		var effect = recipe.GetComponent<UIEffect>();

		Play(layer);
		World.Run(1.5f);
		// After 1.5 seconds the tap hint is up and the recipe frame has the url asserted here.
		Assert.True(eat.m_tapEat.activeSelf);
		Assert.EndsWith("recipe/recipe_cupcake.png", Url(recipe.m_foodFrame));
		Texture2D noodles = unit.m_painterList[0].GetComponent<SpriteRenderer>().sprite.texture;

		// The 25 taps take the checker to 0.8 or more and clear the noodle texture's pixel at (64,
		// 64) to alpha 0.
		EatAll(eat.m_food.transform.position);
		Assert.True(unit.m_painterChecker.Progress >= 0.8f);
		Assert.Equal(0f, noodles.GetPixel(64, 64).a);
		Assert.True(World.Logged("Play: eat_cream"));
		World.Run(0.5f);
		// Half a second later exactly one burp has played, and Eat Again and Next are showing.
		Assert.Equal(1, World.Count("Play: burp"));
		Assert.True(Shell.Button(GameUIManager.sEatAgain).activeSelf);
		Assert.True(Shell.Button(GameUIManager.sNext).activeSelf);

		// Eat Again resets the checker to 0 and restores alpha 1 on the same texture.
		World.Click(Shell.Button(GameUIManager.sEatAgain));
		World.Run(0.6f);
		Assert.Equal(0f, unit.m_painterChecker.Progress);
		Assert.Equal(1f, noodles.GetPixel(64, 64).a);

		// Next slides the card to its UIEffect targetPos, and the card's own Next then leads to
		// ChooseScene.
		World.Click(Shell.Button(GameUIManager.sNext));
		World.Run(1.5f);
		Assert.Equal(effect.targetPos, eat.m_recipy.transform.position);
		World.Click(recipe.m_btnNext);
		World.Run(1.5f);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}
}
