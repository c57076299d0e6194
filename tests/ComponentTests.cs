/*
 * Builds each layer and component the way a scene would hold it, from plain GameObjects and the
 * Shell helpers. It drives them with taps, holds, clicks and drags through World and Headless,
 * checking transforms, DynamicAsset urls, callbacks, logged sounds and which layer ends active.
 * The Build helpers start with World.Fresh and then fill static fields (s_freeze, s_decorate,
 * s_machine, s_drink, and the next layer in s_after) that the facts and small helpers read, so a
 * fact must call its Build helper before touching them. xUnit runs the facts of one class one
 * after another, so these statics are not shared between running facts.
 */
using System.Linq;
using JALVETRO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// The drink layers and the components that no dish step reaches, each built as its caller holds it.
public class ComponentTests
{
	static GameObject Sprite(string name, Transform parent, Vector3 local)
	{
		// SetParent with worldPositionStays false makes the local position below relative to the
		// parent; a null parent leaves the sprite at the scene root.
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = local;
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	// A sprite the player touches: the scene wires its SpriteTouchEvent to the handler.
	static SpriteTouchEvent Touchable(GameObject go, UnityAction<GameObject> onClick, UnityAction<GameObject> onUp = null)
	{
		// The collider is added before Shell.Touch wires the touch events. Either listener may be
		// left out by passing null.
		go.AddComponent<BoxCollider2D>();
		SpriteTouchEvent touch = Shell.Touch(go);
		if (onClick != null) touch.onClick.AddListener(onClick);
		if (onUp != null) touch.onUp.AddListener(onUp);
		return touch;
	}

	// ---- FreezeWaterLayer with its Freezer ----

	static FreezeWaterLayer s_freeze;
	static Freezer s_freezer;
	static GameObject s_after;

	static void BuildFreeze()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		// The facts expect control to pass from this layer to NextLayer once the freezing
		// succeeds, leaving the freeze layer inactive.
		GameObject layer = Shell.Layer("FreezeWaterLayer");
		s_after = Shell.Layer("NextLayer");

		GameObject freezerGo = Sprite("Freezer", layer.transform, Vector3.zero);
		s_freezer = freezerGo.AddComponent<Freezer>();
		freezerGo.AddComponent<UIEffect>().disAppearAffterEffect = false;
		// The door is placed at local x -2; after the build run the first fact finds it open at
		// local y 3.
		s_freezer.m_door = Sprite("Door", freezerGo.transform, new Vector3(-2, 0, 0));
		s_freezer.m_switch = Sprite("Switch", freezerGo.transform, new Vector3(3, -3, 0));
		s_freezer.m_switch.AddComponent<DynamicAsset>();
		s_freezer.m_glass = Sprite("Glass", freezerGo.transform, Vector3.zero);
		s_freezer.m_glass2 = Sprite("Glass2", freezerGo.transform, Vector3.zero);
		s_freezer.m_badIce = Sprite("BadIce", freezerGo.transform, Vector3.zero);
		// The door reacts on pointer up, the switch on click.
		Touchable(s_freezer.m_door, null, go => s_freezer.OnDoorMoveEnd());
		Touchable(s_freezer.m_switch, go => s_freezer.OnSwitchClick());

		GameObject model = Sprite("Model", layer.transform, new Vector3(-2, -1, 0));
		model.AddComponent<DynamicAsset>();
		model.AddComponent<Container>();
		model.AddComponent<UIEffect>().disAppearAffterEffect = false;

		s_freeze = layer.AddComponent<FreezeWaterLayer>();
		s_freeze.m_freezer = freezerGo;
		s_freeze.m_model = model;
		s_freeze.m_progress = Shell.Progress();
		Shell.Controller<BasePageManager>("ChooseScene", layer, s_after);
		// 1.2 s lets the opening effects finish, after which the mould holds 4 food pieces.
		World.Run(1.2f);
	}

	/// <summary>
	/// The food pieces are the children of the Container's foodRoot.
	/// </summary>
	static Transform Foods(GameObject container) { return container.GetComponent<Container>().foodRoot.transform; }

	// Tap the open door shut, then switch the freezer on.
	static void CloseAndSwitchOn()
	{
		// Tapping the open door closes it, and 0.7 s lets it reach local y 0 before the switch is
		// tapped.
		World.Tap(s_freezer.m_door.transform.position);
		World.Run(0.7f);
		World.Tap(s_freezer.m_switch.transform.position);
	}

	[Fact]
	public void FreezerClosedSwitchedOnAndOffInTimeFreezesTheWaterAndGoesOn()
	{
		BuildFreeze();
		Assert.Equal(4, Foods(s_freeze.m_model).childCount);
		Assert.Equal(3f, s_freezer.m_door.transform.localPosition.y, 3);

		CloseAndSwitchOn();
		Assert.Equal(0f, s_freezer.m_door.transform.localPosition.y, 3);
		Assert.True(World.Logged("Play: freezer_running (loop)"));
		// 7.5 s after switching on, the ding is logged and all 4 pieces show ice urls. Switching
		// off now counts as in time and logs well_done. Three seconds later NextLayer is active,
		// the freeze layer is inactive and the door is back at y 3. The extra 10 s show that no
		// alarm sounds once the freezer is off.
		World.Run(7.5f);
		Assert.True(World.Logged("Play: ding"));
		Assert.Equal(4, Foods(s_freeze.m_model).childCount);
		Assert.All(Foods(s_freeze.m_model).GetComponentsInChildren<DynamicAsset>(), d => Assert.Contains("/ice", d.url));

		World.Tap(s_freezer.m_switch.transform.position);
		Assert.True(World.Logged("Play: well_done"));
		World.Run(3f);
		Assert.True(s_after.activeSelf);
		Assert.False(s_freeze.gameObject.activeSelf);
		Assert.Equal(3f, s_freezer.m_door.transform.localPosition.y, 3);
		World.Run(10f);
		Assert.False(World.Logged("Play: alarm_warning"));
	}

	[Fact]
	public void FreezerLeftOnTooLongRuinsTheIceAndRefillsTheMouldForAnotherTry()
	{
		BuildFreeze();
		CloseAndSwitchOn();
		// Left on 4 s past the 7.5 s freeze, the alarm loops, and switching off then gives no
		// well_done. After 6.5 s the layer has reset instead of moving on: the 4 pieces are water
		// again, the bad ice is fully transparent, the switch shows ice_on and the door is open. A
		// second close-and-switch-on then starts the running sound a second time.
		World.Run(7.5f + 4f);
		Assert.True(World.Logged("Play: alarm_warning (loop)"));
		World.Tap(s_freezer.m_switch.transform.position);
		Assert.False(World.Logged("Play: well_done"));

		World.Run(6.5f);
		Assert.False(s_after.activeSelf);
		Assert.Equal(4, Foods(s_freeze.m_model).childCount);
		Assert.All(Foods(s_freeze.m_model).GetComponentsInChildren<DynamicAsset>(), d => Assert.Contains("/water", d.url));
		Assert.Equal(0f, s_freezer.m_badIce.GetComponent<SpriteRenderer>().color.a);
		Assert.Equal("tool/freezer/ice_on.png", s_freezer.m_switch.GetComponent<DynamicAsset>().url);
		Assert.Equal(3f, s_freezer.m_door.transform.localPosition.y, 3);

		CloseAndSwitchOn();
		Assert.Equal(2, World.Count("Play: freezer_running"));
	}

	// ---- DecorateBaseLayer with Drink, TypeScrollViewController and ScrollViewController ----

	// A list cell as the scroll views' item prefab holds it.
	static GameObject Cell()
	{
		// Each cell gets a Bg and a Btn child, each with an Image and a DynamicAsset; they are
		// found by name afterwards so ItemCell's fields point at them.
		GameObject cell = Shell.UIObject("Cell", null);
		ItemCell item = cell.AddComponent<ItemCell>();
		foreach (string part in new[] { "Bg", "Btn" })
		{
			GameObject go = Shell.UIObject(part, cell.transform, typeof(Image), typeof(DynamicAsset));
		}
		item.m_Bg = cell.transform.Find("Bg").gameObject;
		item.m_Btn = cell.transform.Find("Btn").gameObject;
		return cell;
	}

	static GameObject List<T>(string name, Transform parent, GameObject prefab) where T : MonoBehaviour
	{
		GameObject list = Shell.UIObject(name, parent);
		// Built and returned inactive, so all the controller's fields are set before any of its
		// enable-time code runs. The ScrollRect scrolls only horizontally, and Content lays out
		// cells with a GridLayoutGroup.
		list.AddComponent<ScrollRect>().vertical = false;
		GameObject content = Shell.UIObject("Content", list.transform, typeof(GridLayoutGroup));
		list.AddComponent<UIEffect>();
		list.SetActive(false);
		T view = list.AddComponent<T>();
		var types = view as TypeScrollViewController;
		// The type list loads the "common" types on its own. The item list has m_autoLoad off, and
		// in the facts it fills once a type is picked.
		if (types != null) { types.m_content = content; types.m_itemPrefab = prefab; types.m_decType = "common"; types.m_autoLoad = true; }
		var items = view as ScrollViewController;
		if (items != null) { items.m_content = content; items.m_itemPrefab = prefab; items.m_autoLoad = false; }
		return list;
	}

	static DecorateBaseLayer s_decorate;

	// The drink scene's decoration table: spoons beside the common decorations, and the cups.
	static void DrinkTable()
	{
		// The config stays inactive while its default arrays are extended by concatenation, so the
		// added spoon type and the spoon and cup entries are in place when it becomes active.
		var config = new GameObject("DecorationConfig");
		config.SetActive(false);
		DecorationConfig table = config.AddComponent<DecorationConfig>();
		table.m_commonTypeStr = table.m_commonTypeStr.Concat(new[] { "spoon,btn_spoon" }).ToArray();
		table.m_decorationsStr = table.m_decorationsStr.Concat(new[] { "spoon,1,6,6", "cup,1,6,3" }).ToArray();
		config.SetActive(true);
	}

	static void BuildDecorate()
	{
		World.Fresh();
		DrinkTable();
		Shell.Build("ChooseScene");
		GameObject layer = Shell.Layer("DecorateBaseLayer");
		s_after = Shell.Layer("NextLayer");
		// One Cell serves as the item prefab for both lists.
		GameObject prefab = Cell();

		GameObject drink = new GameObject("Drink");
		Drink food = drink.AddComponent<Drink>();
		// The cup's images come from m_cupPath. The first fact expects "cup/cup1.png" for the body
		// and, with m_cupFrontSuf "_f", "cup/cup1_f.png" for the front.
		food.m_cup = Sprite("Cup", drink.transform, Vector3.zero).AddComponent<UICup>();
		food.m_cup.m_cupPath = "cup/cup";
		food.m_cup.m_body = Sprite("Body", food.m_cup.transform, Vector3.zero);
		food.m_cup.m_body.AddComponent<DynamicAsset>();
		food.m_cup.m_bodyFront = Sprite("Front", food.m_cup.transform, Vector3.zero);
		food.m_cup.m_bodyFront.AddComponent<DynamicAsset>();
		food.m_cup.m_cupFrontSuf = "_f";
		food.m_juice = Sprite("Juice", drink.transform, Vector3.zero);
		food.m_top = Sprite("Top", drink.transform, Vector3.zero);
		// Shape is an empty child scaled 3 by 4 and handed over as m_foodShapCol. The facts place
		// decorations at (0.5, 1) and (0, 0), while a tap at (6, 3) misses.
		GameObject shape = new GameObject("Shape");
		shape.transform.SetParent(drink.transform, false);
		shape.transform.localScale = new Vector3(3, 4, 1);

		GameObject spoon = Sprite("Spoon", layer.transform, new Vector3(3, 0, 0));
		spoon.AddComponent<DynamicAsset>();
		spoon.AddComponent<SpriteDrag>();
		spoon.AddComponent<UIEffect>();
		var decorations = new GameObject("Decorations");
		decorations.transform.SetParent(layer.transform, false);
		// The capture object is named "drink", the key under which the Next step's capture is
		// found in GameDatas.m_captureDic. Its corners span 4 by 5 world units around the origin.
		var capture = new GameObject("drink").AddComponent<ScreenCaptureRect>();
		capture.m_leftTop = new Vector3(-2, 2.5f, 0);
		capture.m_rightBottom = new Vector3(2, -2.5f, 0);

		s_decorate = layer.AddComponent<DecorateBaseLayer>();
		s_decorate.m_typeScrollView = List<TypeScrollViewController>("Types", Shell.Canvas.transform, prefab);
		s_decorate.m_decorateionScrollView = List<ScrollViewController>("Items", Shell.Canvas.transform, prefab);
		s_decorate.m_banner = Shell.UIObject("Banner", Shell.Canvas.transform, typeof(UIEffect));
		s_decorate.m_food = drink;
		s_decorate.m_foodShapCol = shape;
		s_decorate.m_spoon = spoon;
		s_decorate.m_decorations = decorations.transform;
		s_decorate.m_capture = capture;
		Shell.Controller<BasePageManager>("ChooseScene", layer, s_after);
		// 1 s lets the layer's entry finish, by which time the Next button is expected to show.
		World.Run(1f);
	}

	static void Pick(GameObject list, int index)
	{
		// Clicks the index-th cell of the list's Content and gives the lists 0.6 s to react.
		World.Click(list.transform.Find("Content").GetChild(index).gameObject);
		World.Run(0.6f);
	}

	/// <summary>
	/// Pieces placed on the drink become children of m_decorations in the order they were placed.
	/// </summary>
	static Transform Placed(int index) { return s_decorate.m_decorations.GetChild(index); }

	[Fact]
	public void DecoratingTheDrinkPlacesPiecesPicksASpoonResetsAndCapturesOnNext()
	{
		BuildDecorate();
		Assert.True(Shell.Button(GameUIManager.sNext).activeSelf);
		UICup cup = s_decorate.m_food.GetComponent<Drink>().m_cup;
		Assert.Equal("cup/cup1.png", cup.m_body.GetComponent<DynamicAsset>().url);
		Assert.Equal("cup/cup1_f.png", cup.m_bodyFront.GetComponent<DynamicAsset>().url);

		// Type 0 lists 12 items from decoration/candy. Item index 2 places "3.png", so image
		// numbers are the index plus one, and the piece lands at the tap point. Placing it shows
		// the Reset button.
		Pick(s_decorate.m_typeScrollView, 0);
		Assert.Equal(12, s_decorate.m_decorateionScrollView.transform.Find("Content").childCount);
		Pick(s_decorate.m_decorateionScrollView, 2);
		World.Tap(new Vector3(0.5f, 1f, 0));
		Assert.Equal(1, s_decorate.m_decorations.childCount);
		Assert.Equal("decoration/candy/3.png", Placed(0).GetComponent<DynamicAsset>().url);
		Assert.Equal(new Vector3(0.5f, 1f, 0), Placed(0).position);
		Assert.True(Shell.Button(GameUIManager.sReset).activeSelf);

		// Type 3 is the spoon list. Item 4 sets m_spoonIndex to 4 and the spoon image to "5.png",
		// and a tap afterwards places nothing, so the count stays at 1.
		Pick(s_decorate.m_typeScrollView, 3);
		Pick(s_decorate.m_decorateionScrollView, 4);
		Assert.Equal(4, GameDatas.Instance.m_spoonIndex);
		Assert.Equal("decoration/spoon/5.png", s_decorate.m_spoon.GetComponent<DynamicAsset>().url);
		World.Tap(new Vector3(0, 0, 0));
		Assert.Equal(1, s_decorate.m_decorations.childCount);

		// Reset removes every placed piece, sets m_spoonIndex back to -1 and clears the spoon
		// sprite.
		World.Click(Shell.Button(GameUIManager.sReset));
		World.Run(0.6f);
		Assert.Equal(0, s_decorate.m_decorations.childCount);
		Assert.Equal(-1, GameDatas.Instance.m_spoonIndex);
		Assert.Null(s_decorate.m_spoon.GetComponent<SpriteRenderer>().sprite);

		// Next at once stores a 300-pixel-wide capture under "drink"; after 1 s control has passed
		// to NextLayer.
		World.Click(Shell.Button(GameUIManager.sNext));
		Assert.Equal(300, GameDatas.Instance.m_captureDic["drink"].width);
		World.Run(1f);
		Assert.True(s_after.activeSelf);
		Assert.False(s_decorate.gameObject.activeSelf);
	}

	[Fact]
	public void DecoratingPlacesNothingUntilAnItemIsPickedAndDropsAMissOffTheDrink()
	{
		BuildDecorate();
		// A tap before any type is picked, and one after picking a type but no item, place
		// nothing.
		World.Tap(Vector3.zero);
		Pick(s_decorate.m_typeScrollView, 0);
		World.Tap(Vector3.zero);
		Assert.Equal(0, s_decorate.m_decorations.childCount);
		Assert.Null(s_decorate.transform.Find("candy"));

		Pick(s_decorate.m_decorateionScrollView, 0);
		// A tap at (6, 3) misses the drink. Nothing is placed, but a "candy" object appears under
		// the layer and is gone within 2.1 s.
		World.Tap(new Vector3(6, 3, 0));
		Assert.Equal(0, s_decorate.m_decorations.childCount);
		Assert.NotNull(s_decorate.transform.Find("candy"));
		World.Run(2.1f);
		Assert.Null(s_decorate.transform.Find("candy"));
	}

	[Fact]
	public void SprinklesFiveToSevenNineAndTenScatterTwoExtraPieces()
	{
		BuildDecorate();
		// Type 1 is sprinkles. Item index 5 places three pieces from one tap: "6.png" and its "_1"
		// and "_2" companions. Item index 8 is not among the scattering indices 5 to 7, 9 and 10,
		// so its tap adds one piece, giving 4.
		Pick(s_decorate.m_typeScrollView, 1);
		Pick(s_decorate.m_decorateionScrollView, 5);
		World.Tap(Vector3.zero);
		Assert.Equal(new[] { "decoration/sprinkle/6.png", "decoration/sprinkle/6_1.png", "decoration/sprinkle/6_2.png" },
			Enumerable.Range(0, 3).Select(i => Placed(i).GetComponent<DynamicAsset>().url));
		Pick(s_decorate.m_decorateionScrollView, 8);
		World.Tap(Vector3.zero);
		Assert.Equal(4, s_decorate.m_decorations.childCount);
	}

	[Fact]
	public void WithFadingATypeTappedAgainIsLetGoAndATapChoosesItAgain()
	{
		BuildDecorate();
		// With m_allowFade on, picking type 3 shows its 6 items. Picking it again lets it go and
		// the item list holds 12, and a third pick shows the 6 again.
		s_decorate.m_typeScrollView.GetComponent<TypeScrollViewController>().m_allowFade = true;
		Transform items = s_decorate.m_decorateionScrollView.transform.Find("Content");
		Pick(s_decorate.m_typeScrollView, 3);
		Assert.Equal(6, items.childCount);
		Pick(s_decorate.m_typeScrollView, 3);
		Assert.Equal(12, items.childCount);
		Pick(s_decorate.m_typeScrollView, 3);
		Assert.Equal(6, items.childCount);
	}

	// ---- JuiceMachine pouring into a Drink, and the Drink drunk ----

	// The pointer held down on a world position for a while, then lifted.
	static void Hold(Vector3 world, float seconds)
	{
		// The pointer is pressed and held at the screen point of a world position for the given
		// time; the last frame lets the release be handled.
		Headless.SetPointer(World.Screen(world), true);
		World.Run(seconds);
		Headless.SetPointer(World.Screen(world), false);
		Headless.Frame();
	}

	static JuiceMachine s_machine;
	static Drink s_drink;
	/// <summary>
	/// Counts of onAddJuiceFinish and onDrinkJuiceFinish calls, reset to zero by BuildJuice.
	/// </summary>
	static int s_full, s_drunk;
	/// <summary>
	/// Handle is where the handle button lands: the machine at (-4, 0) plus the handle's local (2,
	/// 3) gives (-2, 3). CupPos is where the drink stands.
	/// </summary>
	static readonly Vector3 Handle = new Vector3(-2, 3, 0), CupPos = new Vector3(3, 0, 0);

	// What the pouring and drinking steps hold: the machine, two flavour buttons, and the drink.
	static void BuildJuice()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		GameObject machineGo = Sprite("JuiceMachine", null, new Vector3(-4, 0, 0));
		JuiceMachine machine = s_machine = machineGo.AddComponent<JuiceMachine>();
		machine.m_pathPre = "juice/";
		machine.m_juice = Sprite("Juice", machineGo.transform, Vector3.zero);
		machine.m_juice.AddComponent<DynamicAsset>();
		machine.m_Tag = Sprite("Tag", machineGo.transform, new Vector3(0, 2, 0));
		machine.m_Tag.AddComponent<DynamicAsset>();
		machine.m_newButton = Sprite("New", machineGo.transform, new Vector3(0, -3, 0));
		machine.m_particle = new GameObject("Particle");
		machine.m_particle.AddComponent<Particle2DSystem>().sortingOrder = 5;
		machine.m_handleButton = Sprite("Handle", machineGo.transform, new Vector3(2, 3, 0));
		// Pressing the handle calls OnHandleDown and lifting it calls OnHandleUp; the machine
		// passes these on through the OnJuiceHandleDown and OnJuiceHandleUp set below.
		Touchable(machine.m_handleButton, null, go => machine.OnHandleUp()).onDown.AddListener(go => machine.OnHandleDown());

		GameObject drinkGo = new GameObject("Drink");
		drinkGo.transform.position = CupPos;
		Drink drink = s_drink = drinkGo.AddComponent<Drink>();
		drink.m_pathPre = "juice/";
		drink.m_minY = -2;
		drink.m_drainV = 0.1f;
		drink.m_juice = new GameObject("JuiceLayers");
		drink.m_juice.transform.SetParent(drinkGo.transform, false);
		drink.m_top = new GameObject("Top");
		drink.m_top.transform.SetParent(drinkGo.transform, false);
		// ice0 is looked up by name later: drinking shrinks it, and DrinkAgain restores it to
		// scale one.
		Sprite("ice0", drinkGo.transform, Vector3.zero);
		drink.m_pathStrawPre = "";
		drink.m_straw = Sprite("Straw", drinkGo.transform, new Vector3(0, 2, 0));
		drink.m_straw.AddComponent<DynamicAsset>();
		drink.m_straw.AddComponent<BoxCollider2D>();
		Touchable(Sprite("Cup", drinkGo.transform, Vector3.zero), null, go => drink.StopDrink()).onDown.AddListener(go => drink.DoDrink());
		s_full = s_drunk = 0;
		drink.onAddJuiceFinish = () => s_full++;
		// A finished drink stops drinking right away, so onDrinkJuiceFinish is counted once per
		// emptying.
		drink.onDrinkJuiceFinish = () => { s_drunk++; drink.StopDrink(); };
		// Pressing the handle starts the machine's pour and adds juice of its current flavorIndex
		// to the drink; lifting it stops the adding.
		machine.OnJuiceHandleDown = go => { machine.DoStartAddJuice(); drink.AddJuice(machine.flavorIndex); };
		machine.OnJuiceHandleUp = go => drink.StopAddJuice();
		// Flavour buttons sit at x -7, y 2 and 0, with straw buttons below at y -2 and -4. Copying
		// i into flavor gives each lambda its own index instead of the loop variable's last value.
		for (int i = 0; i < 2; i++)
		{
			int flavor = i;
			Touchable(Sprite("Flavor" + i, null, new Vector3(-7, 2 - 2 * i, 0)), go => machine.UpdateFlavor(flavor));
			Touchable(Sprite("Straw" + i, null, new Vector3(-7, -2 - 2 * i, 0)), go => drink.UpdateStraw(flavor, true));
		}
		World.Run(0.1f);
	}

	static Transform Layer(string name) { return s_drink.m_juice.transform.Find(name); }

	[Fact]
	public void TheChosenFlavoursFillTheCupLayerByLayerAndAreDrunkDownAgain()
	{
		BuildJuice();
		// Flavour 0's tag reads "flavor1.png". A 1 s pour starts the back layer with "juice1.png"
		// near local y -1, adds a PourJuice(Clone) particle system using the milkshake1 texture,
		// and loops the pouring sound.
		World.Tap(new Vector3(-7, 2, 0));
		Assert.Equal("juice/flavor1.png", s_machine.m_Tag.GetComponent<DynamicAsset>().url);
		Hold(Handle, 1f);
		Assert.Equal("juice/juice1.png", Layer("back").GetComponent<DynamicAsset>().url);
		Assert.InRange(Layer("back").localPosition.y, -1.2f, -0.8f);
		Assert.Equal("milkshake1", GameObject.Find("/PourJuice(Clone)").GetComponent<Particle2DSystem>().configValues.texture.name);
		Assert.True(World.Logged("Play: pouring_juice (loop)"));

		// Switching to flavour 1 and pouring for 1.5 s more fills the cup once. The back layer now
		// sits at y 0 with "juice2.png", and the first flavour stays below as "juice1" with the
		// "_h" image near y -1.
		World.Tap(new Vector3(-7, 0, 0));
		Hold(Handle, 1.5f);
		Assert.Equal(1, s_full);
		Assert.Equal(0f, Layer("back").localPosition.y);
		Assert.Equal("juice/juice2.png", Layer("back").GetComponent<DynamicAsset>().url);
		Assert.Equal("juice/juice1_h.png", Layer("juice1").GetComponent<DynamicAsset>().url);
		Assert.InRange(Layer("juice1").localPosition.y, -1.2f, -0.8f);

		// With drinking on, a 7 s hold empties the cup once and lowers the juice to m_minY, -2.
		s_drink.drinkEnable = true;
		Hold(CupPos, 7f);
		Assert.Equal(1, s_drunk);
		Assert.InRange(s_drink.m_juice.transform.localPosition.y, -2.05f, -1.95f);
		Assert.True(World.Logged("Play: drink (loop)"));
	}

	[Fact]
	public void TheSameFlavourKeepsFillingOneLayerAndTheCupIsDrunkOnlyOnceDrinkingIsOn()
	{
		BuildJuice();
		World.Tap(new Vector3(-7, 2, 0));
		// A 0.5 s pour lowers the machine's juice level, which stays put after release. A second
		// pour of the same flavour keeps filling the one layer instead of adding another.
		Hold(Handle, 0.5f);
		float drained = s_machine.m_juice.transform.localPosition.y;
		Assert.True(drained < -0.02f);
		World.Run(0.5f);
		Assert.Equal(drained, s_machine.m_juice.transform.localPosition.y);
		Hold(Handle, 0.5f);
		Assert.Equal(1, s_drink.m_juice.transform.childCount);
		Assert.InRange(Layer("back").localPosition.y, -1.2f, -0.8f);

		// Holding the cup while drinkEnable is off drinks nothing. Once it is on, the juice falls
		// and ice0 shrinks, and DrinkAgain brings the level back to 0 and restores ice0.
		Hold(CupPos, 1f);
		Assert.Equal(0f, s_drink.m_juice.transform.localPosition.y);
		s_drink.drinkEnable = true;
		Hold(CupPos, 1f);
		Assert.True(s_drink.m_juice.transform.localPosition.y < -0.2f);
		Assert.True(s_drink.transform.Find("ice0").localScale.x < 1);
		// The drinking step's drink-again button.
		Shell.UI.onClick += go => { if (go.name == GameUIManager.sDrinkAgain) s_drink.DrinkAgain(); };
		Shell.UI.ShowButton(GameUIManager.sDrinkAgain);
		World.Click(Shell.Button(GameUIManager.sDrinkAgain));
		Assert.Equal(0f, s_drink.m_juice.transform.localPosition.y);
		Assert.Equal(Vector3.one, s_drink.transform.Find("ice0").localScale);
	}

	[Fact]
	public void ASecondStrawTakesThePlaceOfTheFirstWhichFliesOff()
	{
		BuildJuice();
		// The straw buttons give "straw1.png" and then "straw2.png"; the second choice moves the
		// first straw's image onto a "temp" child of the drink.
		World.Tap(new Vector3(-7, -2, 0));
		Assert.Equal("juice/straw1.png", s_drink.m_straw.GetComponent<DynamicAsset>().url);
		World.Tap(new Vector3(-7, -4, 0));
		Assert.Equal("juice/straw2.png", s_drink.m_straw.GetComponent<DynamicAsset>().url);
		Assert.Equal("juice/straw1.png", s_drink.transform.Find("temp").GetComponent<DynamicAsset>().url);
	}

	// ---- CupScrollView ----

	[Fact]
	public void TheCupListSendsALockedCupToTheShopAndReportsAFreeOne()
	{
		World.Fresh();
		DrinkTable();
		Shell.Build("ChooseScene");
		// The cup prefab: a UICup whose body is touched.
		GameObject prefab = new GameObject("Cup");
		// The prefab is placed at (50, 50), away from every tap below.
		prefab.transform.position = new Vector3(50, 50, 0);
		prefab.AddComponent<BaseObject>();
		UICup cup = prefab.AddComponent<UICup>();
		cup.m_cupPath = "cup/cup";
		cup.m_body = Sprite("Body", prefab.transform, Vector3.zero);
		cup.m_body.AddComponent<DynamicAsset>();
		// A touch on a cup's body finds its UICup among the parents and calls OnCupClick.
		Touchable(cup.m_body, go => go.GetComponentInParent<UICup>().OnCupClick());

		GameObject list = Shell.UIObject("Cups", Shell.Canvas.transform);
		// The list stays inactive until every field is set. The cells are 200 by 200 and m_scale
		// is 100.
		list.SetActive(false);
		list.AddComponent<ScrollRect>().vertical = false;
		GameObject content = Shell.UIObject("Content", list.transform);
		content.AddComponent<GridLayoutGroup>().cellSize = new Vector2(200, 200);
		list.AddComponent<RewardManager>();
		CupScrollView view = list.AddComponent<CupScrollView>();
		view.m_content = content;
		view.m_itemPrefab = prefab;
		view.m_decType = "cup";
		view.m_scale = 100;
		int picked = -1;
		view.onCupClick += (go, index) => picked = index;
		list.SetActive(true);
		World.Run(0.2f);

		// Six cups are listed, and the fifth shows "cup5.png". The tap at (3, 0.2) hits a locked
		// cup and opens a MiniShopLayer without reporting a pick, while the tap at (-3, 0.2)
		// reports index 1.
		Assert.Equal(6, content.transform.childCount);
		Assert.Equal("cup/cup5.png", content.transform.GetChild(4).GetComponentInChildren<DynamicAsset>().url);
		World.Tap(new Vector3(3, 0.2f, 0));
		Assert.Equal(-1, picked);
		Assert.NotNull(Shell.Canvas.GetComponentInChildren<MiniShopLayer>());
		World.Tap(new Vector3(-3, 0.2f, 0));
		Assert.Equal(1, picked);
	}

	// ---- UGUIDragScroll on a list item ----

	static GameObject DragItem(Transform parent)
	{
		// A list item that can be dragged, carrying UGUIDragScroll alongside UGUIDrag.
		GameObject item = Shell.UIObject("Item", parent, typeof(Image), typeof(UGUIDrag), typeof(UGUIDragScroll));
		return item;
	}

	[Fact]
	public void AnItemDraggedAcrossAHorizontalListMovesAndADragAlongItScrollsTheList()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		GameObject list = Shell.UIObject("List", Shell.Canvas.transform);
		ScrollRect scroll = list.AddComponent<ScrollRect>();
		scroll.vertical = false;
		var content = (RectTransform)Shell.UIObject("Content", list.transform).transform;
		scroll.content = content;
		GameObject item = DragItem(content);
		Headless.Frame();

		Vector3 start = item.transform.position;
		// A drag across the horizontal-only list moves the item itself by 2 units and leaves the
		// content still. A drag along the list scrolls the content instead: -3 units become -300
		// canvas units, and the item keeps local x 0.
		World.DragUI(item, start + new Vector3(0, 2, 0));
		Assert.Equal(2f, item.transform.position.y - start.y, 3);
		Assert.Equal(Vector2.zero, content.anchoredPosition);

		World.DragUI(item, item.transform.position + new Vector3(-3, 0, 0));
		Assert.Equal(-300f, content.anchoredPosition.x, 0);
		Assert.Equal(0f, item.transform.localPosition.x, 2);
	}

	[Fact]
	public void AVerticalItemListStacksItsItemsDownTheContentAndADragAlongItScrollsTheList()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		GameObject list = Shell.UIObject("List", Shell.Canvas.transform);
		// The list stays inactive while the controller is set up; the controller lays out the
		// candy items from the prefab in 150-unit cells with 10 units of spacing.
		list.SetActive(false);
		ScrollRect scroll = list.AddComponent<ScrollRect>();
		scroll.horizontal = false;
		var content = (RectTransform)Shell.UIObject("Content", list.transform).transform;
		content.pivot = new Vector2(0, 1);
		scroll.content = content;
		var view = list.AddComponent<DragItemScrollViewController>();
		view.m_prefab = DragItem(Shell.Prefabs());
		foreach (System.Type t in new[] { typeof(DynamicAsset), typeof(BaseObject), typeof(DragTool) }) view.m_prefab.AddComponent(t);
		view.m_actionTarget = new GameObject("Target");
		view.m_cellSize = new Vector2(150, 150);
		view.m_spacing = new Vector2(10, 10);
		view.m_content = content.gameObject;
		view.m_decType = "candy";
		view.m_autoLoad = true;
		list.SetActive(true);
		// 6.5 s lets the 12 items load. Stacked at 150 + 10 = 160 units each, they make the
		// content 12 × 160 = 1920 high, and every item lies inside it.
		World.Run(6.5f);

		Assert.Equal(12 * 160f, content.rect.height);
		Rect area = content.rect;
		Assert.All(view.GetItemList(), item =>
		{
			Assert.InRange(item.transform.localPosition.x, area.xMin, area.xMax);
			Assert.InRange(item.transform.localPosition.y, area.yMin, area.yMax);
		});

		GameObject first = view.GetItem(0);
		Vector3 slot = first.transform.localPosition, from = first.transform.position;
		float top = content.anchoredPosition.y;
		// The drag goes 3 units down and then to (1.5, -3.2) from the start. The list scrolls by
		// the vertical -3.2 units, which is -320 canvas units, and the item returns to its slot.
		World.DragUI(first, from + new Vector3(0, -3, 0), from + new Vector3(1.5f, -3.2f, 0));
		Assert.Equal(slot, first.transform.localPosition);
		Assert.Equal(-320f, content.anchoredPosition.y - top, 0);
	}

	[Fact]
	public void AVerticalPageViewTurnsThePageOnADragAlongItAndSnapsBackAfterAnItemDrag()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		GameObject pages = Shell.UIObject("Pages", Shell.Canvas.transform);
		((RectTransform)pages.transform).sizeDelta = new Vector2(400, 300);
		PageView view = pages.AddComponent<PageView>();
		view.horizontal = false;
		view.vertical = true;
		view.content = (RectTransform)Shell.UIObject("Content", pages.transform).transform;
		for (int i = 0; i < 3; i++) Shell.UIObject("Page" + i, view.content);
		// The item sits on the first page.
		GameObject item = DragItem(view.content.GetChild(0));
		Headless.Frame();

		// A sideways drag, across the vertical view, moves the item to x 2 and leaves the view on
		// page 0 with its content unmoved.
		World.DragUI(item, new Vector3(2, 0.5f, 0));
		Vector3 dropped = item.transform.position;
		Assert.Equal(2f, dropped.x, 3);
		World.Run(0.4f);
		Assert.Equal(0, view.currentPage);
		Assert.Equal(Vector2.zero, view.content.anchoredPosition);

		Vector3 slot = item.transform.localPosition;
		// An upward drag of 2.6 and then 2.9 units turns to page 1 within 0.4 s with the content
		// at y 300, and the item returns to its slot.
		World.DragUI(item, dropped + new Vector3(0, 2.6f, 0), dropped + new Vector3(-1.5f, 2.9f, 0));
		Assert.Equal(slot, item.transform.localPosition);
		World.Run(0.4f);
		Assert.Equal(1, view.currentPage);
		Assert.Equal(300f, view.content.anchoredPosition.y, 1);
	}
}
