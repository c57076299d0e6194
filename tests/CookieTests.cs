using System;
using JALVETRO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The fortune cookie scene: CookieScene on /GameLayer with the step under test first and a marker
// step after it, each step's objects built as the scene holds them.
public class CookieTests
{
	static GameObject s_next;

	static T Begin<T>() where T : BaseLayer
	{
		World.Fresh();
		Shell.Build("CookieScene");
		GameObject layer = Shell.Layer(typeof(T).Name);
		s_next = Shell.Layer("NextStep");
		return layer.AddComponent<T>();
	}

	// CookieScene shows the step once its preloads have answered.
	static void Play(BaseLayer layer)
	{
		Shell.Controller<CookieScene>("ChooseScene", layer.gameObject, s_next);
		World.Run(0.2f);
		Assert.True(layer.gameObject.activeSelf);
	}

	static bool GoesOn(float seconds) { return Headless.RunUntil(() => s_next.activeSelf, seconds); }

	static GameObject Go(Component parent, string name, float x, float y, params Type[] types)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.transform.position = new Vector3(x, y, 0);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	static GameObject Sprite(Component parent, string name, float x, float y, params Type[] more)
	{
		GameObject go = Go(parent, name, x, y, typeof(SpriteRenderer), typeof(DynamicAsset));
		foreach (Type t in more) go.AddComponent(t);
		return go;
	}

	// A sprite the player drags onto target's colliders.
	static GameObject Tool(Component parent, string name, float x, float y, int tag, GameObject target, bool isMove = false)
	{
		GameObject go = Sprite(parent, name, x, y, typeof(BoxCollider2D), typeof(SpriteDrag), typeof(CollisionSpriteTool),
			typeof(BaseObject), typeof(SortLayerManager), typeof(UIEffect));
		go.GetComponent<BaseObject>().tag = tag;
		go.GetComponent<CollisionSpriteTool>().collidersContainer = target != null ? target.transform : null;
		go.GetComponent<CollisionSpriteTool>().isMove = isMove;
		return go;
	}

	static Vector3 At(GameObject go) { return go.transform.position; }

	// Holds the pointer on a sprite and moves it to and fro around to for the given frames.
	static void Rub(Vector3 from, Vector3 to, int frames, float swing = 0.05f)
	{
		World.Drag(from, to, 10);
		Headless.SetPointer(World.Screen(to), true);
		Headless.Frame();
		for (int i = 0; i < frames; i++)
		{
			Headless.SetPointer(World.Screen(to + new Vector3(i % 2 == 0 ? swing : 0, 0)), true);
			Headless.Frame();
		}
		Headless.SetPointer(World.Screen(to), false);
		Headless.Frame();
	}

	[Fact]
	public void CookieSceneShowsItsFirstLayerOnceEveryPreloadAnswered()
	{
		World.Fresh();
		Shell.Build("CookieScene");
		GameObject first = Shell.Layer("Mix"), second = Shell.Layer("Roll");
		Shell.Controller<CookieScene>("ChooseScene", first, second);
		Headless.Frame();
		Assert.False(first.activeSelf);
		World.Run(0.1f);
		Assert.True(first.activeSelf);
		Assert.False(second.activeSelf);
	}

	[Fact]
	public void RollCookieDoughRollsFlatThenCutsSixRounds()
	{
		var roll = Begin<RollCookieDoughLayer>();
		GameDatas.Instance.m_flavorIndex = 2;
		roll.m_board = Go(roll, "Board", 0, 0);
		roll.m_wrapper = Sprite(roll.m_board.transform, "Dough", 0, 0, typeof(BoxCollider2D));
		roll.m_wrapper.GetComponent<BoxCollider2D>().size = new Vector2(6, 4);
		GameObject spots = Go(roll, "Spots", 0, 0);
		for (int i = 0; i < 6; i++)
		{
			GameObject spot = Sprite(spots.transform, "Spot" + i, -1.9f + 1.7f * (i % 3), 0.9f - 1.8f * (i / 3), typeof(CircleCollider2D), typeof(BaseObject));
			spot.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			spot.GetComponent<BaseObject>().tag = i;
		}
		roll.m_tool = Tool(roll, "Pin", 0, -3.5f, 0, roll.m_wrapper, true);
		roll.m_cutTool = Tool(roll, "Cutter", 5, 0, 1, spots, true);
		roll.m_cutTool.SetActive(false);
		Play(roll);
		World.Run(1.2f);

		Rub(At(roll.m_tool), new Vector3(0, 0.5f), 620);
		Assert.True(World.Logged("Play: ding"));
		Assert.Equal("JALVETRO/cookie/dough/roll/3/7.png", roll.m_wrapper.GetComponent<DynamicAsset>().url);
		World.Run(1.2f);
		Assert.False(roll.m_tool.activeSelf);
		Assert.True(roll.m_cutTool.activeSelf);

		foreach (Transform spot in spots.transform)
		{
			World.Drag(At(roll.m_cutTool), spot.position);
			World.Run(2f);
			Assert.Equal("JALVETRO/cookie/dough/cut/3.png", spot.GetComponent<DynamicAsset>().url);
			Assert.False(spot.GetComponent<CircleCollider2D>().enabled);
		}
		Assert.Equal(6, World.Count("Play: cutter"));
		Assert.True(GoesOn(1.5f));
	}

	// A sprite the player taps: handler runs on each click, as the scene wires SpriteTouchEvent.onClick.
	static GameObject Button(GameObject go, Action handler)
	{
		if (go.GetComponent<Collider2D>() == null) go.AddComponent<BoxCollider2D>();
		var touch = go.AddComponent<SpriteTouchEvent>();
		touch.layerMask = -1;
		touch.onClick.AddListener(g => handler());
		return go;
	}

	// The objects a prefab asset holds stay outside the scene until the code clones them.
	static GameObject Asset(string name, params Type[] types)
	{
		var assets = new GameObject("Assets");
		assets.SetActive(false);
		return Go(assets.transform, name, 0, 0, types);
	}

	static GameObject FortuneCookie(params Type[] more)
	{
		GameObject cookie = Asset("Cookie", typeof(SpriteRenderer), typeof(DynamicAsset), typeof(FortuneCookie));
		foreach (Type t in more) cookie.AddComponent(t);
		var fortune = cookie.GetComponent<FortuneCookie>();
		fortune.m_syrup = Sprite(cookie.transform, "Syrup", 0, 0);
		fortune.m_scrip = Sprite(cookie.transform, "Scrip", 0, 0);
		return cookie;
	}

	[Fact]
	public void MakeCookieFoldsEachRoundInTheMouldOntoThePlate()
	{
		var make = Begin<MakeCookieLayer>();
		GameDatas.Instance.m_flavorIndex = 1;
		make.m_board = Go(make, "Board", -3, 0, typeof(UIEffect));
		make.m_bowl = Go(make, "Mould", 2, 1.5f, typeof(BoxCollider2D), typeof(UIEffect));
		make.m_bowlTrigger = Go(make, "MouldTrigger", 2, 1.5f);
		make.m_plate = Go(make, "Plate", 2, -2.5f);
		make.m_plate.SetActive(false);
		for (int i = 0; i < 6; i++)
		{
			GameObject round = Tool(make.m_board.transform, "Round" + i, -4 + 1.2f * (i % 3), 1 - 1.5f * (i / 3), 0, make.m_bowl);
			round.GetComponent<BoxCollider2D>().size = Vector2.one * 0.8f;
			Button(round, make.OnWrapperClicked);
		}
		Play(make);
		World.Run(1.2f);

		for (int i = 0; i < 6; i++)
		{
			Transform round = make.m_board.transform.GetChild(0);
			World.Drag(round.position, At(make.m_bowl));
			World.Run(0.5f);
			Assert.True(make.m_plate.activeSelf);
			World.Tap(At(make.m_bowlTrigger));
			World.Run(0.6f);
			Assert.Equal("JALVETRO/cookie/dough/cookie/2/cookie1.png", round.GetComponent<DynamicAsset>().url);
			World.Tap(At(make.m_bowlTrigger));
			World.Run(1.6f);
			Assert.Equal(make.m_plate.transform, round.parent);
			Assert.Equal("JALVETRO/cookie/dough/cookie/2/cookie.png", round.GetComponent<DynamicAsset>().url);
		}
		Assert.True(GoesOn(3));
		Assert.Equal(new Vector3(0, -2), At(make.m_plate));
	}

	[Fact]
	public void BakeCookieBakesThePanOnceTheDoorIsShutAndTheDialsAreSet()
	{
		var bake = Begin<BakeCookieLayer>();
		GameDatas.Instance.m_flavorIndex = 0;
		bake.m_oven = Go(bake, "Oven", 2, 0.5f, typeof(Oven2), typeof(UIEffect));
		var oven = bake.m_oven.GetComponent<Oven2>();
		Button(bake.m_oven, oven.OnOvenClick).GetComponent<BoxCollider2D>().size = new Vector2(3, 3);
		oven.m_door = Go(bake.m_oven.transform, "Door", 2, 0.5f);
		oven.m_frame = Go(bake.m_oven.transform, "Frame", 0, 4, typeof(SpriteRenderer), typeof(OvenFrame2));
		var frame = oven.m_frame.GetComponent<OvenFrame2>();
		frame.m_temp = Go(oven.m_frame.transform, "Temp", -1.5f, 4, typeof(SpriteRenderer));
		frame.m_time = Go(oven.m_frame.transform, "Time", 1.5f, 4, typeof(SpriteRenderer));
		Go(frame.m_temp.transform, "Dial", -1.5f, 4, typeof(SpriteRenderer), typeof(BoxCollider2D));
		Go(frame.m_time.transform, "Dial", 1.5f, 4, typeof(SpriteRenderer), typeof(BoxCollider2D));
		frame.m_tempPoint = Go(frame.m_temp.transform, "Needle", -1.5f, 4, typeof(SpriteRenderer));
		frame.m_timePoint = Go(frame.m_time.transform, "Needle", 1.5f, 4, typeof(SpriteRenderer));
		bake.m_pan = Tool(bake, "Pan", -3, -2, 0, bake.m_oven);
		bake.m_pan.AddComponent<Container>();
		bake.m_progress = Bar(bake);
		Play(bake);
		World.Run(1.2f);

		World.Tap(At(bake.m_oven) + new Vector3(0.5f, 1));
		World.Run(0.7f);
		World.Drag(At(bake.m_pan), At(bake.m_oven));
		World.Run(0.7f);
		World.Tap(At(bake.m_oven) + new Vector3(0.5f, 1));
		World.Run(2.8f);
		Assert.Equal(Vector3.zero, At(oven.m_frame));
		Rub(new Vector3(-1.5f, 0), new Vector3(-1.5f, 0), 65, 0.1f);
		Rub(new Vector3(1.5f, 0), new Vector3(1.5f, 0), 65, 0.1f);
		World.Run(1.2f);
		Assert.True(bake.m_progress.activeSelf);
		Assert.True(World.Logged("Play: freezer_running"));
		Assert.Equal(12, bake.m_pan.GetComponent<Container>().foodRoot.transform.childCount);
		Assert.Equal("JALVETRO/cookie/dough/bake/1/cookie2.png", bake.m_pan.GetComponent<Container>().foodRoot.transform.GetChild(11).GetComponent<DynamicAsset>().url);
		Assert.False(GoesOn(11));
		Assert.True(GoesOn(8));
	}

	// A progress bar as the scene holds it, hidden until its step shows it.
	static GameObject Bar(Component parent)
	{
		GameObject bar = Go(parent, "Progress", 0, 4, typeof(Progress), typeof(UIEffect));
		var progress = bar.GetComponent<Progress>();
		progress.m_bar = Shell.UIObject("Bar", bar.transform);
		progress.m_check = Go(bar.transform, "Check", 0, 4);
		progress.m_checkOriginal = Go(bar.transform, "CheckOriginal", 0, 4);
		bar.SetActive(false);
		return bar;
	}

	[Fact]
	public void DipSyrupDipsEachOfTheSixCookies()
	{
		var dip = Begin<DipSyrupLayer>();
		GameDatas.Instance.m_sauceIndex = 3;
		dip.m_bowl = Go(dip, "Bowl", 2.5f, -1.5f, typeof(BoxCollider2D), typeof(Container));
		dip.m_plate = Go(dip, "Plate", -3, 1, typeof(UIEffect));
		dip.m_cookiePrefab = FortuneCookie(typeof(SortLayerManager), typeof(BoxCollider2D), typeof(SpriteDrag), typeof(CollisionSpriteTool), typeof(BaseObject));
		Play(dip);
		World.Run(1.2f);

		Assert.Equal(6, dip.m_plate.transform.childCount);
		foreach (Transform cookie in dip.m_plate.transform)
		{
			SpriteRenderer syrup = cookie.GetComponent<FortuneCookie>().m_syrup.GetComponent<SpriteRenderer>();
			Assert.Equal(0, syrup.color.a);
			Assert.Equal("JALVETRO/cookie/cake/syrup/4.png", syrup.GetComponent<DynamicAsset>().url);
			Vector3 home = cookie.position;
			World.Drag(home, At(dip.m_bowl));
			World.Run(6.5f);
			Assert.Equal(1, syrup.color.a);
			Assert.Equal(home, cookie.position);
		}
		Assert.Equal(24, World.Count("Play: liquid_hit"));
		Assert.True(GoesOn(1.5f));
	}

	[Fact]
	public void PositionScripPutsTheSlipIntoEachOfTheSixCookies()
	{
		var position = Begin<PositionScripLayer>();
		position.m_plate = Go(position, "Pile", -3, -1, typeof(Container), typeof(UIEffect));
		position.m_cookiePlate = Go(position, "CookiePlate", 2.5f, 0, typeof(BoxCollider2D));
		position.m_cookiePlate.GetComponent<BoxCollider2D>().size = new Vector2(3, 4);
		position.m_cookiePrefab = FortuneCookie(typeof(SpriteDrag));
		position.m_scrip = Tool(position, "Slip", -3, -1, 0, position.m_cookiePlate);
		Play(position);
		World.Run(1.2f);

		Assert.Equal(40, position.m_plate.GetComponent<Container>().foodRoot.transform.childCount);
		for (int i = 0; i < 6; i++)
		{
			World.Drag(At(position.m_scrip), At(position.m_cookiePlate));
			World.Run(0.7f);
			Assert.True(position.m_cookiePlate.transform.GetChild(i).GetComponent<FortuneCookie>().m_scrip.activeSelf);
			Assert.Equal(At(position.m_plate), At(position.m_scrip));
		}
		Assert.True(GoesOn(1.5f));
	}

	// A UI item dragged as the EventSystem hands the gesture on: down, begin, moves, end, up.
	static void DragUI(GameObject item, Vector3 to)
	{
		Vector3 from = item.transform.position;
		var data = new PointerEventData(null) { position = World.Screen(from) };
		ExecuteEvents.Execute(item, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.Execute(item, data, ExecuteEvents.beginDragHandler);
		for (int i = 1; i <= 10; i++)
		{
			data.position = World.Screen(Vector3.Lerp(from, to, i / 10f));
			ExecuteEvents.Execute(item, data, ExecuteEvents.dragHandler);
			Headless.Frame();
		}
		ExecuteEvents.Execute(item, data, ExecuteEvents.endDragHandler);
		ExecuteEvents.Execute(item, data, ExecuteEvents.pointerUpHandler);
		Headless.Frame();
	}

	static GameObject On(GameObject go)
	{
		go.SetActive(true);
		return go;
	}

	// A UI object, inactive until set on: its components wake once the scene's values are set.
	static GameObject UI(Component parent, string name, params Type[] types)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent.transform, false);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	// A shelf of draggable items on the canvas, hidden until its step shows it; each item a copy of item.
	static T Shelf<T>(string decType, GameObject target, GameObject item) where T : DragItemScrollViewController
	{
		GameObject shelf = UI(Shell.Canvas.transform, "Shelf", typeof(ScrollRect), typeof(T), typeof(UIEffect));
		On(UI(shelf.transform, "Viewport", typeof(Mask)));
		var view = shelf.GetComponent<T>();
		view.m_decType = decType;
		view.m_actionTarget = target;
		view.m_prefab = item;
		view.m_autoLoad = true;
		view.m_cellSize = new Vector2(100, 100);
		view.m_content = On(UI(shelf.transform, "Content"));
		return view;
	}

	static GameObject DragItem(GameObject go)
	{
		foreach (Type t in new[] { typeof(Image), typeof(DynamicAsset), typeof(UGUIDrag), typeof(DragTool) }) go.AddComponent(t);
		return go;
	}

	[Fact]
	public void MakeSyrupMeltsTheChosenChocolateStirredFor1200Strokes()
	{
		var syrup = Begin<MakeSyrupLayer>();
		syrup.m_pot = Go(syrup, "Pot", 1, -1.5f, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Container));
		syrup.m_pot.GetComponent<BoxCollider2D>().size = new Vector2(3, 2);
		syrup.m_bowMat = new Material((Shader)null);
		syrup.m_chocolateButton = Button(Sprite(syrup, "Chocolate", 4, 2), syrup.ChocolateClick);
		syrup.m_chocolateButton.SetActive(false);
		syrup.m_spoon = Tool(syrup, "Spoon", 5, -2, 2, syrup.m_pot, true);
		syrup.m_spoon.SetActive(false);
		syrup.m_progress = Bar(syrup);
		GameObject item = On(UI(Asset("Items").transform, "Item", typeof(BaseObject), typeof(UIContainer), typeof(Image), typeof(DynamicAsset)));
		var container = item.GetComponent<UIContainer>();
		container.m_front = On(UI(item.transform, "Front", typeof(DynamicAsset)));
		container.m_food = On(UI(item.transform, "Food", typeof(DynamicAsset)));
		container.m_dragFood = On(DragItem(UI(item.transform, "DragFood")));
		syrup.m_flavorScrollView = Shelf<ContainerDragScrollView>("cookie_syrup", syrup.m_pot, item).gameObject;
		Play(syrup);
		World.Run(6.5f);

		GameObject chocolate = syrup.m_flavorScrollView.GetComponent<ContainerDragScrollView>().GetItem(2).GetComponent<UIContainer>().m_dragFood;
		DragUI(chocolate, At(syrup.m_pot));
		Assert.Equal(2, GameDatas.Instance.m_sauceIndex);
		Assert.True(syrup.m_chocolateButton.activeSelf);
		for (int i = 0; i < 4; i++)
		{
			World.Tap(At(syrup.m_chocolateButton));
		}
		Assert.Equal(16, syrup.m_pot.GetComponent<Container>().foodRoot.transform.childCount);
		Assert.Equal("JALVETRO/cookie/syrup/cut/chocolate3_chunk.png", syrup.m_pot.GetComponent<Container>().foodRoot.transform.GetChild(15).GetComponent<DynamicAsset>().url);
		World.Run(1.2f);
		Assert.True(syrup.m_spoon.activeSelf);

		Rub(At(syrup.m_spoon), At(syrup.m_pot), 700);
		Assert.True(syrup.m_spoon.GetComponent<SpriteDrag>().canDrag);
		Rub(At(syrup.m_spoon), At(syrup.m_pot), 520);
		Assert.False(syrup.m_spoon.GetComponent<SpriteDrag>().canDrag);
		Assert.Equal("JALVETRO/cookie/syrup/mix/chocolate3_7.png", syrup.m_pot.GetComponent<Container>().foodRoot.transform.GetChild(syrup.m_pot.GetComponent<Container>().foodRoot.transform.childCount - 1).GetComponent<DynamicAsset>().url);
		Assert.True(GoesOn(4.5f));
	}

	// A cell of a decoration list, as the lists' item prefab holds it.
	static GameObject Cell()
	{
		GameObject cell = On(UI(Asset("Cells").transform, "Cell", typeof(Image), typeof(ItemCell)));
		var item = cell.GetComponent<ItemCell>();
		item.m_Btn = On(UI(cell.transform, "Btn", typeof(Image), typeof(DynamicAsset)));
		item.m_Bg = On(UI(cell.transform, "Bg", typeof(Image), typeof(DynamicAsset)));
		item.m_Bg_h = On(UI(cell.transform, "BgH", typeof(Image), typeof(DynamicAsset)));
		return cell;
	}

	static GameObject Grid(GameObject list)
	{
		return On(UI(list.transform, "Content", typeof(GridLayoutGroup)));
	}

	static GameObject Types(string package)
	{
		GameObject list = UI(Shell.Canvas.transform, "Types", typeof(ScrollRect), typeof(TypeScrollViewController), typeof(UIEffect));
		var types = list.GetComponent<TypeScrollViewController>();
		types.m_decType = package;
		types.m_autoLoad = true;
		types.m_content = Grid(list);
		types.m_itemPrefab = Cell();
		return list;
	}

	static GameObject Items(string decType)
	{
		GameObject list = UI(Shell.Canvas.transform, "Items", typeof(ScrollRect), typeof(ScrollViewController), typeof(UIEffect));
		var items = list.GetComponent<ScrollViewController>();
		items.m_decType = decType;
		items.m_autoLoad = decType != null;
		items.m_pathPre = "cookie/dec/";
		items.m_content = Grid(list);
		items.m_itemPrefab = Cell();
		return list;
	}

	static void Pick(GameObject list, int index)
	{
		var types = list.GetComponent<TypeScrollViewController>();
		World.Click(types != null ? types.m_content.transform.Find(index.ToString()).gameObject : list.GetComponent<ScrollViewController>().ItemsList[index]);
		Headless.Frame();
	}

	static Color Pixel(RenderTexturePainter painter, int x = 150, int y = 100)
	{
		return painter.GetComponent<SpriteRenderer>().sprite.texture.GetPixel(x, y);
	}

	static DecorateScripLayer Slip()
	{
		var dec = Begin<DecorateScripLayer>();
		dec.m_typeScrollView = Types("cookie");
		dec.m_decorateionScrollView = Items(null);
		dec.m_penScrollView = Items("brush");
		dec.m_banner = UI(Shell.Canvas.transform, "Banner", typeof(UIEffect));
		dec.m_starParticle = Go(dec, "Star", 0, 0, typeof(Particle2DSystem));
		dec.m_scrip = Go(dec, "Slip", 0, 0.5f, typeof(SpriteRenderer), typeof(Scrip)).GetComponent<Scrip>();
		dec.m_scrip.m_bg = Sprite(dec.m_scrip, "Bg", 0, 0.5f);
		dec.m_scrip.m_bg.GetComponent<DynamicAsset>().url = "JALVETRO/cookie/dec/scrip/0.png";
		dec.m_scrip.m_stickers = Go(dec.m_scrip, "Stickers", 0, 0.5f);
		GameObject painter = Go(dec.m_scrip, "Painter", 0, 0.5f, typeof(SpriteRenderer), typeof(RenderTexturePainter));
		painter.GetComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(new Texture2D(300, 200), new Rect(0, 0, 300, 200), Vector2.one * 0.5f, 100);
		dec.m_scrip.m_painter = painter.GetComponent<RenderTexturePainter>();
		dec.m_scrip.m_painter.penTex = new Texture2D(20, 20);
		dec.m_painCol = Go(dec, "PaintArea", 0, 0.5f, typeof(BoxCollider2D));
		dec.m_painCol.GetComponent<BoxCollider2D>().size = new Vector2(3, 2);
		dec.m_shapCol = Go(dec, "SlipArea", 0, 0.5f, typeof(BoxCollider2D));
		dec.m_shapCol.GetComponent<BoxCollider2D>().size = new Vector2(3, 2);
		dec.m_capture = Go(dec, "scrip", 0, 0, typeof(ScreenCaptureRect)).GetComponent<ScreenCaptureRect>();
		Play(dec);
		World.Run(0.5f);
		return dec;
	}

	[Fact]
	public void DecorateScripTakesABackgroundStickersPenAndEraserResetClearsAndNextGoesOn()
	{
		DecorateScripLayer dec = Slip();
		Transform stickers = dec.m_scrip.m_stickers.transform;
		World.Tap(new Vector3(0.5f, 0.5f));
		Assert.Equal(0, stickers.childCount);

		Pick(dec.m_typeScrollView, 0);
		Pick(dec.m_decorateionScrollView, 3);
		Assert.Equal("JALVETRO/cookie/dec/scrip/3.png", dec.m_scrip.m_bg.GetComponent<DynamicAsset>().url);
		Pick(dec.m_typeScrollView, 1);
		Pick(dec.m_decorateionScrollView, 2);
		World.Tap(new Vector3(0.5f, 0.5f));
		World.Tap(new Vector3(5, -3));
		Assert.Equal("JALVETRO/cookie/dec/sticker/2.png", stickers.GetChild(0).GetComponent<DynamicAsset>().url);
		Assert.Equal(1, stickers.childCount);

		Pick(dec.m_penScrollView, 1);
		World.Drag(new Vector3(-1, 0.5f), new Vector3(1, 0.5f));
		Color ink = Pixel(dec.m_scrip.m_painter);
		Assert.True(ink.r > 0.5f && ink.g < 0.1f && ink.a == 1, ink.ToString());
		Pick(dec.m_typeScrollView, 2);
		World.Drag(new Vector3(-1, 0.5f), new Vector3(1, 0.5f));
		Assert.Equal(0, Pixel(dec.m_scrip.m_painter).a);

		Pick(dec.m_typeScrollView, 3);
		World.Click(ConfirmPopUpController.Instance.curDialog.btnYES.gameObject);
		Headless.Frame();
		Assert.Equal(0, stickers.childCount);
		Assert.Equal(1, Pixel(dec.m_scrip.m_painter).a);
		Assert.Equal("JALVETRO/cookie/dec/scrip/0.png", dec.m_scrip.m_bg.GetComponent<DynamicAsset>().url);

		World.Click(Shell.Button("Btn_Next"));
		Assert.True(GameDatas.Instance.m_captureDic.ContainsKey("scrip"));
		Assert.True(GoesOn(2));
	}

	[Fact]
	public void DecorateScripDrawsWithAPenPickedAfterTheEraser()
	{
		DecorateScripLayer dec = Slip();
		Pick(dec.m_typeScrollView, 2);
		Pick(dec.m_penScrollView, 1);
		World.Drag(new Vector3(-1, 0.5f), new Vector3(1, 0.5f));
		Assert.True(dec.m_starParticle.activeSelf);
		Assert.True(Shell.Button("Btn_Next").activeSelf);
	}

	[Fact]
	public void DecorateCookiePutsCandySprinklesAndFruitOnTheCookieResetClearsAndNextCapturesIt()
	{
		var dec = Begin<DecorateCookieLayer>();
		GameDatas.Instance.m_flavorIndex = 1;
		GameDatas.Instance.m_sauceIndex = 4;
		dec.m_typeScrollView = Types("common");
		dec.m_decorateionScrollView = Items(null);
		dec.m_banner = UI(Shell.Canvas.transform, "Banner", typeof(UIEffect));
		dec.m_cookie = Go(dec, "Cookie", 0, 0, typeof(FortuneCookie)).GetComponent<FortuneCookie>();
		dec.m_cookie.m_cookie = Sprite(dec.m_cookie, "Cake", 0, 0);
		dec.m_cookie.m_syrup = Sprite(dec.m_cookie, "Syrup", 0, 0);
		dec.m_cookie.m_decoration = Go(dec.m_cookie, "Decorations", 0, 0);
		dec.m_foodShapCol = Go(dec, "CookieArea", 0, 0, typeof(BoxCollider2D));
		dec.m_foodShapCol.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
		dec.m_capture = Go(dec, "cookie", 0, 0, typeof(ScreenCaptureRect)).GetComponent<ScreenCaptureRect>();
		Play(dec);
		Transform pieces = dec.m_cookie.m_decoration.transform;
		Assert.Equal("JALVETRO/cookie/cake/2.png", dec.m_cookie.m_cookie.GetComponent<DynamicAsset>().url);
		Assert.Equal("JALVETRO/cookie/cake/syrup/5.png", dec.m_cookie.m_syrup.GetComponent<DynamicAsset>().url);

		Pick(dec.m_typeScrollView, 1);
		Pick(dec.m_decorateionScrollView, 4);
		World.Tap(new Vector3(0.3f, 0.2f));
		World.Tap(new Vector3(5, -3));
		Assert.Equal(1, pieces.childCount);
		Assert.Equal("JALVETRO/cookie/dec/sprinkle/5.png", pieces.GetChild(0).GetComponent<DynamicAsset>().url);
		World.Click(Shell.Button("Btn_Reset"));
		World.Tap(new Vector3(0.3f, 0.2f));
		World.Run(0.5f);
		Assert.Equal(0, pieces.childCount);

		Pick(dec.m_typeScrollView, 0);
		Pick(dec.m_decorateionScrollView, 0);
		World.Tap(new Vector3(-0.3f, 0.2f));
		Assert.Equal("JALVETRO/cookie/dec/candy/1.png", pieces.GetChild(0).GetComponent<DynamicAsset>().url);
		World.Click(Shell.Button("Btn_Next"));
		Assert.True(GameDatas.Instance.m_captureDic.ContainsKey("cookie"));
		Assert.True(GoesOn(2));
		Assert.False(pieces.gameObject.activeSelf);
	}

	[Fact]
	public void CookieEatShowsAFortuneAt80PercentThenTheRecipeThenChooseScene()
	{
		var eat = Begin<CookieEatLayer>();
		eat.m_food = Go(eat, "Cookie", 0, 0, typeof(EatUnit));
		var unit = eat.m_food.GetComponent<EatUnit>();
		GameObject painter = Go(eat.m_food.transform, "Painter", 0, 0, typeof(SpriteRenderer), typeof(RenderTexturePainter));
		painter.GetComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(new Texture2D(128, 128), new Rect(0, 0, 128, 128), Vector2.one * 0.5f, 100);
		painter.GetComponent<RenderTexturePainter>().penTex = new Texture2D(40, 40);
		painter.GetComponent<RenderTexturePainter>().isErase = true;
		unit.m_painterList = new System.Collections.Generic.List<RenderTexturePainter> { painter.GetComponent<RenderTexturePainter>() };
		unit.m_painterChecker = Go(eat.m_food.transform, "Checker", 0, 0, typeof(PaintCompleteChecker)).GetComponent<PaintCompleteChecker>();
		eat.m_scripList = new System.Collections.Generic.List<GameObject>();
		for (int i = 0; i < 4; i++) eat.m_scripList.Add(Go(eat, "Fortune" + i, 0, 2));
		eat.m_scripList.ForEach(card => card.SetActive(false));
		eat.m_recipy = UI(Shell.Canvas.transform, "Recipe", typeof(RecipeLayer), typeof(UIEffect));
		var recipe = eat.m_recipy.GetComponent<RecipeLayer>();
		recipe.m_btnNext = On(UI(eat.m_recipy.transform, "Next", typeof(Image)));
		recipe.m_btnPhoto = On(UI(eat.m_recipy.transform, "Photo", typeof(Image)));
		recipe.m_food = On(UI(eat.m_recipy.transform, "Food", typeof(Image)));
		recipe.m_foodFrame = On(UI(eat.m_recipy.transform, "Frame", typeof(Image), typeof(DynamicAsset)));
		recipe.m_mask = On(UI(eat.m_recipy.transform, "Mask"));
		var show = eat.m_recipy.GetComponent<UIEffect>();
		show.autoShow = false;
		show.showScreen = false;
		show.appearDirection = UIEffect.AppearDirection.Up;
		show.appearOffset = 10;
		eat.m_tapEat = Go(eat, "TapToEat", 0, -3, typeof(UIEffect));
		eat.m_tapEat.SetActive(false);
		Play(eat);
		World.Run(1.2f);
		Assert.True(eat.m_tapEat.activeSelf);

		for (int i = 0; i < 25 && !Shell.Button("Btn_Next").activeSelf; i++)
		{
			World.Tap(new Vector3(-0.5f + 0.25f * (i % 5), -0.5f + 0.25f * (i / 5)));
		}
		Assert.Single(eat.m_scripList.FindAll(card => card.activeSelf));
		Assert.True(Shell.Button("Btn_EatAgain").activeSelf);
		Assert.True(World.Logged("Play: level_win"));
		Assert.Equal(0, Pixel(painter.GetComponent<RenderTexturePainter>(), 64, 64).a);

		World.Click(Shell.Button("Btn_Next"));
		World.Run(1.2f);
		Assert.Equal(Vector3.zero, At(eat.m_recipy));
		World.Click(recipe.m_btnNext);
		World.Run(1.2f);
		Assert.Equal("ChooseScene", World.ActiveScene);
	}
}
