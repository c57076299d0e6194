/*
 * Runs each step of the cookie scene headlessly. Every test calls Begin to build the scene and add
 * one step layer, then sets that layer's fields with the builder helpers below and starts it with
 * Play. It then drives drags, taps, rubs and device tilts through World and Headless and checks
 * asset urls, child counts and which objects are active. s_next is static state that Begin sets
 * and that Play and GoesOn read, so Begin must come first in every test. The two dough tests share
 * Bowl, WaterSaltAndFlour, Drop and Stir, and the decoration tests share List and Pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALVETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The fortune cookie scene: CookieScene on /GameLayer with the step under test first and a marker
// step after it, each step's objects built as the scene holds them.
public class CookieTests
{
	/// <summary>
	/// Prefix of every expected asset url. Across the tests the folder or file number in a url is
	/// the chosen flavour or sauce index plus one: flavour 2 gives "mix/3", and sauce 3 gives
	/// "syrup/4".
	/// </summary>
	const string C = "JALVETRO/cookie/";
	/// <summary>
	/// The marker step's layer object. A step counts as finished once this object becomes active.
	/// </summary>
	static GameObject s_next;

	/// <summary>
	/// Resets the world and builds the scene. It looks up the layer named exactly after T's class
	/// and returns a new T added to it, so the test can fill T's fields before Play starts the
	/// scene.
	/// </summary>
	static T Begin<T>() where T : BaseLayer
	{
		World.Fresh();
		Shell.Build("CookieScene");
		GameObject layer = Shell.Layer(typeof(T).Name);
		s_next = Shell.Layer("NextStep");
		return layer.AddComponent<T>();
	}

	// CookieScene shows the step once its preloads have answered.
	static void Play(BaseLayer layer, float run = 1.2f)
	{
		// Hands the controller the step and the marker layer, so the scene shows the step first
		// and the marker after it.
		Shell.Controller<CookieScene>("ChooseScene", layer.gameObject, s_next);
		// The default run of 1.2 s covers quick preloads. Slower steps pass more time; the syrup
		// step passes 6.5 s.
		World.Run(run);
		Assert.True(layer.gameObject.activeSelf);
	}

	/// <summary>
	/// True once the marker step is active within the given time. This lets a test bound how long a
	/// step takes to finish.
	/// </summary>
	static bool GoesOn(float seconds) { return Headless.RunUntil(() => s_next.activeSelf, seconds); }

	// A tool the player drags onto target's colliders, as the cookie steps hold it: with its sorting
	// and its show effect, and moved about in place where isMove.
	static GameObject Tool(Component parent, string name, float x, float y, int tag, GameObject target, bool isMove = false)
	{
		// The tool gets the drop tag that its target's colliders are matched against, plus the
		// sorting and effect components named in the Tool comment.
		GameObject go = Shell.Tool(name, parent.transform, new Vector3(x, y), tag, target.transform, typeof(SortLayerManager), typeof(UIEffect));
		go.GetComponent<CollisionSpriteTool>().isMove = isMove;
		return go;
	}

	// A sprite the player taps, its SpriteTouchEvent wired to handler as the scene wires it.
	static GameObject Button(GameObject go, Action handler)
	{
		// A collider is added only when none exists. Sprites that already hold a box, such as the
		// tool rounds with their resized collider, keep the one they have.
		if (go.GetComponent<Collider2D>() == null) go.AddComponent<BoxCollider2D>();
		// The touched GameObject argument is dropped, so handler is called with no arguments, as
		// the layer methods it is wired to expect.
		Shell.Touch(go).onClick.AddListener(g => handler());
		return go;
	}

	static GameObject On(GameObject go) { go.SetActive(true); return go; }
	static GameObject Off(GameObject go) { go.SetActive(false); return go; }
	static Vector3 At(GameObject go) { return go.transform.position; }
	static string Url(Component c) { return c.GetComponent<DynamicAsset>().url; }
	static Transform Foods(GameObject container) { return container.GetComponent<Container>().foodRoot.transform; }
	/// <summary>
	/// Reads the url of the newest child under the food root. The container must already hold at
	/// least one food, because an empty root asks for child index -1.
	/// </summary>
	static string LastFood(GameObject container) { return Url(Foods(container).GetChild(Foods(container).childCount - 1)); }

	// Holds the pointer on a sprite, takes it to 'to' and moves it to and fro there for the given frames.
	static void Rub(Vector3 from, Vector3 to, int frames, float swing = 0.05f)
	{
		World.Drag(from, to, 10);
		// Runs frames + 1 frames, with the pointer held down. On odd frames the pointer sits at to
		// + swing and on even frames at to, so frames = 3 places it at offsets 0, swing, 0, swing.
		for (int i = 0; i <= frames; i++)
		{
			Headless.SetPointer(World.Screen(to + new Vector3(i % 2 == 1 ? swing : 0, 0)), true);
			Headless.Frame();
		}
		// Lifts the pointer at 'to' and runs one more frame so the release is seen.
		Headless.SetPointer(World.Screen(to), false);
		Headless.Frame();
	}

	// A UI object, inactive until set on, so that its components wake with the scene's values set.
	static GameObject UI(Component parent, string name, params Type[] types)
	{
		var go = Off(new GameObject(name));
		// RectTransform is added before parenting with worldPositionStays false, so the object
		// joins the canvas as a UI rect.
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent.transform, false);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	static GameObject FortuneCookie(params Type[] more)
	{
		// The cookie is built under the prefabs root. Its syrup and slip children are wired
		// because the dip and slip-placing steps read them from each copy.
		GameObject cookie = Shell.Sprite("Cookie", Shell.Prefabs(), Vector3.zero, new[] { typeof(FortuneCookie) }.Concat(more).ToArray());
		cookie.GetComponent<FortuneCookie>().m_syrup = Shell.Sprite("Syrup", cookie.transform, Vector3.zero);
		cookie.GetComponent<FortuneCookie>().m_scrip = Shell.Sprite("Scrip", cookie.transform, Vector3.zero);
		return cookie;
	}

	// A shelf of draggable copies of item on the canvas, hidden until its step shows it.
	static T Shelf<T>(string decType, GameObject target, GameObject item) where T : DragItemScrollViewController
	{
		// Only the viewport and content are switched on. The shelf itself stays inactive until its
		// step turns it on.
		GameObject shelf = UI(Shell.Canvas.transform, "Shelf", typeof(ScrollRect), typeof(T), typeof(UIEffect));
		On(UI(shelf.transform, "Viewport", typeof(Mask)));
		var view = shelf.GetComponent<T>();
		view.m_decType = decType;
		view.m_actionTarget = target;
		view.m_prefab = item;
		// Auto-load fills the content with copies of m_prefab in 100 by 100 cells, drawn from the
		// decType list.
		view.m_autoLoad = true;
		view.m_cellSize = new Vector2(100, 100);
		view.m_content = On(UI(shelf.transform, "Content"));
		return view;
	}

	static GameObject DragItem(GameObject go)
	{
		// The components are added while the object is inactive, then the object is switched on,
		// so all four wake together.
		foreach (Type t in new[] { typeof(Image), typeof(DynamicAsset), typeof(UGUIDrag), typeof(DragTool) }) go.AddComponent(t);
		return On(go);
	}

	// A decoration list on the canvas: the type buttons of a package, or the items of a type.
	static GameObject List<T>(string decType) where T : MonoBehaviour
	{
		GameObject list = UI(Shell.Canvas.transform, typeof(T).Name, typeof(ScrollRect), typeof(T), typeof(UIEffect));
		GameObject content = On(UI(list.transform, "Content", typeof(GridLayoutGroup)));
		// One cell prefab serves both kinds of list. Its button, background and
		// highlighted-background children each load their own image.
		GameObject cell = On(UI(Shell.Prefabs(), "Cell", typeof(Image), typeof(ItemCell)));
		var item = cell.GetComponent<ItemCell>();
		item.m_Btn = On(UI(cell.transform, "Btn", typeof(Image), typeof(DynamicAsset)));
		item.m_Bg = On(UI(cell.transform, "Bg", typeof(Image), typeof(DynamicAsset)));
		item.m_Bg_h = On(UI(cell.transform, "BgH", typeof(Image), typeof(DynamicAsset)));
		var types = list.GetComponent<TypeScrollViewController>();
		var items = list.GetComponent<ScrollViewController>();
		// The list is a type list when T is TypeScrollViewController; otherwise it is an item
		// list.
		if (types != null)
		{
			types.m_decType = decType;
			types.m_autoLoad = true;
			types.m_content = content;
			types.m_itemPrefab = cell;
		}
		else
		{
			items.m_decType = decType;
			// A null decType turns auto-load off, so the item list starts empty and is filled from
			// whichever type is picked.
			items.m_autoLoad = decType != null;
			items.m_pathPre = "cookie/dec/";
			items.m_content = content;
			items.m_itemPrefab = cell;
		}
		return list;
	}

	static void Pick(GameObject list, int index)
	{
		var types = list.GetComponent<TypeScrollViewController>();
		// A type list is picked by its content child named after the index, such as "3". An item
		// list is picked by position in ItemsList. Either way one frame follows so the pick takes
		// effect.
		World.Click(types != null ? types.m_content.transform.Find(index.ToString()).gameObject : list.GetComponent<ScrollViewController>().ItemsList[index]);
		Headless.Frame();
	}

	/// <summary>
	/// Reads the painter's sprite texture. The default (150, 100) is the centre of the 300 by 200
	/// slip painter built in Slip.
	/// </summary>
	static Color Pixel(RenderTexturePainter painter, int x = 150, int y = 100)
	{
		return painter.GetComponent<SpriteRenderer>().sprite.texture.GetPixel(x, y);
	}

	static RenderTexturePainter Painter(Component parent, int width, int height, int pen)
	{
		// The painter is placed at its parent's position, so drags over the parent land on the
		// canvas.
		return Shell.Painter(Shell.Obj("Painter", parent.transform, At(parent.gameObject)), width, height, pen);
	}

	[Fact]
	public void CookieSceneShowsItsFirstLayerOnceEveryPreloadAnswered()
	{
		Shell.FirstLayerShowsAfterPreloads<CookieScene>("CookieScene");
	}

	// What both dough steps hold: the bowl, what pours into it, the sieve, the stirring tools, the bar.
	class Mix
	{
		public GameObject bowl, ingredients, water, salt, flour, spoon, sieve, mixArea, whiskIcon, mixerIcon, whisk, mixer, progress;
	}

	/// <summary>
	/// The ingredient pours into target. The leaves flag sets both disappear-after-effect and
	/// destroy-after-disappear; the spoon passes false so it stays for all three scoops.
	/// </summary>
	static GameObject Pour(GameObject go, GameObject target, bool leaves = true)
	{
		var pour = go.AddComponent<PourIngredient>();
		pour.target = target;
		pour.disAppearAffterEffect = pour.destoryAffterDisppear = leaves;
		return go;
	}

	/// <summary>
	/// Builds the objects both dough steps share and wires a tap on the sieve to sieveClick. The
	/// tool tags are kettle 4, salt 3, spoon 2, whisk icon and whisk 0, and mixer icon and mixer 1.
	/// </summary>
	static Mix Bowl(BaseLayer layer, Action sieveClick)
	{
		var m = new Mix();
		m.bowl = Shell.Box(Shell.Obj("Bowl", layer.transform, new Vector3(0, -1.5f), typeof(SpriteRenderer), typeof(Container)), 3, 2);
		m.ingredients = Shell.Obj("Ingredients", layer.transform, Vector3.zero);
		m.water = Pour(Tool(m.ingredients.transform, "Kettle", -5, 2, 4, m.bowl), m.bowl);
		m.salt = Pour(Tool(m.ingredients.transform, "Salt", -5, -1, 3, m.bowl), m.bowl);
		m.sieve = Button(Shell.Sprite("Sieve", layer.transform, new Vector3(3, 1), typeof(Container), typeof(FlourFall), typeof(UIEffect)), sieveClick);
		// The spoon pours into the sieve, not the bowl. It also holds a Container so the scooped
		// flour can ride on it.
		m.spoon = Pour(Tool(m.ingredients.transform, "Spoon", -3, -3.5f, 2, m.sieve), m.sieve, false);
		m.spoon.AddComponent<Container>();
		m.flour = Shell.Sprite("Flour", layer.transform, new Vector3(-5, -3.5f), typeof(UIEffect));
		m.mixArea = Shell.Box(Shell.Obj("MixArea", layer.transform, new Vector3(0, -1.5f)), 2.5f, 1.5f);
		m.whiskIcon = Tool(layer, "WhiskIcon", -5, 0, 0, m.bowl);
		m.mixerIcon = Tool(layer, "MixerIcon", 5, 0, 1, m.bowl);
		m.whisk = Tool(layer, "Whisk", 0, 0, 0, m.mixArea, true);
		m.mixer = Tool(layer, "Mixer", 0, 0, 1, m.mixArea, true);
		m.whisk.AddComponent<Agitator>();
		m.mixer.AddComponent<Agitator>().m_type = Agitator.AgitatorType.eElectric;
		// These objects start hidden; the step reveals each one as play reaches it.
		foreach (GameObject go in new[] { m.spoon, m.sieve, m.flour, m.mixArea, m.whiskIcon, m.mixerIcon, m.whisk, m.mixer }) go.SetActive(false);
		m.progress = Shell.Progress();
		return m;
	}

	// While the water pours, the salt goes back.
	static void WaterSaltAndFlour(Mix m, Action between)
	{
		// The salt's start point, which the salt must return to when it is dropped too early.
		Vector3 home = At(m.salt);
		World.Drag(At(m.water), At(m.bowl));
		World.Drag(home, At(m.bowl));
		Assert.Equal(home, At(m.salt));
		// Waits out the water pour before the salt is dropped again.
		World.Run(5);
		World.Drag(home, At(m.bowl));
		World.Run(5);
		// The step-specific part runs here: butter in the flavoured step, or a check that the
		// sieve is shown in the plain one.
		between();
		World.Run(1.2f);
		// Three scoops with 6 s each. After the third the spoon is hidden and the sieve holds 4
		// foods.
		for (int i = 0; i < 3; i++)
		{
			World.Drag(At(m.spoon), At(m.sieve));
			World.Run(6);
		}
		Assert.False(m.spoon.activeSelf);
		Assert.Equal(4, Foods(m.sieve).childCount);
	}

	static void Drop(Mix m)
	{
		World.Run(1.2f);
		// Dropping the whisk icon on the bowl must bring out the whisk itself.
		World.Drag(At(m.whiskIcon), At(m.bowl));
		Assert.True(m.whisk.activeSelf);
	}

	// The whisk stirred in the bowl: the mix is done at the given stroke.
	static void Stir(Mix m, int strokes)
	{
		// The first rub runs strokes - 19 frames, so the mix must still be unfinished there. The
		// second rub adds 31 frames to go past the target: for 1200 that is 1181 frames, then 1212
		// in all.
		Rub(At(m.whisk), At(m.mixArea), strokes - 20);
		Assert.False(s_next.activeSelf);
		Rub(At(m.whisk), At(m.mixArea), 30);
		Assert.True(GoesOn(1.5f));
	}

	/// <summary>
	/// Plays the flavoured dough step through water, salt, butter and three sieved scoops. It
	/// returns once Next has shown and 6.5 s more have run, and both flavoured tests carry on from
	/// that point.
	/// </summary>
	static MixCookieFlourLayer MixCookieFlour(out Mix m)
	{
		var mix = Begin<MixCookieFlourLayer>();
		m = Bowl(mix, mix.OnSieveClick);
		mix.m_bowl = m.bowl; mix.m_Ingredients = m.ingredients; mix.m_flour = m.flour; mix.m_flourSpoon = m.spoon;
		mix.m_sieve = m.sieve; mix.m_mixCollider = m.mixArea; mix.m_mixToolNormalIcon = m.whiskIcon;
		mix.m_mixToolElectricIcon = m.mixerIcon; mix.m_mixToolNormal = m.whisk; mix.m_mixToolElectric = m.mixer; mix.m_progress = m.progress;
		mix.m_butterPlate = Off(Shell.Obj("ButterPlate", mix.transform, new Vector3(5, 2), typeof(UIEffect)));
		mix.m_butter = Off(Tool(m.ingredients.transform, "Butter", 5, 2, 5, m.bowl));
		mix.m_butterButton = Off(Button(Shell.Sprite("ButterButton", mix.transform, new Vector3(0, 1)), mix.OnButterClick));
		// The flavour bottle is both a tap target and a pourer into the bowl. Its cap and stream
		// children are built before it is hidden.
		mix.m_flavorBottle = Pour(Button(Shell.Sprite("Bottle", mix.transform, new Vector3(1.94f, -0.11f)), mix.OnFlavorBottleClick), m.bowl);
		Shell.Sprite("Cap", mix.m_flavorBottle.transform, new Vector3(2, 0));
		Shell.Sprite("Stream", mix.m_flavorBottle.transform, new Vector3(1.5f, -0.5f));
		Off(mix.m_flavorBottle);
		GameObject item = DragItem(UI(Shell.Prefabs(), "Item", typeof(BaseObject)));
		mix.m_flavorScrollView = Shelf<DragItemScrollViewController>("cookie_flavor", m.bowl, item).gameObject;
		// Captured under "mixture". The unflavoured test checks the bowl against this capture
		// after the spill.
		mix.m_capture = Shell.Obj("mixture", mix.transform, Vector3.zero, typeof(ScreenCaptureRect)).GetComponent<ScreenCaptureRect>();
		Play(mix);
		// m is an out parameter and C# does not let a lambda capture one, so the lambda uses this
		// copy.
		Mix bowl = m;
		WaterSaltAndFlour(m, () =>
		{
			World.Drag(At(mix.m_butter), At(bowl.bowl));
			// Five taps on the butter button. Together with the earlier pours they leave 8 foods
			// in the bowl.
			for (int i = 0; i < 5; i++) World.Tap(At(mix.m_butterButton));
			Assert.Equal(8, Foods(bowl.bowl).childCount);
		});
		// Each sieve tap gets 2.2 s. The bowl then grows from 8 foods to 11, one per tap.
		for (int i = 0; i < 3; i++)
		{
			World.Tap(At(m.sieve));
			World.Run(2.2f);
		}
		Assert.Equal(11, Foods(m.bowl).childCount);
		Assert.True(Shell.Button("Btn_Next").activeSelf);
		World.Run(6.5f);
		return mix;
	}

	[Fact]
	public void MixCookieFlourTakesWaterSaltButterFlourAndAFlavourThenStirsToTheEnd()
	{
		Mix m;
		MixCookieFlourLayer mix = MixCookieFlour(out m);
		// Drops the third shelf item on the bowl, which must bring out the flavour bottle.
		World.DragUI(mix.m_flavorScrollView.GetComponent<DragItemScrollViewController>().GetItem(2), At(m.bowl));
		Assert.True(mix.m_flavorBottle.activeSelf);
		// One frame tilted to the left pours the bottle, and the level reading that follows stops
		// it. The flavour index then matches the dropped item, 2.
		Headless.acceleration = new Vector3(-0.5f, 0, -1);
		Headless.Frame();
		Headless.acceleration = new Vector3(0, 0, -1);
		World.Run(5);
		Assert.Equal(2, GameDatas.Instance.m_flavorIndex);
		Drop(m);
		Stir(m, 1200);
		// Flavour index 2 selects the "mix/3" folder for the final mixture image.
		Assert.Equal(C + "mix/3/mixture4.png", LastFood(m.bowl));
	}

	[Fact]
	public void MixCookieFlourWithoutAFlavourSpillsAfterSixFastStrokesAndStartsAgainUnmixed()
	{
		Mix m;
		MixCookieFlour(out m);
		World.Click(Shell.Button("Btn_Next"));
		// Pressing Next without dropping a flavour leaves the index at -1.
		Assert.Equal(-1, GameDatas.Instance.m_flavorIndex);
		Drop(m);
		// Slow stirring with the default small swing, followed by 9 frames of wide 0.4 swings,
		// spills the bowl.
		Rub(At(m.whisk), At(m.mixArea), 100);
		Rub(At(m.whisk), At(m.mixArea), 8, 0.4f);
		World.Run(4);
		// After the spill the bowl is back at its start point. It then holds a single food drawn
		// with the captured "mixture" texture, and a full 1200 stir still finishes the step.
		Assert.Equal(new Vector3(0, -1.5f), At(m.bowl));
		Assert.Same(GameDatas.Instance.m_captureDic["mixture"], Foods(m.bowl).Cast<Transform>().Single().GetComponent<SpriteRenderer>().sprite.texture);
		Stir(m, 1200);
	}

	[Fact]
	public void MixCookieFlour1TakesWaterSaltAndShakenFlourThenStirsToTheEnd()
	{
		var mix = Begin<MixCookieFlourLayer1>();
		Mix m = Bowl(mix, mix.OnSieveClick);
		mix.m_bowl = m.bowl; mix.m_Ingredients = m.ingredients; mix.m_flour = m.flour; mix.m_flourSpoon = m.spoon;
		mix.m_sieve = m.sieve; mix.m_mixCollider = m.mixArea; mix.m_mixToolNormalIcon = m.whiskIcon;
		mix.m_mixToolElectricIcon = m.mixerIcon; mix.m_mixToolNormal = m.whisk; mix.m_mixToolElectric = m.mixer; mix.m_progress = m.progress;
		Play(mix);
		WaterSaltAndFlour(m, () => Assert.True(m.sieve.activeSelf));
		// 120 frames of alternating left and right tilt shake the sieve. After frames 39, 79 and
		// 119 a 2.2 s wait lets each fall land, and the bowl ends with 5 foods.
		for (int i = 0; i < 120; i++)
		{
			Headless.acceleration = new Vector3(i % 2 == 0 ? 0.4f : -0.4f, 0, -1);
			Headless.Frame();
			if (i % 40 == 39) World.Run(2.2f);
		}
		Assert.Equal(5, Foods(m.bowl).childCount);
		Drop(m);
		Stir(m, 900);
	}

	[Fact]
	public void RollCookieDoughRollsFlatThenCutsSixRounds()
	{
		var roll = Begin<RollCookieDoughLayer>();
		// Flavour 2 selects the "roll/3" and "cut/3" images checked below.
		GameDatas.Instance.m_flavorIndex = 2;
		roll.m_board = Shell.Obj("Board", roll.transform, Vector3.zero);
		roll.m_wrapper = Shell.Box(Shell.Obj("Dough", roll.m_board.transform, Vector3.zero, typeof(SpriteRenderer), typeof(DynamicAsset)), 6, 4);
		GameObject spots = Shell.Obj("Spots", roll.transform, Vector3.zero);
		for (int i = 0; i < 6; i++)
		{
			// Six spots on a 3 by 2 grid. The x values are -1.9, -0.2 and 1.5, and the y values
			// are 0.9 and -0.9.
			GameObject spot = Shell.Sprite("Spot" + i, spots.transform, new Vector3(-1.9f + 1.7f * (i % 3), 0.9f - 1.8f * (i / 3)), typeof(CircleCollider2D), typeof(BaseObject));
			// The spots are fully transparent, so only the url checks show each cut.
			spot.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			spot.GetComponent<BaseObject>().tag = i;
		}
		roll.m_tool = Tool(roll, "Pin", 0, -3.5f, 0, roll.m_wrapper, true);
		roll.m_cutTool = Off(Tool(roll, "Cutter", 5, 0, 1, spots, true));
		Play(roll, 2.4f);

		// 621 frames of rolling near the dough's centre bring it to its last roll image, 7, after
		// which the pin is put away.
		Rub(At(roll.m_tool), new Vector3(0, 0.5f), 620);
		Assert.Equal(C + "dough/roll/3/7.png", Url(roll.m_wrapper.transform));
		World.Run(1.2f);
		Assert.False(roll.m_tool.activeSelf);
		foreach (Transform spot in spots.transform)
		{
			World.Drag(At(roll.m_cutTool), spot.position);
			World.Run(2);
			Assert.Equal(C + "dough/cut/3.png", Url(spot));
		}
		// One cutter sound is logged per spot, six in all.
		Assert.Equal(6, World.Count("Play: cutter"));
		Assert.True(GoesOn(1.5f));
	}

	[Fact]
	public void MakeCookieFoldsEachRoundInTheMouldOntoThePlate()
	{
		var make = Begin<MakeCookieLayer>();
		GameDatas.Instance.m_flavorIndex = 1;
		make.m_board = Shell.Obj("Board", make.transform, new Vector3(-3, 0), typeof(UIEffect));
		make.m_bowl = Shell.Obj("Mould", make.transform, new Vector3(2, 1.5f), typeof(BoxCollider2D), typeof(UIEffect));
		make.m_bowlTrigger = Shell.Obj("MouldTrigger", make.transform, new Vector3(2, 1.5f));
		make.m_plate = Off(Shell.Obj("Plate", make.transform, new Vector3(2, -2.5f)));
		for (int i = 0; i < 6; i++)
		{
			// Six rounds on the board, on a 3 by 2 grid with local x -4, -2.8 and -1.6 and y 1 and
			// -0.5. Each round drops onto the mould and calls OnWrapperClicked when tapped.
			GameObject round = Tool(make.m_board.transform, "Round" + i, -4 + 1.2f * (i % 3), 1 - 1.5f * (i / 3), 0, make.m_bowl);
			round.GetComponent<BoxCollider2D>().size = Vector2.one * 0.8f;
			Button(round, make.OnWrapperClicked);
		}
		Play(make, 2.4f);

		for (int i = 0; i < 6; i++)
		{
			// Each finished round moves to the plate, so the next round waiting on the board is
			// always child 0.
			Transform round = make.m_board.transform.GetChild(0);
			World.Drag(round.position, At(make.m_bowl));
			World.Run(0.5f);
			// Two taps on the mould's trigger, 0.6 s apart, fold the round. After 1.6 s the round
			// must sit on the plate as flavour 1's "cookie/2".
			World.Tap(At(make.m_bowlTrigger));
			World.Run(0.6f);
			World.Tap(At(make.m_bowlTrigger));
			World.Run(1.6f);
			Assert.Equal(make.m_plate.transform, round.parent);
			Assert.Equal(C + "dough/cookie/2/cookie.png", Url(round));
		}
		Assert.True(GoesOn(3));
		// When the step ends the plate has moved to (0, -2).
		Assert.Equal(new Vector3(0, -2), At(make.m_plate));
	}

	[Fact]
	public void BakeCookieBakesThePanOnceTheDoorIsShutAndTheDialsAreSet()
	{
		var bake = Begin<BakeCookieLayer>();
		GameDatas.Instance.m_flavorIndex = 0;
		bake.m_oven = Shell.Box(Shell.Obj("Oven", bake.transform, new Vector3(2, 0.5f), typeof(Oven2), typeof(UIEffect)), 3, 3);
		var oven = bake.m_oven.GetComponent<Oven2>();
		// Taps on the oven call OnOvenClick. The first tap, before the pan goes in, and the
		// second, after it, are both made at the same point above and to the right of the oven's
		// centre.
		Button(bake.m_oven, oven.OnOvenClick);
		oven.m_door = Shell.Obj("Door", bake.m_oven.transform, new Vector3(2, 0.5f));
		oven.m_frame = Shell.Obj("Frame", bake.m_oven.transform, new Vector3(0, 4), typeof(SpriteRenderer), typeof(OvenFrame2));
		var frame = oven.m_frame.GetComponent<OvenFrame2>();
		frame.m_temp = Shell.Obj("Temp", oven.m_frame.transform, new Vector3(-1.5f, 4), typeof(SpriteRenderer));
		frame.m_time = Shell.Obj("Time", oven.m_frame.transform, new Vector3(1.5f, 4), typeof(SpriteRenderer));
		// Each dial gets a tappable child sprite level with the frame's start height.
		foreach (GameObject dial in new[] { frame.m_temp, frame.m_time })
		{
			Shell.Obj("Dial", dial.transform, new Vector3(At(dial).x, 4), typeof(SpriteRenderer), typeof(BoxCollider2D));
		}
		frame.m_tempPoint = Shell.Obj("Needle", frame.m_temp.transform, new Vector3(-1.5f, 4), typeof(SpriteRenderer));
		frame.m_timePoint = Shell.Obj("Needle", frame.m_time.transform, new Vector3(1.5f, 4), typeof(SpriteRenderer));
		bake.m_pan = Tool(bake, "Pan", -3, -2, 0, bake.m_oven);
		bake.m_pan.AddComponent<Container>();
		bake.m_progress = Shell.Progress();
		Play(bake, 2.4f);

		World.Tap(At(bake.m_oven) + new Vector3(0.5f, 1));
		World.Run(0.7f);
		World.Drag(At(bake.m_pan), At(bake.m_oven));
		World.Run(0.7f);
		World.Tap(At(bake.m_oven) + new Vector3(0.5f, 1));
		World.Run(2.8f);
		// Once the door is shut the frame slides down to the origin, bringing the dials to y 0.
		Assert.Equal(Vector3.zero, At(oven.m_frame));
		// 66 frames of rubbing on each dial in turn set temperature and then time.
		Rub(new Vector3(-1.5f, 0), new Vector3(-1.5f, 0), 65, 0.1f);
		Rub(new Vector3(1.5f, 0), new Vector3(1.5f, 0), 65, 0.1f);
		World.Run(1.2f);
		Assert.True(bake.m_progress.activeSelf);
		Assert.True(World.Logged("Play: freezer_running"));
		// The pan holds 12 foods, the newest being flavour 0's "bake/1" image.
		Assert.Equal(12, Foods(bake.m_pan).childCount);
		Assert.Equal(C + "dough/bake/1/cookie2.png", LastFood(bake.m_pan));
		// Baking takes longer than 11 s but finishes within 8 s more.
		Assert.False(GoesOn(11));
		Assert.True(GoesOn(8));
	}

	[Fact]
	public void MakeSyrupMeltsTheChosenChocolateStirredFor1200Strokes()
	{
		var syrup = Begin<MakeSyrupLayer>();
		syrup.m_pot = Shell.Box(Shell.Obj("Pot", syrup.transform, new Vector3(1, -1.5f), typeof(SpriteRenderer), typeof(Container)), 3, 2);
		// The cast picks the Shader constructor overload, so a null shader builds the material.
		syrup.m_bowMat = new Material((Shader)null);
		syrup.m_chocolateButton = Off(Button(Shell.Sprite("Chocolate", syrup.transform, new Vector3(4, 2)), syrup.ChocolateClick));
		syrup.m_spoon = Off(Tool(syrup, "Spoon", 5, -2, 2, syrup.m_pot, true));
		syrup.m_progress = Shell.Progress();
		// Each shelf copy holds a draggable food inside a UI container, with a front and a food
		// image beside it.
		GameObject item = On(UI(Shell.Prefabs(), "Item", typeof(BaseObject), typeof(UIContainer), typeof(Image), typeof(DynamicAsset)));
		var container = item.GetComponent<UIContainer>();
		container.m_front = On(UI(item.transform, "Front", typeof(DynamicAsset)));
		container.m_food = On(UI(item.transform, "Food", typeof(DynamicAsset)));
		container.m_dragFood = DragItem(UI(item.transform, "DragFood"));
		syrup.m_flavorScrollView = Shelf<ContainerDragScrollView>("cookie_syrup", syrup.m_pot, item).gameObject;
		Play(syrup, 6.5f);

		World.DragUI(syrup.m_flavorScrollView.GetComponent<ContainerDragScrollView>().GetItem(2).GetComponent<UIContainer>().m_dragFood, At(syrup.m_pot));
		Assert.Equal(2, GameDatas.Instance.m_sauceIndex);
		// After the chocolate is chosen, four taps on the chocolate button leave 16 pieces in the
		// pot, the newest being sauce 2's "chocolate3" chunk.
		for (int i = 0; i < 4; i++) World.Tap(At(syrup.m_chocolateButton));
		Assert.Equal(16, Foods(syrup.m_pot).childCount);
		Assert.Equal(C + "syrup/cut/chocolate3_chunk.png", LastFood(syrup.m_pot));
		World.Run(1.2f);
		// 701 frames of stirring leave the spoon draggable. 521 more frames finish the melt and
		// lock the spoon, with the pot showing "chocolate3_7".
		Rub(At(syrup.m_spoon), At(syrup.m_pot), 700);
		Assert.True(syrup.m_spoon.GetComponent<SpriteDrag>().canDrag);
		Rub(At(syrup.m_spoon), At(syrup.m_pot), 520);
		Assert.False(syrup.m_spoon.GetComponent<SpriteDrag>().canDrag);
		Assert.Equal(C + "syrup/mix/chocolate3_7.png", LastFood(syrup.m_pot));
		Assert.True(GoesOn(4.5f));
	}

	[Fact]
	public void DipSyrupDipsEachOfTheSixCookies()
	{
		var dip = Begin<DipSyrupLayer>();
		GameDatas.Instance.m_sauceIndex = 3;
		dip.m_bowl = Shell.Obj("Bowl", dip.transform, new Vector3(2.5f, -1.5f), typeof(BoxCollider2D), typeof(Container));
		dip.m_plate = Shell.Obj("Plate", dip.transform, new Vector3(-3, 1), typeof(UIEffect));
		// Each cookie copy is draggable and droppable on the bowl and carries syrup and slip
		// children.
		dip.m_cookiePrefab = FortuneCookie(typeof(SortLayerManager), typeof(BoxCollider2D), typeof(SpriteDrag), typeof(CollisionSpriteTool), typeof(BaseObject));
		Play(dip, 2.4f);

		// The step lays six cookie copies on the plate.
		Assert.Equal(6, dip.m_plate.transform.childCount);
		foreach (Transform cookie in dip.m_plate.transform)
		{
			SpriteRenderer syrup = cookie.GetComponent<FortuneCookie>().m_syrup.GetComponent<SpriteRenderer>();
			// The syrup starts fully transparent with sauce 3's image. A dip makes it opaque and
			// sends the cookie back to where it started.
			Assert.Equal(0, syrup.color.a);
			Assert.Equal(C + "cake/syrup/4.png", Url(syrup));
			Vector3 home = cookie.position;
			World.Drag(home, At(dip.m_bowl));
			World.Run(6.5f);
			Assert.Equal(1, syrup.color.a);
			Assert.Equal(home, cookie.position);
		}
		Assert.True(GoesOn(1.5f));
	}

	/// <summary>
	/// Builds the slip decoration step: a type list over the "cookie" package, an item list filled
	/// from the picked type, a pen list over "brush", and a slip holding a background, stickers and
	/// a 300 by 200 painter with pen size 20.
	/// </summary>
	static DecorateScripLayer Slip()
	{
		var dec = Begin<DecorateScripLayer>();
		dec.m_typeScrollView = List<TypeScrollViewController>("cookie");
		dec.m_decorateionScrollView = List<ScrollViewController>(null);
		dec.m_penScrollView = List<ScrollViewController>("brush");
		dec.m_banner = UI(Shell.Canvas.transform, "Banner", typeof(UIEffect));
		dec.m_starParticle = Shell.Obj("Star", dec.transform, Vector3.zero, typeof(Particle2DSystem));
		dec.m_scrip = Shell.Obj("Slip", dec.transform, new Vector3(0, 0.5f), typeof(SpriteRenderer), typeof(Scrip)).GetComponent<Scrip>();
		dec.m_scrip.m_bg = Shell.Sprite("Bg", dec.m_scrip.transform, new Vector3(0, 0.5f));
		// The starting background, which the reset check expects to see again.
		dec.m_scrip.m_bg.GetComponent<DynamicAsset>().url = C + "dec/scrip/0.png";
		dec.m_scrip.m_stickers = Shell.Obj("Stickers", dec.m_scrip.transform, new Vector3(0, 0.5f));
		dec.m_scrip.m_painter = Painter(dec.m_scrip, 300, 200, 20);
		// The paint area and slip area cover the same 3 by 2 box over the slip.
		dec.m_painCol = Shell.Box(Shell.Obj("PaintArea", dec.transform, new Vector3(0, 0.5f)), 3, 2);
		dec.m_shapCol = Shell.Box(Shell.Obj("SlipArea", dec.transform, new Vector3(0, 0.5f)), 3, 2);
		dec.m_capture = Shell.Obj("scrip", dec.transform, Vector3.zero, typeof(ScreenCaptureRect)).GetComponent<ScreenCaptureRect>();
		Play(dec, 0.5f);
		return dec;
	}

	[Fact]
	public void DecorateScripTakesABackgroundStickersPenAndEraserResetClearsAndNextGoesOn()
	{
		DecorateScripLayer dec = Slip();
		Transform stickers = dec.m_scrip.m_stickers.transform;
		// A tap on the slip before any sticker type is picked adds nothing.
		World.Tap(new Vector3(0.5f, 0.5f));
		Assert.Equal(0, stickers.childCount);
		// Type 0 lists backgrounds, so item 3 becomes background "3.png".
		Pick(dec.m_typeScrollView, 0);
		Pick(dec.m_decorateionScrollView, 3);
		Assert.Equal(C + "dec/scrip/3.png", Url(dec.m_scrip.m_bg.transform));
		Pick(dec.m_typeScrollView, 1);
		Pick(dec.m_decorateionScrollView, 2);
		// A tap on the slip places a sticker, while a tap far outside it places none, so exactly
		// one sticker results.
		World.Tap(new Vector3(0.5f, 0.5f));
		World.Tap(new Vector3(5, -3));
		Assert.Equal(C + "dec/sticker/2.png", Url(stickers.Cast<Transform>().Single()));

		// Pen 1 draws through the slip's centre in a mostly red, opaque ink.
		Pick(dec.m_penScrollView, 1);
		World.Drag(new Vector3(-1, 0.5f), new Vector3(1, 0.5f));
		Color ink = Pixel(dec.m_scrip.m_painter);
		Assert.True(ink.r > 0.5f && ink.g < 0.1f && ink.a == 1, ink.ToString());
		// Type 2 is the eraser; the same stroke clears the centre pixel to alpha 0.
		Pick(dec.m_typeScrollView, 2);
		World.Drag(new Vector3(-1, 0.5f), new Vector3(1, 0.5f));
		Assert.Equal(0, Pixel(dec.m_scrip.m_painter).a);

		// Type 3 asks for a reset. Confirming clears the stickers, refills the centre pixel to
		// alpha 1 and restores background 0.
		Pick(dec.m_typeScrollView, 3);
		World.Click(ConfirmPopUpController.Instance.curDialog.btnYES.gameObject);
		Headless.Frame();
		Assert.Equal(0, stickers.childCount);
		Assert.Equal(1, Pixel(dec.m_scrip.m_painter).a);
		Assert.Equal(C + "dec/scrip/0.png", Url(dec.m_scrip.m_bg.transform));
		World.Click(Shell.Button("Btn_Next"));
		// Next stores the slip capture under "scrip".
		Assert.True(GameDatas.Instance.m_captureDic.ContainsKey("scrip"));
		Assert.True(GoesOn(2));
	}

	[Fact]
	public void DecorateScripDrawsWithAPenPickedAfterTheEraser()
	{
		DecorateScripLayer dec = Slip();
		// Picking a pen after the eraser must draw again. The stroke lights the star particle and
		// shows Next.
		Pick(dec.m_typeScrollView, 2);
		Pick(dec.m_penScrollView, 1);
		World.Drag(new Vector3(-1, 0.5f), new Vector3(1, 0.5f));
		Assert.True(dec.m_starParticle.activeSelf);
		Assert.True(Shell.Button("Btn_Next").activeSelf);
	}

	[Fact]
	public void PositionScripPutsTheSlipIntoEachOfTheSixCookies()
	{
		var position = Begin<PositionScripLayer>();
		// The pile at (-3, -1) is both the slip's home and a container; it starts with 40 foods.
		position.m_plate = Shell.Obj("Pile", position.transform, new Vector3(-3, -1), typeof(Container), typeof(UIEffect));
		position.m_cookiePlate = Shell.Box(Shell.Obj("CookiePlate", position.transform, new Vector3(2.5f, 0)), 3, 4);
		position.m_cookiePrefab = FortuneCookie(typeof(SpriteDrag));
		position.m_scrip = Tool(position, "Slip", -3, -1, 0, position.m_cookiePlate);
		Play(position, 2.4f);

		Assert.Equal(40, Foods(position.m_plate).childCount);
		for (int i = 0; i < 6; i++)
		{
			// Each drag fills the next cookie's slip in child order. The slip then returns to the
			// pile's position.
			World.Drag(At(position.m_scrip), At(position.m_cookiePlate));
			World.Run(0.7f);
			Assert.True(position.m_cookiePlate.transform.GetChild(i).GetComponent<FortuneCookie>().m_scrip.activeSelf);
			Assert.Equal(At(position.m_plate), At(position.m_scrip));
		}
		Assert.True(GoesOn(1.5f));
	}

	[Fact]
	public void DecorateCookiePutsCandySprinklesAndFruitOnTheCookieResetClearsAndNextCapturesIt()
	{
		var dec = Begin<DecorateCookieLayer>();
		// Flavour 1 and sauce 4 select "cake/2" and "syrup/5" for the cookie shown.
		GameDatas.Instance.m_flavorIndex = 1;
		GameDatas.Instance.m_sauceIndex = 4;
		dec.m_typeScrollView = List<TypeScrollViewController>("common");
		dec.m_decorateionScrollView = List<ScrollViewController>(null);
		dec.m_banner = UI(Shell.Canvas.transform, "Banner", typeof(UIEffect));
		dec.m_cookie = Shell.Obj("Cookie", dec.transform, Vector3.zero, typeof(FortuneCookie)).GetComponent<FortuneCookie>();
		dec.m_cookie.m_cookie = Shell.Sprite("Cake", dec.m_cookie.transform, Vector3.zero);
		dec.m_cookie.m_syrup = Shell.Sprite("Syrup", dec.m_cookie.transform, Vector3.zero);
		dec.m_cookie.m_decoration = Shell.Obj("Decorations", dec.m_cookie.transform, Vector3.zero);
		dec.m_foodShapCol = Shell.Box(Shell.Obj("CookieArea", dec.transform, Vector3.zero), 2, 2);
		dec.m_capture = Shell.Obj("cookie", dec.transform, Vector3.zero, typeof(ScreenCaptureRect)).GetComponent<ScreenCaptureRect>();
		Play(dec, 0.2f);
		Transform pieces = dec.m_cookie.m_decoration.transform;
		Assert.Equal(C + "cake/2.png", Url(dec.m_cookie.m_cookie.transform));
		Assert.Equal(C + "cake/syrup/5.png", Url(dec.m_cookie.m_syrup.transform));

		Pick(dec.m_typeScrollView, 1);
		Pick(dec.m_decorateionScrollView, 4);
		// The first tap lands inside the 2 by 2 cookie area and the second outside it, so only one
		// sprinkle is placed.
		World.Tap(new Vector3(0.3f, 0.2f));
		World.Tap(new Vector3(5, -3));
		Assert.Equal(C + "dec/sprinkle/5.png", Url(pieces.Cast<Transform>().Single()));
		// After reset, a tap that would place a piece plus a 0.5 s wait still leaves no pieces.
		World.Click(Shell.Button("Btn_Reset"));
		World.Tap(new Vector3(0.3f, 0.2f));
		World.Run(0.5f);
		Assert.Equal(0, pieces.childCount);
		Pick(dec.m_typeScrollView, 0);
		Pick(dec.m_decorateionScrollView, 0);
		World.Tap(new Vector3(-0.3f, 0.2f));
		Assert.Equal(C + "dec/candy/1.png", Url(pieces.GetChild(0)));
		// Next stores the cookie capture under "cookie" and hides the decoration root before the
		// marker step shows.
		World.Click(Shell.Button("Btn_Next"));
		Assert.True(GameDatas.Instance.m_captureDic.ContainsKey("cookie"));
		Assert.True(GoesOn(2));
		Assert.False(pieces.gameObject.activeSelf);
	}

	[Fact]
	public void CookieEatShowsAFortuneAt80PercentEatsAgainThenShowsTheRecipeAndChooseScene()
	{
		var eat = Begin<CookieEatLayer>();
		eat.m_food = Shell.Obj("Cookie", eat.transform, Vector3.zero, typeof(EatUnit));
		var unit = eat.m_food.GetComponent<EatUnit>();
		// An erasing painter, 128 by 128 with pen size 40, stands for the cookie being bitten
		// away.
		RenderTexturePainter painter = Painter(eat.m_food.transform, 128, 128, 40);
		painter.isErase = true;
		unit.m_painterList = new List<RenderTexturePainter> { painter };
		unit.m_painterChecker = Shell.Obj("Checker", eat.m_food.transform, Vector3.zero, typeof(PaintCompleteChecker)).GetComponent<PaintCompleteChecker>();
		// Four fortune slips, all hidden, of which the step shows one.
		eat.m_scripList = Enumerable.Range(0, 4).Select(i => Off(Shell.Obj("Fortune" + i, eat.transform, new Vector3(0, 2)))).ToList();
		RecipeLayer recipe = Shell.Recipe();
		eat.m_recipy = recipe.gameObject;
		eat.m_tapEat = Off(Shell.Obj("TapToEat", eat.transform, new Vector3(0, -3), typeof(UIEffect)));
		Play(eat, 1.4f);
		Assert.True(eat.m_tapEat.activeSelf);

		// Taps up to 25 points of a 5 by 5 grid across the cookie, from -0.5 to 0.5 in steps of
		// 0.25, and stops once Eat Again shows. For example, tap 7 lands at (0, -0.25).
		Action Bites = () =>
		{
			for (int i = 0; i < 25 && !Shell.Button("Btn_EatAgain").activeSelf; i++)
			{
				World.Tap(new Vector3(-0.5f + 0.25f * (i % 5), -0.5f + 0.25f * (i / 5)));
			}
		};
		Bites();
		Assert.Single(eat.m_scripList.FindAll(card => card.activeSelf));
		// The bitten centre pixel is clear, and Eat Again restores it to opaque and hides the
		// button.
		Assert.Equal(0, Pixel(painter, 64, 64).a);
		World.Click(Shell.Button("Btn_EatAgain"));
		Assert.Equal(1, Pixel(painter, 64, 64).a);
		Assert.False(Shell.Button("Btn_EatAgain").activeSelf);
		Bites();
		Assert.True(Shell.Button("Btn_EatAgain").activeSelf);
		World.Run(0.5f);
		World.Click(Shell.Button("Btn_Next"));
		World.Run(1.2f);
		// Next brings the recipe to the origin. The recipe's own next button then loads
		// ChooseScene, the same scene name Play hands the controller.
		Assert.Equal(Vector3.zero, At(eat.m_recipy));
		World.Click(recipe.m_btnNext);
		World.Run(1.2f);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}
}
