using System;
using JALVETRO;
using UnityEngine;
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
		var assets = GameObject.Find("/Assets") ?? new GameObject("Assets");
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
}
