/*
 * Builds each step layer of the dumpling scene by hand, plays it through a DumplingScene
 * controller, and drives it with simulated taps, drags, holds, rubs and tilts. It then asserts on
 * pictures, active objects, logged sounds and the flavour indices in GameDatas.Instance. Step
 * resets the world and stores the flavour the earlier steps would have left. The picture paths
 * each fact checks carry that flavour plus one: flavour 3 cuts the dough to dough/cut/4.png, and
 * -1 gives dumpling/3/0.png. Shared builders make the sprites, draggable tools, dough rows,
 * dumpling balls and drag lists the layers read, and Start waits until the first layer shows.
 */
using System.Collections.Generic;
using JALVETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The dumpling scene: DumplingScene on /GameLayer and its step layers, from colouring the dough to
// eating.
public class DumplingTests
{
	// ---- what the scene holds ----

	static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Every picture the facts check goes through Art, so the flavour shows up as one more in the
	/// file name.
	/// </summary>
	static string Art(string path) { return AppConfigs.RootPath + "dumpling/" + path; }
	static string Url(GameObject go) { return go.GetComponent<DynamicAsset>().url; }

	// The scene shell with the step under test, as the earlier steps left the flavour, and the step
	// after it.
	static T Step<T>(int flavor, out GameObject next) where T : BaseLayer
	{
		// Unlike the dim sum helper, Step resets the world itself and only then writes the
		// flavour, so no fact calls World.Fresh and the flavour written is the one the layer
		// starts with.
		World.Fresh();
		GameDatas.Instance.m_flavorIndex = flavor;
		Shell.Build("DumplingScene");
		T layer = Shell.Layer(typeof(T).Name).AddComponent<T>();
		next = Shell.Layer("Next");
		return layer;
	}

	// DumplingScene on /GameLayer with its steps; runs until the first has started.
	static void Start(params GameObject[] layers)
	{
		Shell.Controller<DumplingScene>("ChooseScene", layers);
		// RunUntil polls for at most two seconds; one more frame is stepped after the first layer
		// turns active, before the fact acts.
		Assert.True(Headless.RunUntil(() => layers[0].activeSelf, 2f));
		Headless.Frame();
	}

	// A list of draggable copies of item below the board, hidden until the step shows it; drops land
	// on target.
	static T List<T>(string name, string decType, GameObject target, GameObject item, params System.Type[] more) where T : DragItemScrollViewController
	{
		// The list sits at y -3.5, below the board, and starts hidden. Any extra types, such as
		// UIEffect for the filling list, are added before the controller component.
		GameObject list = Hidden(Shell.UIObject(name, Shell.Canvas.transform, typeof(ScrollRect)));
		list.transform.position = new Vector3(0, -3.5f);
		foreach (System.Type t in more) list.AddComponent(t);
		var view = list.AddComponent<T>();
		view.m_actionTarget = target;
		view.m_prefab = item;
		view.m_cellSize = new Vector2(150, 150);
		view.m_spacing = new Vector2(10, 10);
		view.m_content = Shell.UIObject("Content", list.transform);
		view.m_decType = decType;
		view.m_autoLoad = true;
		return view;
	}

	// ---- the player's input ----

	// The pointer pressed on a sprite, moved onto a spot in one step and held there.
	static void Hold(Vector3 from, Vector3 to, float seconds)
	{
		// The pointer goes down at from for one frame, jumps to to in a single move and stays
		// pressed for the given seconds of play, then is released in one more frame; the rolling
		// and flouring facts time their holds to how long the work takes.
		Headless.SetPointer(World.Screen(from), true);
		Headless.Frame();
		Headless.SetPointer(World.Screen(to), true);
		World.Run(seconds);
		Headless.SetPointer(World.Screen(to), false);
		Headless.Frame();
	}

	// ---- the scene ----

	[Fact]
	public void DumplingScenePreloadsItsPicturesThenShowsTheFirstStep()
	{
		// After the shared timing check, the loop spot-checks four preloaded pictures from the
		// colour, dough and tool folders.
		Shell.FirstLayerShowsAfterPreloads<DumplingScene>("DumplingScene");
		foreach (string path in new[] { "color/1/up.png", "color/2/flow5.png", "dough/dough/6.png", "tool/stick.png" })
		{
			Assert.NotNull(ResManager.Instance.GetAsset(Art(path), ResManager.AssetPath.StreamingAssets));
		}
	}

	// ---- 1. colouring the dough ----

	class ColorDough
	{
		/// <summary>
		/// Holds the colouring step shared by its two facts; the constructor calls Step with -1, so
		/// each new ColorDough starts from a fresh world with no flavour stored.
		/// </summary>
		public ColorDoughLayer layer;
		public GameObject next, board, bottle, list;

		public ColorDough()
		{
			layer = Step<ColorDoughLayer>(-1, out next);
			board = Shell.Box(Shell.Sprite("Board", layer.transform, Vector3.zero), 3, 3);
			board.AddComponent<UIEffect>();
			board.AddComponent<Container>();
			layer.m_board = board;
			layer.m_dough = Shell.Obj("Dough", board.transform, new Vector3(0, 0.2f));

			bottle = Shell.Box(Shell.Sprite("Bottle", layer.transform, new Vector3(4, 0)), 1, 2);
			// Clicking the bottle calls OnFlavorBottleClick; the reset fact uses that tap to pour
			// instead of a tilt.
			Shell.Touch(bottle).onClick.AddListener(g => layer.OnFlavorBottleClick());
			PourIngredient pour = bottle.AddComponent<PourIngredient>();
			pour.target = board;
			pour.destoryAffterDisppear = false;
			Hidden(Shell.Obj("Cap", bottle.transform, bottle.transform.position));
			Shell.Sprite("Stream", bottle.transform, bottle.transform.position).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			bottle.SetActive(false);
			layer.m_flavorBottle = bottle;

			// The item template carries DynamicAsset for its picture, and UGUIDrag with DragTool
			// so that copies can be dragged onto the board.
			GameObject item = Shell.UIObject("Flavor", Shell.Prefabs(), typeof(Image), typeof(DynamicAsset), typeof(BaseObject), typeof(UGUIDrag), typeof(DragTool));
			list = layer.m_flavorScrollView = List<DragItemScrollViewController>("FlavorList", "dumplling_flavor", board, item).gameObject;
		}

		public GameObject Item(int i) { return list.GetComponent<DragItemScrollViewController>().GetItem(i); }
	}

	[Fact]
	public void ColorDoughColoursTheDoughWithTheFlavourDraggedAndTiltedThenGoesOn()
	{
		var s = new ColorDough();
		Start(s.layer.gameObject, s.next);
		// The fact waits up to 10 seconds for Next to show, then checks the analytics property
		// this module logs.
		Assert.True(Headless.RunUntil(() => Shell.Button(GameUIManager.sNext).activeSelf, 10f));
		Assert.True(World.Logged("SDK: Analytics.setUserProperty(module, food1.0_core_sweetdumplings)"));

		// Dropping item 2 on the board shows the bottle with color/1/2.png and hides that item in
		// the list.
		World.DragUI(s.Item(2), s.board.transform.position);
		Assert.True(s.bottle.activeSelf);
		Assert.False(s.Item(2).activeSelf);
		Assert.Equal(Art("color/1/2.png"), Url(s.bottle));

		// One frame of leftward tilt starts the pour, and the reset button showing marks its end.
		// The newest food on the board is then dough/dough/3.png, flavour 2 plus one.
		Headless.acceleration = new Vector3(-0.5f, 0, 0);
		Headless.Frame();
		Headless.acceleration = Vector3.zero;
		Assert.True(Headless.RunUntil(() => Shell.Button(GameUIManager.sReset).activeSelf, 8f));
		Transform food = s.board.GetComponent<Container>().foodRoot.transform;
		Assert.Equal(Art("dough/dough/3.png"), Url(food.GetChild(food.childCount - 1).gameObject));
		// The flavour is not stored while pouring: it is still -1 here and becomes 2 only when
		// Next is clicked.
		Assert.Equal(-1, GameDatas.Instance.m_flavorIndex);

		World.Click(Shell.Button(GameUIManager.sNext));
		Assert.Equal(2, GameDatas.Instance.m_flavorIndex);
		World.Run(1.1f);
		Assert.True(s.next.activeSelf);
		Assert.False(s.layer.gameObject.activeSelf);
	}

	[Fact]
	public void ColorDoughResetTakesTheColourOffSoNextStoresNoFlavour()
	{
		var s = new ColorDough();
		Start(s.layer.gameObject, s.next);
		Assert.True(Headless.RunUntil(() => Shell.Button(GameUIManager.sNext).activeSelf, 10f));
		World.DragUI(s.Item(4), s.board.transform.position);
		World.Tap(s.bottle.transform.position);
		Assert.True(Headless.RunUntil(() => Shell.Button(GameUIManager.sReset).activeSelf, 8f));

		// Reset empties the board's food and brings the flavour list back.
		World.Click(Shell.Button(GameUIManager.sReset));
		Assert.Equal(0, s.board.GetComponent<Container>().foodRoot.transform.childCount);
		Assert.True(s.list.activeSelf);
		// A flavour taken from the list and let go beside the dough leaves the emptied bottle alone.
		World.DragUI(s.Item(0), new Vector3(-3, 3));
		// Here the leftward tilt is held for half a second rather than one frame, and the list
		// stays showing because nothing was poured.
		Headless.acceleration = new Vector3(-0.5f, 0, 0);
		World.Run(0.5f);
		Headless.acceleration = Vector3.zero;
		Assert.True(s.list.activeSelf);

		World.Click(Shell.Button(GameUIManager.sNext));
		// With the colour taken off, Next leaves the stored flavour at -1.
		Assert.Equal(-1, GameDatas.Instance.m_flavorIndex);
		World.Run(1.1f);
		Assert.True(s.next.activeSelf);
	}

	// ---- 2. kneading ----

	[Fact]
	public void KneadDoughTakesFourTapsThroughTheBarPicturesThenGoesOn()
	{
		var layer = Step<KneadDoughLayer>(1, out GameObject next);
		layer.m_board = Shell.Sprite("Board", layer.transform, Vector3.zero);
		layer.m_board.AddComponent<UIEffect>();
		layer.m_dough = Shell.Box(Shell.Sprite("Dough", layer.transform, Vector3.zero), 2, 2);
		SpriteTouchEvent touch = Shell.Touch(layer.m_dough);
		touch.onDown.AddListener(g => layer.OnDouchTouchDown());
		touch.onUp.AddListener(g => layer.OnDouchTouchUp());
		Start(layer.gameObject, next);
		Assert.Equal(Art("dough/dough/2.png"), Url(layer.m_dough));

		// A tap right after start leaves the dough at dough/2. After one second, each tap, 0.4
		// seconds apart, steps the picture through bar/2/1 to bar/2/4. After the fourth, nice is
		// logged and the dough is scaled to 0.6 in x.
		World.Tap(Vector3.zero);
		Assert.Equal(Art("dough/dough/2.png"), Url(layer.m_dough));
		World.Run(1f);
		for (int i = 1; i <= 4; i++)
		{
			World.Tap(Vector3.zero);
			Assert.Equal(Art("dough/bar/2/" + i + ".png"), Url(layer.m_dough));
			World.Run(0.4f);
		}
		Assert.True(World.Logged("Play: nice"));
		Assert.Equal(0.6f, layer.m_dough.transform.localScale.x, 2);
		World.Run(0.7f);
		Assert.True(next.activeSelf);
	}

	// ---- 3. cutting ----

	// Four dough pieces in a row, each with its picture; the row takes the knife.
	static Dough Pieces(Transform parent, Vector3 position)
	{
		// The row is inactive while Dough is added and filled, and it is activated only after
		// m_dough and m_back are set. Any Awake or OnEnable on Dough therefore runs with its lists
		// in place.
		GameObject go = Shell.Box(Hidden(Shell.Obj("Dough", parent, position)), 4, 1.2f);
		Dough dough = go.AddComponent<Dough>();
		dough.m_dough = new List<GameObject>();
		// The pieces sit one unit apart at x -1.5, -0.5, 0.5 and 1.5 around the position, spanning
		// the four-unit box.
		for (int i = 0; i < 4; i++) dough.m_dough.Add(Shell.Sprite("Piece" + i, go.transform, position + new Vector3(i - 1.5f, 0)));
		dough.m_back = Hidden(Shell.Sprite("Back", go.transform, position));
		go.SetActive(true);
		return dough;
	}

	// A sprite the player drags by its handle, with its tip as the hot spot.
	static SpriteDrag Tool(string name, Transform parent, Vector3 position, Transform targets, bool isMove)
	{
		GameObject go = Shell.Box(Shell.Sprite(name, parent, position), 0.6f, 0.6f);
		SpriteDrag drag = go.AddComponent<SpriteDrag>();
		// The Tip is created at the sprite's own position, so the hot spot starts at the sprite's
		// centre.
		drag.triggerPos = Shell.Obj("Tip", go.transform, position).transform;
		CollisionSpriteTool tool = go.AddComponent<CollisionSpriteTool>();
		tool.collidersContainer = targets;
		tool.isMove = isMove;
		go.AddComponent<SortLayerManager>();
		return drag;
	}

	[Fact]
	public void CutDoughTakesThreeKnifeDragsOntoTheDoughThenGoesOn()
	{
		var layer = Step<CutDoughLayer>(3, out GameObject next);
		layer.m_board = Shell.Obj("Board", layer.transform, Vector3.zero);
		Dough dough = Pieces(layer.transform, new Vector3(0, 2));
		layer.m_dough = dough.gameObject;
		layer.m_knife = Tool("Knife", layer.transform, new Vector3(3, -2), dough.transform, false).gameObject;
		layer.m_knife.AddComponent<UIEffect>();
		Start(layer.gameObject, next);
		World.Run(1f);

		for (int i = 0; i < 3; i++)
		{
			// The knife is dragged to x 1.5, 0.5 and -0.5 along the row at y 2, three seconds
			// apart. That gives three cut_food sounds, and every piece ends on dough/cut/4.png,
			// flavour 3 plus one.
			World.Drag(layer.m_knife.transform.position, new Vector3(1.5f - i, 2));
			World.Run(3f);
		}
		Assert.Equal(3, World.Count("Play: cut_food"));
		foreach (GameObject piece in dough.m_dough)
		{
			Assert.Equal(Art("dough/cut/4.png"), Url(piece));
		}
		World.Run(1f);
		Assert.True(next.activeSelf);
		Assert.False(layer.m_knife.activeSelf);
	}

	// ---- 4. rolling the wrappers ----

	[Fact]
	public void RollWraperRollsEachOfTheFourPiecesIntoAWrapperThenGoesOn()
	{
		var layer = Step<RollWraperLayer>(0, out GameObject next);
		layer.m_bg = Shell.Obj("Bg", null, Vector3.zero);
		layer.m_board = Shell.Box(Shell.Sprite("Board", layer.transform, new Vector3(0, -0.5f)), 4, 3);
		Dough dough = Pieces(layer.transform, new Vector3(0, 3));
		layer.m_dough = dough.gameObject;
		layer.m_wrapper = Hidden(Shell.Box(Shell.Sprite("Wrapper", layer.transform, Vector3.zero), 3, 3));
		SpriteDrag pin = Tool("RollingPin", layer.transform, new Vector3(3, -2), layer.m_board.transform, true);
		// The pin's drag starts switched off; after 1.6 seconds of play the wrapper is showing and
		// the pin can be used.
		pin.enabled = false;
		pin.gameObject.AddComponent<UIEffect>();
		layer.m_tool = pin.gameObject;
		Start(layer.gameObject, next);
		World.Run(1.6f);
		Assert.True(layer.m_wrapper.activeSelf);

		for (int i = 0; i < 4; i++)
		{
			// Each hold presses on the pin, moves it onto the wrapper and keeps it there 5.1
			// seconds, one hold for each of the four pieces; every piece then shows
			// dough/wrapper/3/1.png for flavour 0.
			Hold(pin.transform.position, layer.m_wrapper.transform.position, 5.1f);
			World.Run(0.6f);
		}
		Assert.True(World.Logged("Play: rolling_pin (loop)"));
		foreach (GameObject piece in dough.m_dough)
		{
			Assert.True(piece.activeSelf);
			Assert.Equal(Art("dough/wrapper/3/1.png"), Url(piece));
		}
		World.Run(1.5f);
		Assert.True(next.activeSelf);
	}

	// ---- 5. filling and folding ----

	[Fact]
	public void MakeDumplingFillsAndFoldsFourWrappersWithTheFillingsChosenThenGoesOn()
	{
		var layer = Step<MakeDumplingLayer>(2, out GameObject next);
		layer.m_grayTrans = Hidden(Shell.Obj("Gray", layer.transform, Vector3.zero));
		layer.m_board = Shell.Sprite("Board", null, new Vector3(0, -2));
		Dough dough = Pieces(null, new Vector3(0, 3));
		layer.m_dough = dough.gameObject;
		layer.m_wrapper = Shell.Box(Shell.Sprite("Wrapper", layer.transform, new Vector3(3, 0)), 2, 2);
		SpriteTouchEvent touch = Shell.Touch(layer.m_wrapper);
		// The wrapper's touch starts disabled, and its click calls OnWrapperClickUp, which the
		// four taps per wrapper drive.
		touch.enabled = false;
		touch.onClick.AddListener(g => layer.OnWrapperClickUp());
		layer.m_stuffing = Hidden(Shell.Sprite("Stuffing", layer.m_wrapper.transform, layer.m_wrapper.transform.position));
		layer.m_stuffingMask = new Material(Shader.Find("Sprites/Mask"));
		layer.m_SpriteDefault = new Material(Shader.Find("Sprites/Default"));
		layer.m_starParticle = Shell.Obj("Star", layer.transform, Vector3.zero, typeof(Particle2DSystem));

		GameObject item = Shell.UIObject("Filling", Shell.Prefabs(), typeof(Image), typeof(DynamicAsset), typeof(BaseObject));
		UIContainer container = item.AddComponent<UIContainer>();
		container.m_front = Shell.UIObject("Front", item.transform);
		container.m_food = Shell.UIObject("Food", item.transform, typeof(DynamicAsset));
		container.m_dragFood = Shell.UIObject("DragFood", item.transform, typeof(Image), typeof(DynamicAsset), typeof(UGUIDrag), typeof(DragTool));
		// Drops from the filling list land on the wrapper, and UIEffect is added to the list as an
		// extra type.
		var view = List<ContainerDragScrollView>("FillingList", "dumplling_stuffing", layer.m_wrapper, item, typeof(UIEffect));
		GameObject list = layer.m_scrollView = view.gameObject;
		Start(layer.gameObject, next);
		// The items count as ready once the first item's drag food has its UGUIDrag enabled, which
		// the fact waits up to 7 seconds for.
		Assert.True(Headless.RunUntil(() => view.GetItem(0).GetComponent<UIContainer>().m_dragFood.GetComponent<UGUIDrag>().enabled, 7f));

		// Fillings are chosen in the order 4, 2, 3, 1. Each is dragged onto the wrapper, which
		// hides the list, and then four taps 0.3 seconds apart fold it.
		int[] fillings = { 4, 2, 3, 1 };
		foreach (int filling in fillings)
		{
			Assert.True(Headless.RunUntil(() => list.activeSelf && layer.m_wrapper.activeSelf, 2f));
			World.DragUI(view.GetItem(filling).GetComponent<UIContainer>().m_dragFood, layer.m_wrapper.transform.position);
			Assert.False(list.activeSelf);
			World.Run(2.1f);
			for (int i = 0; i < 4; i++)
			{
				World.Tap(layer.m_wrapper.transform.position);
				World.Run(0.3f);
				// On the first tap of the first wrapper, a further 0.3 seconds is waited so that
				// the wrapper can be read mid-fold, scaled to 1.2 by 1.
				if (i == 0 && filling == fillings[0])
				{
					World.Run(0.3f);
					Assert.True(Vector3.Distance(new Vector3(1.2f, 1, 1), layer.m_wrapper.transform.localScale) < 0.01f);
				}
			}
			World.Run(1f);
		}
		// m_flavorsIndex ends equal to the fillings in the order chosen, and every piece shows
		// stuffing/4/3.png, flavour 2 plus one.
		Assert.Equal(fillings, GameDatas.Instance.m_flavorsIndex);
		foreach (GameObject piece in dough.m_dough)
		{
			Assert.Equal(Art("stuffing/4/3.png"), Url(piece));
		}
		World.Run(2f);
		Assert.True(next.activeSelf);
	}

	// ---- 6. rolling in flour ----

	// The four dumplings as the earlier steps leave them: each with its floured coat and body.
	static List<GameObject> Balls(Transform parent, Transform targets, bool draggable)
	{
		var balls = new List<GameObject>();
		for (int i = 0; i < 4; i++)
		{
			// x is -4.5 and -3.3 for the first two balls and 4.9 and 6.1 for the last two, all at
			// y 2.
			var position = new Vector3(i < 2 ? -4.5f + 1.2f * i : 2.5f + 1.2f * i, 2);
			// Draggable balls are full tools aimed at targets; otherwise they are plain sprites
			// that get their own SortLayerManager, which Tool would otherwise have added.
			GameObject ball = draggable ? Tool("Ball" + i, parent, position, targets, true).gameObject : Shell.Sprite("Ball" + i, parent, position);
			ball.AddComponent<BaseObject>();
			ball.AddComponent<Rigidbody2D>();
			if (!draggable) ball.AddComponent<SortLayerManager>();
			Shell.Sprite("Flour", ball.transform, position);
			balls.Add(ball);
		}
		return balls;
	}

	[Fact]
	public void RollDumplingFloursEachOfTheFourBallsOnThePlateThenGoesOn()
	{
		var layer = Step<RollDumplingLayer>(5, out GameObject next);
		layer.m_plate = Shell.Box(Shell.Sprite("Plate", null, new Vector3(0, -1)), 3, 2);
		layer.m_plate.AddComponent<UIEffect>();
		layer.m_plateUp = Shell.Obj("PlateUp", layer.m_plate.transform, new Vector3(0, -1));
		layer.m_flourParticle = Hidden(Shell.Obj("FlourParticle", layer.transform, Vector3.zero));
		layer.m_rolls = Balls(layer.transform, layer.m_plate.transform, true);
		Start(layer.gameObject, next);
		// For flavour 5, the flour coat shows dumpling/2/6.png.
		Assert.Equal(Art("dumpling/2/6.png"), Url(layer.m_rolls[0].transform.Find("Flour").gameObject));

		foreach (GameObject ball in layer.m_rolls)
		{
			// Each ball is held on the plate for 3.4 seconds, and by the end of the hold its drag
			// is switched off.
			Hold(ball.transform.position, layer.m_plate.transform.position, 3.4f);
			Assert.False(ball.GetComponent<SpriteDrag>().enabled);
			World.Run(1.2f);
		}
		Assert.True(World.Logged("Play: spring (loop)"));
		foreach (GameObject ball in layer.m_rolls)
		{
			// Every ball ends with flag 200, its own sprite hidden and its flour coat fully
			// opaque.
			Assert.Equal(200, ball.GetComponent<BaseObject>().flag);
			Assert.False(ball.GetComponent<SpriteRenderer>().enabled);
			Assert.Equal(1f, ball.transform.Find("Flour").GetComponent<SpriteRenderer>().color.a, 2);
		}
		World.Run(2f);
		Assert.True(next.activeSelf);
	}

	// ---- 7. cooking ----

	[Fact]
	public void CookDumplingBoilsTheFourDumplingsAndSpoonsEachIntoTheBowlThenGoesOn()
	{
		var layer = Step<CookDumplingLayer>(-1, out GameObject next);
		layer.m_pot = Shell.Box(Shell.Sprite("Pot", layer.transform, new Vector3(2, 0)), 2.5f, 4);
		Shell.Sprite("Water", layer.m_pot.transform, layer.m_pot.transform.position);
		layer.m_spoonBound = Shell.Box(Shell.Obj("SpoonBound", layer.transform, layer.m_pot.transform.position), 2.5f, 4);
		layer.m_bowl = Shell.Sprite("Bowl", layer.transform, new Vector3(-3, -2));
		layer.m_bowlWater = Shell.Sprite("BowlWater", layer.m_bowl.transform, layer.m_bowl.transform.position);
		// The bowl water starts transparent; once all four dumplings are spooned in, it is fully
		// opaque.
		layer.m_bowlWater.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		layer.m_bowlWaterFront = Hidden(Shell.Obj("BowlWaterFront", layer.m_bowl.transform, layer.m_bowl.transform.position));
		Hidden(layer.m_bowl);
		Stove stove = Shell.Obj("Stove", layer.transform, new Vector3(2, -2)).AddComponent<Stove>();
		stove.m_switch = Shell.Obj("Switch", stove.transform, new Vector3(3, -2));
		stove.m_fire = Shell.Sprite("Fire", stove.transform, new Vector3(2, -2));
		layer.m_stove = stove.gameObject;

		SpriteDrag plate = Tool("Plate", layer.transform, new Vector3(-3, -3), layer.m_pot.transform, false);
		PourIngredient pour = plate.gameObject.AddComponent<PourIngredient>();
		pour.target = layer.m_pot;
		// The plate pours at 1.2 above the pot's centre.
		pour.targetOffset = new Vector3(0, 1.2f);
		layer.m_plate = plate.gameObject;
		layer.m_rolls = Balls(layer.transform, null, false);
		// The four balls are placed on the plate at x -3.45, -3.15, -2.85 and -2.55, y -2.9,
		// around the plate at (-3, -3).
		for (int i = 0; i < 4; i++) layer.m_rolls[i].transform.position = new Vector3(-3.45f + 0.3f * i, -2.9f);

		SpriteDrag spoon = Tool("Spoon", layer.transform, new Vector3(-1, 3), layer.m_pot.transform, true);
		spoon.gameObject.AddComponent<UIEffect>();
		layer.m_spoonPhysicsCol = Shell.Obj("Head", spoon.transform, spoon.transform.position).AddComponent<CircleCollider2D>();
		// The spoon starts hidden; it shows only after the plate has been poured and the 20-second
		// boil has run.
		spoon.gameObject.SetActive(false);
		layer.m_spoon = spoon.gameObject;
		layer.m_smoke0 = Shell.Particle("Smoke0", layer.transform);
		layer.m_smoke1 = Shell.Particle("Smoke1", layer.transform);
		layer.m_smoke2 = Shell.Particle("Smoke2", layer.transform);
		layer.m_bubble = Shell.Particle("Bubble", layer.transform);

		layer.m_progress = Shell.Progress();

		GameObject frame = Hidden(Shell.Obj("TimeFrame", layer.transform, new Vector3(0, -6)));
		frame.AddComponent<Image>();
		layer.m_timeFrame = frame.AddComponent<StoveButtonFrame>();
		layer.m_timeFrame.m_root = frame;
		layer.m_timeFrame.m_button = Shell.Box(Shell.Obj("Dial", frame.transform, new Vector3(0, -6)), 2, 2);
		layer.m_timeFrame.m_buttonPoint = Shell.Obj("Point", layer.m_timeFrame.m_button.transform, new Vector3(0, -6));
		Start(layer.gameObject, next);
		Assert.Equal(Art("dumpling/3/0.png"), Url(layer.m_rolls[0]));

		// The dial turned by rubbing it, then let go.
		World.Run(2.1f);
		// For fifty frames the pointer is held at x -0.5 while y cycles through -0.3, 0 and 0.3;
		// the fire is on right after the release.
		for (int i = 0; i < 50; i++)
		{
			Headless.SetPointer(World.Screen(new Vector3(-0.5f, 0.3f * (i % 3) - 0.3f)), true);
			Headless.Frame();
		}
		Headless.SetPointer(World.Screen(new Vector3(-0.5f, 0)), false);
		Headless.Frame();
		Assert.True(stove.m_fire.activeSelf);
		// 6.1 seconds later, the bubbles show the boil. The plate is then dragged onto the pot,
		// and after 20 seconds the spoon and bowl are showing and the fire is off.
		World.Run(6.1f);
		Assert.True(layer.m_bubble.gameObject.activeSelf);

		World.Drag(plate.transform.position, layer.m_pot.transform.position);
		World.Run(20f);
		Assert.True(spoon.gameObject.activeSelf);
		Assert.True(layer.m_bowl.activeSelf);
		Assert.False(stove.m_fire.activeSelf);

		foreach (GameObject roll in layer.m_rolls)
		{
			// Each spoon drag onto a dumpling moves it under the bowl within 4.6 seconds.
			World.Drag(spoon.transform.position, roll.transform.position);
			World.Run(4.6f);
			Assert.Equal(layer.m_bowl.transform, roll.transform.parent);
		}
		Assert.Equal(1f, layer.m_bowlWater.GetComponent<SpriteRenderer>().color.a, 2);
		World.Run(2f);
		Assert.True(next.activeSelf);
	}

	// ---- 8. eating ----

	[Fact]
	public void DumplingEatTakesEachDumplingToTheMouthEatsAgainThenShowsTheRecipeAndGoesToChooseScene()
	{
		// The follow-on layer is discarded because this step ends in ChooseScene, so Start
		// receives this layer alone.
		var layer = Step<DumplingEatLayer>(4, out _);
		layer.m_bowl = Shell.Box(Shell.Sprite("Bowl", null, new Vector3(0, -2)), 3, 2);
		layer.m_foods = new List<GameObject>();
		for (int i = 0; i < 4; i++)
		{
			GameObject food = Shell.Sprite("Dumpling" + i, layer.m_bowl.transform, new Vector3(-0.9f + 0.6f * i, -2));
			food.AddComponent<Rigidbody2D>();
			layer.m_foods.Add(food);
		}
		layer.m_spoonBound = Shell.Box(Shell.Obj("SpoonBound", layer.transform, layer.m_bowl.transform.position), 3, 2);
		SpriteDrag spoon = Tool("Spoon", layer.transform, new Vector3(3, 1), layer.m_bowl.transform, true);
		spoon.gameObject.AddComponent<UIEffect>();
		layer.m_spoonPhysicsCol = Shell.Obj("Head", spoon.transform, spoon.transform.position).AddComponent<CircleCollider2D>();
		layer.m_spoon = spoon.gameObject;

		RecipeLayer card = Shell.Recipe();
		GameObject recipe = layer.m_recipy = card.gameObject;
		layer.m_tapEat = Shell.Sprite("TapEat", layer.transform, new Vector3(-2, 1));
		Hidden(layer.m_tapEat).AddComponent<UIEffect>();
		Start(layer.gameObject);
		World.Run(1.1f);
		// The recipe card is already active 1.1 seconds after start, and the first dumpling shows
		// dumpling/3/5.png for flavour 4.
		Assert.True(recipe.activeSelf);
		Assert.Equal(Art("dumpling/3/5.png"), Url(layer.m_foods[0]));

		// There are two rounds of four. Eat again stays hidden while any dumpling is left, and
		// each round logs one more burp. After the first round, eat again puts all four back,
		// active and at the bowl's position.
		for (int round = 0; round < 2; round++)
		{
			foreach (GameObject food in layer.m_foods)
			{
				Assert.False(Shell.Button(GameUIManager.sEatAgain).activeSelf);
				World.Drag(spoon.transform.position, food.transform.position);
				World.Run(3.2f);
				Assert.False(food.activeSelf);
			}
			Assert.Equal(round + 1, World.Count("Play: burp"));
			Assert.True(Shell.Button(GameUIManager.sNext).activeSelf);
			if (round == 0)
			{
				World.Click(Shell.Button(GameUIManager.sEatAgain));
				Assert.True(layer.m_foods.TrueForAll(f => f.activeSelf && f.transform.position == layer.m_bowl.transform.position));
			}
		}

		World.Click(Shell.Button(GameUIManager.sNext));
		// After Next, the card's own next button shows within 1.5 seconds, and clicking it loads
		// ChooseScene within 2 seconds.
		Assert.True(Headless.RunUntil(() => card.m_btnNext.activeSelf, 1.5f));
		World.Run(0.1f);
		World.Click(card.m_btnNext);
		Assert.True(Headless.RunUntil(() => World.ActiveScene == "ChooseScene", 2f));
	}
}
