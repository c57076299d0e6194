/*
 * Drives each step layer of the dim sum scene with simulated taps, drags, rubs and tilts, then
 * asserts on which objects are active, which picture urls were loaded and the flavour and sauce
 * indices kept in GameDatas.Instance. A step helper builds one layer with the fields it reads and
 * a follow-on layer, then Play hands both to a DimsumScene controller and waits until the first
 * layer shows. Facts that need earlier steps' results write them into GameDatas.Instance before
 * play, because the layers read them from there. The seconds passed to World.Run are the waits the
 * following assertions rely on.
 */
using System.Linq;
using JALVETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The dim sum scene: DimsumScene on /GameLayer with its step layers, each built as the scene holds it.
public class DimsumTests
{
	static T Get<T>(GameObject go) where T : Component { return go.GetComponent<T>(); }

	// The step layer with its component, and the inactive layer after it.
	static T Step<T>(out GameObject next) where T : BaseLayer
	{
		// Step does not reset the world itself; every caller runs World.Fresh before calling it.
		Shell.Build("DimSumScene");
		// The layer object is found by the component's type name and gets that component here;
		// callers fill the component's fields only after this returns.
		T layer = Shell.Layer(typeof(T).Name).AddComponent<T>();
		next = Shell.Layer("Next");
		return layer;
	}

	// DimsumScene shows the first layer once its preloads have answered.
	static void Play(BaseLayer first, GameObject next)
	{
		// The controller gets ChooseScene and the two layers in order. If the first layer is still
		// inactive after 0.2 seconds, the fact fails here, before the step itself is exercised.
		Shell.Controller<DimsumScene>("ChooseScene", first.gameObject, next);
		World.Run(0.2f);
		Assert.True(first.gameObject.activeSelf);
	}

	static string[] Urls(GameObject container)
	{
		// Gathers the url of every DynamicAsset under the container's food root, inactive ones
		// included because of the true argument, in hierarchy order; facts compare these arrays
		// element by element, so the order in which foods were added matters.
		return Get<Container>(container).foodRoot.GetComponentsInChildren<DynamicAsset>(true).Select(d => d.url).ToArray();
	}

	[Fact]
	public void DimsumSceneShowsItsFirstLayerOnceEveryPreloadHasAnswered()
	{
		// The shared helper covers the timing of the first layer; the loop then spot-checks that
		// four pictures, from both dimsum folders and the sauce decoration, are held by ResManager
		// from streaming assets.
		Shell.FirstLayerShowsAfterPreloads<DimsumScene>("DimSumScene");
		foreach (string path in new[] { "dimsum/1/color6_bottle2.png", "dimsum/1/wrapper0.png", "dimsum/3/dumpling6_5.png", "decoration/sauce/sauce_plate1.png" })
		{
			Assert.NotNull(ResManager.Instance.GetAsset(AppConfigs.RootPath + path, ResManager.AssetPath.StreamingAssets));
		}
	}

	// The wrapper step: the machine with its button and wrapper, the board, the dough, the bottle that
	// pours and the flavour list whose bottles drop onto the machine.
	static MakeDimsumWrapperLayer WrapperStep(out GameObject next, out DragItemScrollViewController view)
	{
		var layer = Step<MakeDimsumWrapperLayer>(out next);
		// The machine is both the drop target of the flavour list and the pour target of the
		// bottle, so a drag from the list and a tilt of the bottle both end on it.
		GameObject machine = Shell.Box(Shell.Obj("Machine", layer.transform, new Vector3(0, 0.5f), typeof(Container), typeof(UIEffect), typeof(WrapperMachine)), 3, 3);
		var wm = layer.m_machine = Get<WrapperMachine>(machine);
		wm.m_button = Shell.Obj("Button", machine.transform, new Vector3(2, -0.5f), typeof(BoxCollider2D));
		// The button click calls OnButtonClick on the machine directly; Press reaches it by
		// tapping at the button's world position.
		Shell.Touch(wm.m_button).onClick.AddListener(go => wm.OnButtonClick());
		wm.m_wrapper = Shell.Sprite("Wrapper", machine.transform, new Vector3(0, -1));
		wm.m_wrapper.SetActive(false);
		wm.m_maskMat = new Material(Shader.Find("Mask"));
		layer.m_board = Shell.Obj("Board", layer.transform, new Vector3(2, -2.5f), typeof(Container));
		layer.m_dough = Shell.Obj("Dough", layer.transform, new Vector3(0, 0.8f), typeof(SpriteRenderer), typeof(UIEffect));
		GameObject bottle = layer.m_flavorBottle = Shell.Sprite("Bottle", layer.transform, new Vector3(-0.5f, 2), typeof(PourIngredient));
		Shell.Touch(bottle);
		Get<PourIngredient>(bottle).target = machine;
		// Left false, the same bottle object is reused for every pick, which is why the second
		// fact can read the bottle's url after a second flavour is chosen.
		Get<PourIngredient>(bottle).destoryAffterDisppear = false;
		// The bottle and the list both start inactive; the wrapper fact finds the list active
		// after 1.5 seconds of play, and the bottle active only after a flavour has been dropped.
		bottle.SetActive(false);
		GameObject list = layer.m_flavorScrollView = Shell.UIObject("FlavorList", Shell.Canvas.transform);
		list.SetActive(false);
		list.AddComponent<ScrollRect>();
		view = list.AddComponent<DragItemScrollViewController>();
		view.m_content = Shell.UIObject("Content", list.transform);
		// List items are copied from this prefab, so it carries DynamicAsset for the bottle
		// picture and UGUIDrag with DragTool for dragging onto the action target.
		view.m_prefab = Shell.UIObject("Bottle", null, typeof(Image), typeof(DynamicAsset), typeof(BaseObject), typeof(UGUIDrag), typeof(DragTool));
		view.m_prefab.transform.position = new Vector3(50, 0);
		view.m_actionTarget = machine;
		view.m_decType = "dimsum_flavor";
		// The facts never check the item pictures built from this prefix and suffix; they only
		// check that picking item 4 puts color5_bottle2 on the pouring bottle, one above the
		// index.
		view.m_pathPre = "dimsum/1/color";
		view.m_pathSuf = "_bottle1";
		view.m_cellSize = new Vector2(100, 100);
		view.m_autoLoad = true;
		return layer;
	}

	static void Press(MakeDimsumWrapperLayer layer, float seconds = 4.5f)
	{
		// 4.5 seconds is the default wait after a press; the first press in the wrapper fact waits
		// 6.5 seconds instead, and the second fact cuts a press short at 1 second to keep the
		// machine busy.
		World.Tap(layer.m_machine.m_button.transform.position);
		World.Run(seconds);
	}

	static void Tilt(float seconds = 6f)
	{
		// The device is leant left for exactly one frame and then levelled, and the wait comes
		// after that, so only that single frame of tilt can start a pour.
		Headless.acceleration = new Vector3(-0.5f, 0, 0);
		Headless.Frame();
		Headless.acceleration = Vector3.zero;
		World.Run(seconds);
	}

	[Fact]
	public void WrapperMachinePressesFourWrappersOnePlainThenThreeColouredFromTheList()
	{
		World.Fresh();
		GameObject next;
		DragItemScrollViewController view;
		var layer = WrapperStep(out next, out view);
		GameObject machine = layer.m_machine.gameObject;
		Play(layer, next);

		// Within 1.5 seconds of play the flavour list is already active; the first press makes the
		// plain wrapper, and only after that is a flavour dragged onto the machine.
		World.Run(1.5f);
		Assert.True(layer.m_flavorScrollView.activeSelf);
		Press(layer, 6.5f);
		// Dropping item 2 on the machine brings the bottle out; the tilt then pours it, and the
		// machine's food afterwards includes dough3, which is the index plus one.
		World.DragUI(view.GetItem(2), machine.transform.position);
		Assert.True(layer.m_flavorBottle.activeSelf);
		Tilt();
		Assert.Contains(AppConfigs.RootPath + "dimsum/1/dough3.png", Urls(machine));
		// Three more presses make the coloured wrappers, and after the fourth wrapper the step
		// hands over to the next layer.
		for (int i = 0; i < 3; i++) Press(layer);
		World.Run(1.5f);

		Assert.True(next.activeSelf);
		Assert.False(layer.gameObject.activeSelf);
		// -1 marks the plain first wrapper and 2 the poured flavour for the other three. Each
		// board url is the flavour plus one, so -1 gives wrapper0 and 2 gives wrapper3, in the
		// order pressed.
		Assert.Equal(new[] { -1, 2, 2, 2 }, GameDatas.Instance.m_flavorsIndex);
		Assert.Equal(new[] { "wrapper0", "wrapper3", "wrapper3", "wrapper3" }.Select(n => AppConfigs.RootPath + "dimsum/1/" + n + ".png"), Urls(layer.m_board));
	}

	[Fact]
	public void WrapperBottleDroppedWhileTheMachinePressesGoesBackAndAnotherPickReturnsTheFirst()
	{
		World.Fresh();
		GameObject next;
		DragItemScrollViewController view;
		var layer = WrapperStep(out next, out view);
		Vector3 machine = layer.m_machine.transform.position;
		Play(layer, next);
		// 7.5 seconds brings the step to the point where the button can be pressed; the one-second
		// press then leaves the machine still working when the bottle is dropped.
		World.Run(7.5f);

		Press(layer, 1f);
		GameObject first = view.GetItem(1);
		Vector3 slot = first.transform.position;
		// A drop while the machine presses is refused: the bottle stays hidden, the item returns
		// to its slot, and the board still holds only the plain wrapper.
		World.DragUI(first, machine);
		World.Run(3.5f);
		Assert.False(layer.m_flavorBottle.activeSelf);
		Assert.Equal(slot, first.transform.position);
		Assert.Single(Urls(layer.m_board));

		// Once the press is over, the same item is accepted and hidden from the list. Picking item
		// 4 after it puts the first item back in its slot and shows color5_bottle2 on the bottle.
		World.DragUI(first, machine);
		Assert.False(first.activeSelf);
		World.DragUI(view.GetItem(4), machine);
		World.Run(0.6f);
		Assert.True(first.activeSelf);
		Assert.Equal(slot, first.transform.position);
		Assert.Equal(AppConfigs.RootPath + "dimsum/1/color5_bottle2.png", Get<DynamicAsset>(layer.m_flavorBottle).url);
		// A bottle let go beside the machine while the pour runs goes back, and a tilt once the pour is
		// over pours nothing.
		Tilt(1f);
		// One unit above the item's slot is away from the machine, so this drop does not land on
		// it.
		World.DragUI(first, slot + Vector3.up);
		World.Run(5f);
		Assert.Equal(slot, first.transform.position);
		Tilt();
		Assert.False(layer.m_flavorBottle.activeSelf);
		Press(layer);
		// Two presses were made, the plain one and one with flavour 4; the last two entries stay 0
		// because no wrapper was pressed for them.
		Assert.Equal(new[] { -1, 4, 0, 0 }, GameDatas.Instance.m_flavorsIndex);
	}

	// The filling step, with the board the wrapper step left holding the wrappers it pressed.
	static MakeDimsumLayer MakeStep(out GameObject next, params int[] pressed)
	{
		var layer = Step<MakeDimsumLayer>(out next);
		layer.m_grayTrans = Shell.Obj("Gray", layer.transform, Vector3.zero);
		layer.m_grayTrans.SetActive(false);
		// The board is created outside the layer, as the earlier step leaves it. Each pressed
		// flavour f adds wrapper f+1, so pressed 0, 1, 2, 3 fills the board with wrapper1 to
		// wrapper4.
		layer.m_board = Shell.Obj("Board", null, new Vector3(2, -2.5f), typeof(Container));
		foreach (int f in pressed) Get<Container>(layer.m_board).AddFood(AppConfigs.RootPath + "dimsum/1/wrapper" + (f + 1) + ".png");
		layer.m_bowl = Shell.Obj("Bowl", layer.transform, new Vector3(-4, -1), typeof(BoxCollider2D));
		layer.m_plate = Shell.Obj("Plate", layer.transform, new Vector3(3, -1));
		layer.m_plate.SetActive(false);
		GameObject spoon = layer.m_spoon = Shell.Obj("Spoon", layer.transform, new Vector3(4, 1.5f), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(SpriteDrag), typeof(CollisionSpriteTool), typeof(UIEffect), typeof(SortLayerManager), typeof(BaseObject), typeof(Container));
		// The spoon's collision tool searches among the bowl's transform, so dragging the spoon
		// onto the bowl is what scoops the filling.
		Get<CollisionSpriteTool>(spoon).collidersContainer = layer.m_bowl.transform;
		spoon.SetActive(false);
		GameObject wrapper = layer.m_wrapper = Shell.Sprite("Wrapper", layer.transform, new Vector3(0, 1.5f), typeof(BoxCollider2D));
		Shell.Touch(wrapper).onUp.AddListener(go => layer.OnWrapperClickUp());
		Get<SpriteTouchEvent>(wrapper).enabled = false;
		wrapper.SetActive(false);
		layer.m_starParticle = Shell.Obj("Star", layer.transform, Vector3.zero, typeof(Particle2DSystem));
		// MakeStep plays the step and waits 4.5 seconds itself, so callers receive a layer that is
		// already showing its first wrapper.
		Play(layer, next);
		World.Run(4.5f);
		return layer;
	}

	[Fact]
	public void MakeDimsumFillsAndFoldsEveryWrapperOntoThePlate()
	{
		World.Fresh();
		GameObject next;
		GameDatas.Instance.m_flavorsIndex = new[] { 0, 1, 2, 3 };
		var layer = MakeStep(out next, 0, 1, 2, 3);
		GameObject spoon = layer.m_spoon, bowl = layer.m_bowl, wrapper = layer.m_wrapper;
		// Each round scoops from the bowl, drops the filling on the wrapper, folds it with three
		// taps and waits for the next wrapper.
		for (int i = 0; i < 4; i++)
		{
			Assert.True(wrapper.activeSelf);
			World.Drag(spoon.transform.position, bowl.transform.position);
			World.Run(2f);
			World.Drag(spoon.transform.position, wrapper.transform.position);
			World.Run(3.5f);
			for (int tap = 0; tap < 3; tap++) World.Tap(Vector3.zero);
			World.Run(1.5f);
		}
		World.Run(2.5f);

		Assert.True(next.activeSelf);
		// The plate lists the last wrapper's dumpling first: flavour 3 gives dumpling4_4 and
		// flavour 0 gives dumpling1_4, again the flavour plus one.
		Assert.Equal(new[] { "dumpling4_4", "dumpling3_4", "dumpling2_4", "dumpling1_4" },
			layer.m_plate.GetComponentsInChildren<SpriteRenderer>(true).Select(r => r.sprite.texture.name));
	}

	[Fact]
	public void MakeDimsumRebuildsFourWrappersFromTheFlavoursWhenTheBoardComesEmptyAndShowsTheLastFirst()
	{
		World.Fresh();
		GameObject next;
		// No wrappers are passed, so the board starts empty. The step rebuilds it from these
		// flavours: -1, 5, 2, 0 become wrapper0, 6, 3 and 1, and the wrapper shown first is
		// wrapper1, which comes from the last entry.
		GameDatas.Instance.m_flavorsIndex = new[] { -1, 5, 2, 0 };
		var layer = MakeStep(out next);

		Assert.Equal(new[] { 0, 6, 3, 1 }.Select(n => AppConfigs.RootPath + "dimsum/1/wrapper" + n + ".png"), Urls(layer.m_board));
		Assert.True(layer.m_wrapper.activeSelf);
		Assert.Equal(AppConfigs.RootPath + "dimsum/1/wrapper1.png", Get<DynamicAsset>(layer.m_wrapper).url);
	}

	static PositionDimsumLayer PositionStep(out GameObject next)
	{
		var layer = Step<PositionDimsumLayer>(out next);
		// Set before Play so the plate is filled from four flavours; the fact then finds four
		// children on the plate.
		GameDatas.Instance.m_flavorsIndex = new[] { 0, 1, 2, 3 };
		layer.m_steamer = Shell.Box(Shell.Obj("Steamer", layer.transform, new Vector3(-2.5f, 0), typeof(UIEffect)), 3, 2);
		layer.m_steamerCover = Shell.Obj("Cover", layer.transform, new Vector3(-2.5f, 0));
		layer.m_steamerCover.SetActive(false);
		layer.m_plate = Shell.Obj("Plate", layer.transform, new Vector3(3, -1), typeof(UIEffect));
		Play(layer, next);
		World.Run(1.5f);
		return layer;
	}

	[Fact]
	public void PositionDimsumTakesTheFourDumplingsIntoTheSteamerAndKeepsTheirFlavoursInDropOrder()
	{
		World.Fresh();
		GameObject next;
		var layer = PositionStep(out next);
		GameObject steamer = layer.m_steamer, plate = layer.m_plate;

		Assert.Equal(4, plate.transform.childCount);
		// Dropping child 3 first and child 0 last turns 0, 1, 2, 3 into 3, 2, 1, 0, so the indices
		// are rewritten in the order the dumplings reach the steamer.
		for (int i = 3; i >= 0; i--)
		{
			World.Drag(plate.transform.GetChild(i).position + new Vector3(0, 0.2f), steamer.transform.position);
			World.Run(0.6f);
		}
		Assert.Equal(4, steamer.transform.childCount);
		Assert.True(layer.m_steamerCover.activeSelf);
		World.Run(2.5f);

		Assert.True(next.activeSelf);
		Assert.Equal(new[] { 3, 2, 1, 0 }, GameDatas.Instance.m_flavorsIndex);
	}

	[Fact]
	public void PositionDimsumSendsADumplingDroppedBesideTheSteamerBackToThePlate()
	{
		World.Fresh();
		GameObject next;
		var layer = PositionStep(out next);
		Transform dumpling = layer.m_plate.transform.GetChild(3);
		Vector3 place = dumpling.position;

		World.Drag(place + new Vector3(0, 0.2f), new Vector3(0, 3));
		World.Run(0.6f);
		Assert.Equal(place, dumpling.position);
		Assert.Equal(layer.m_plate.transform, dumpling.parent);
		// A drop beside the steamer sends the dumpling back and leaves the indices untouched;
		// after one accepted drop, only the last entry has changed, from 3 to 0.
		Assert.Equal(new[] { 0, 1, 2, 3 }, GameDatas.Instance.m_flavorsIndex);
		World.Drag(place + new Vector3(0, 0.2f), layer.m_steamer.transform.position);
		Assert.Equal(layer.m_steamer.transform, dumpling.parent);
		Assert.Equal(new[] { 0, 1, 2, 0 }, GameDatas.Instance.m_flavorsIndex);
	}

	// Rubs over a world point with the pointer held, one move a frame, and lets go.
	static void Rub(Vector3 at, int moves)
	{
		// The loop runs from 0 to moves inclusive, so the pointer stays held for moves+1 frames
		// while swinging 0.4 left and right of the point; the release then takes one more frame at
		// the point itself.
		for (int i = 0; i <= moves; i++)
		{
			Headless.SetPointer(World.Screen(at + new Vector3(i % 2 == 0 ? -0.4f : 0.4f, 0)), true);
			Headless.Frame();
		}
		Headless.SetPointer(World.Screen(at), false);
		Headless.Frame();
	}

	// The steaming step's timer frame, small in the corner until the step shows it.
	static TimeFrame Timer(SteamDimsumLayer layer)
	{
		GameObject frame = Shell.Obj("TimeFrame", layer.transform, new Vector3(4, 3), typeof(SpriteRenderer), typeof(TimeFrame));
		frame.transform.localScale = Vector3.one * 0.5f;
		var timer = layer.m_timeFrame = Get<TimeFrame>(frame);
		timer.m_time = Shell.Obj("Time", frame.transform, new Vector3(4, 3), typeof(SpriteRenderer), typeof(BoxCollider2D));
		timer.m_timePoint = Shell.Obj("Point", timer.m_time.transform, new Vector3(4, 3), typeof(SpriteRenderer));
		return timer;
	}

	[Fact]
	public void SteamDimsumRunsTheSteamingOnceTheTimerIsWoundAndReleased()
	{
		World.Fresh();
		var layer = Step<SteamDimsumLayer>(out GameObject next);
		TimeFrame timer = Timer(layer);
		GameObject frame = timer.gameObject;
		var smokes = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			smokes[i] = Shell.Obj("Smoke" + i, layer.transform, new Vector3(-2, 1), typeof(Particle2DSystem));
			smokes[i].SetActive(false);
		}
		layer.m_smoke0 = Get<Particle2DSystem>(smokes[0]);
		layer.m_smoke1 = Get<Particle2DSystem>(smokes[1]);
		layer.m_smoke2 = Get<Particle2DSystem>(smokes[2]);
		layer.m_steamerCover = Shell.Obj("Cover", layer.transform, new Vector3(-2, 0));
		Play(layer, next);

		// After 2.2 seconds the timer frame has moved to the world origin, which is where Rub
		// works it.
		World.Run(2.2f);
		Assert.Equal(Vector3.zero, frame.transform.position);
		// Thirty rub moves, a release and 3 seconds of play are not enough to start the steam,
		// because smoke 0 is still inactive afterwards.
		Rub(Vector3.zero, 30);
		World.Run(3f);
		Assert.False(smokes[0].activeSelf);
		Rub(Vector3.zero, 20);
		// Twenty more moves bring the pointer's angle to -32 degrees; the value is read as
		// localEulerAngles.z minus 360 because Unity reports angles between 0 and 360.
		Assert.Equal(-32f, timer.m_timePoint.transform.localEulerAngles.z - 360, 3);
		World.Run(4.1f);
		// 4.1 seconds after winding, all three smokes are on and the cover has moved from its
		// place; 11 more seconds let the step hand over.
		Assert.True(smokes.All(s => s.activeSelf));
		Assert.NotEqual(new Vector3(-2, 0), layer.m_steamerCover.transform.position);
		World.Run(11f);

		Assert.True(next.activeSelf);
		Assert.False(layer.gameObject.activeSelf);
	}

	// Left for the choice of dishes before the timer is wound, the timer no longer answers a rub
	// where it stood.
	[Fact]
	public void SteamDimsumLeftBeforeTheTimerIsWoundLeavesNoTimerBehind()
	{
		World.Fresh();
		var layer = Step<SteamDimsumLayer>(out GameObject next);
		Timer(layer);
		Play(layer, next);
		World.Run(2.2f);
		Rub(Vector3.zero, 30);
		// The scene is changed after a partial wind, and the rub that follows, at the spot where
		// the timer stood, must leave ChooseScene as the active scene.
		World.Load("ChooseScene");
		Rub(Vector3.zero, 20);
		World.Run(1.5f);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}

	static bool Shown(string button) { return Shell.Button(button).activeSelf; }

	[Fact]
	public void DecorateDimsumKeepsTheTappedSauceHidesItOnResetAndGoesOnWithNext()
	{
		World.Fresh();
		var layer = Step<DecorateDimsumLayer>(out GameObject next);
		GameDatas.Instance.m_flavorsIndex = new[] { 0, 1, 2, 3 };
		layer.m_steamer = Shell.Obj("Steamer", null, new Vector3(-2.5f, 0));
		layer.m_steamer.SetActive(false);
		layer.m_steamerFront = Shell.Obj("Front", layer.transform, new Vector3(-2.5f, 0));
		layer.m_saucePlate = Shell.Obj("SaucePlate", layer.transform, new Vector3(2, -2));
		layer.m_saucePlate.SetActive(false);
		layer.m_sauce = Shell.Sprite("Sauce", layer.m_saucePlate.transform, new Vector3(2, -2));
		GameObject list = layer.m_sauceScrollView = Shell.UIObject("SauceList", Shell.Canvas.transform);
		list.SetActive(false);
		list.AddComponent<ScrollRect>();
		var view = list.AddComponent<ScrollViewController>();
		view.m_content = Shell.UIObject("Content", list.transform, typeof(GridLayoutGroup));
		view.m_decType = "dimsum_saucedec";
		GameObject cell = view.m_itemPrefab = Shell.UIObject("Cell", null);
		var itemCell = cell.AddComponent<ItemCell>();
		itemCell.m_Bg = Shell.UIObject("Bg", cell.transform);
		itemCell.m_Btn = Shell.UIObject("Btn", cell.transform, typeof(Image), typeof(DynamicAsset));
		Play(layer, next);

		World.Run(1f);
		// With flavours 0 to 3, the first steamer dumpling Dimsum0 shows the last flavour, 3, as
		// dumpling4_5.
		Assert.Equal(AppConfigs.RootPath + "dimsum/3/dumpling4_5.png", layer.m_steamer.transform.Find("Dimsum0").GetComponent<DynamicAsset>().url);
		// Tapping item 2 stores 2 as the sauce index and gives the sauce picture 3.png, the index
		// plus one; item 4 later gives 5.png in the same way.
		World.Click(view.ItemsList[2]);
		Assert.Equal(2, GameDatas.Instance.m_sauceIndex);
		Assert.Equal(AppConfigs.RootPath + "decoration/sauce/3.png", Get<DynamicAsset>(layer.m_sauce).url);
		Assert.True(layer.m_saucePlate.activeSelf && Shown("Btn_Next") && Shown("Btn_Reset"));
		World.Run(0.6f);
		// Reset hides the plate and both buttons; a new pick shows them again, and Next then hides
		// the list as the step hands over.
		World.Click(Shell.Button("Btn_Reset"));
		Assert.False(layer.m_saucePlate.activeSelf || Shown("Btn_Next") || Shown("Btn_Reset"));
		World.Click(view.ItemsList[4]);
		World.Run(0.6f);
		World.Click(Shell.Button("Btn_Next"));
		World.Run(1.5f);

		Assert.True(next.activeSelf);
		Assert.False(list.activeSelf);
		Assert.Equal(4, GameDatas.Instance.m_sauceIndex);
		Assert.Equal(AppConfigs.RootPath + "decoration/sauce/5.png", Get<DynamicAsset>(layer.m_sauce).url);
	}

	// The eat layer with the steamed dumplings "Dimsum0" to "Dimsum3" the sauce step left, the sauce
	// cup and the recipe card.
	static DimsumEatLayer EatStep(out GameObject next)
	{
		var layer = Step<DimsumEatLayer>(out next);
		layer.m_steamer = Shell.Obj("Steamer", null, new Vector3(-2.5f, 0));
		for (int i = 0; i < 4; i++)
		{
			// i % 2 picks the column and i / 2 the row: Dimsum0 at (-1.5, 0.5), Dimsum1 at (-2.9,
			// 0.5), Dimsum2 at (-1.7, 0) and Dimsum3 at (-3.1, 0).
			Shell.Sprite("Dimsum" + i, layer.m_steamer.transform, new Vector3(-2.5f + 1 - 1.4f * (i % 2) - 0.2f * (i / 2), 0.5f - 0.5f * (i / 2)));
		}
		// Four null slots are given here; the facts read m_foods entries as dumpling objects after
		// play, so the layer fills these slots itself.
		layer.m_foods = new System.Collections.Generic.List<GameObject> { null, null, null, null };
		layer.m_sauceCup = Shell.Box(Shell.Obj("SauceCup", null, new Vector3(3, -1), typeof(Container)), 1.5f, 1.5f);
		layer.m_recipy = Shell.Recipe().gameObject;
		layer.m_tapEat = Shell.Obj("TapEat", layer.transform, new Vector3(0, -3));
		layer.m_tapEat.SetActive(false);
		return layer;
	}

	static void DragOntoCup(DimsumEatLayer layer, int dumpling)
	{
		Transform food = layer.m_steamer.transform.Find("Dimsum" + dumpling);
		// The drag starts 0.4 above the dumpling's centre and ends on the sauce cup.
		World.Drag(food.position + new Vector3(0, 0.4f), layer.m_sauceCup.transform.position);
	}

	[Fact]
	public void DimsumEatDipsAndEatsAllFourThenNextShowsTheRecipeAndLoadsChooseScene()
	{
		World.Fresh();
		GameObject next;
		var layer = EatStep(out next);
		// Sauce index 2 puts 3.png into the cup, which the assertion after play checks.
		GameDatas.Instance.m_sauceIndex = 2;
		Play(layer, next);

		World.Run(0.5f);
		Assert.True(layer.m_tapEat.activeSelf);
		Assert.Equal(new[] { AppConfigs.RootPath + "decoration/sauce/3.png" }, Urls(layer.m_sauceCup));
		DragOntoCup(layer, 0);
		World.Run(0.5f);
		// A second dumpling dropped while the first is eaten goes back and can be taken again.
		GameObject second = layer.m_foods[1];
		Vector3 slot = second.transform.position;
		DragOntoCup(layer, 1);
		World.Run(3.5f);
		Assert.False(layer.m_foods[0].activeSelf);
		Assert.Equal(slot, second.transform.position);
		Assert.True(Get<SpriteDrag>(second).enabled && Get<SpriteDrag>(second).canDrag);
		for (int i = 1; i < 4; i++)
		{
			DragOntoCup(layer, i);
			World.Run(4.5f);
		}
		Assert.True(layer.m_foods.All(f => !f.activeSelf));
		Assert.True(Shown("Btn_EatAgain") && Shown("Btn_Next"));
		Assert.True(World.Logged("Play: burp"));

		World.Click(Shell.Button("Btn_Next"));
		World.Run(1.3f);
		World.Click(layer.m_recipy.GetComponent<RecipeLayer>().m_btnNext);
		World.Run(1.5f);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}

	[Fact]
	public void DimsumEatAgainPutsTheFourBackUndippedAndCountsTheNewRound()
	{
		World.Fresh();
		GameObject next;
		var layer = EatStep(out next);
		Play(layer, next);
		World.Run(0.5f);
		// The positions of the draggable dumplings are recorded after play; eating again must put
		// m_foods back onto exactly these positions, in the same order.
		Vector3[] slots = layer.m_steamer.GetComponentsInChildren<SpriteDrag>().Select(d => d.transform.position).ToArray();
		for (int i = 0; i < 4; i++)
		{
			DragOntoCup(layer, i);
			World.Run(4.5f);
		}

		World.Click(Shell.Button("Btn_EatAgain"));
		World.Run(0.6f);
		Assert.False(Shown("Btn_EatAgain"));
		Assert.Equal(slots, layer.m_foods.Select(f => f.transform.position));
		// An alpha of 0 on each dumpling's Sauce child means the dumpling is back undipped.
		Assert.True(layer.m_foods.All(f => f.activeSelf && f.transform.Find("Sauce").GetComponent<SpriteRenderer>().color.a == 0));
		for (int i = 0; i < 4; i++)
		{
			Assert.False(Shown("Btn_EatAgain"));
			DragOntoCup(layer, i);
			World.Run(4.5f);
		}
		Assert.True(layer.m_foods.All(f => !f.activeSelf));
		Assert.True(Shown("Btn_EatAgain"));
	}
}
