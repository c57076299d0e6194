using System;
using System.Linq;
using JALVETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene shell that the controllers and step layers look up, as a scene holds it: "/Canvas" with
// "GameUILayer" (GameUIManager and its buttons) and "/GameLayer" with the scene's controller; and
// the parts that many steps hold alike.
static class Shell
{
	public static readonly string[] Buttons =
	{
		GameUIManager.sHomeStart, GameUIManager.sHomeShop, GameUIManager.sHomeRate, GameUIManager.sHomePolicy,
		GameUIManager.sNext, GameUIManager.sBack, GameUIManager.sReset, GameUIManager.sHome, GameUIManager.sPhoto,
		GameUIManager.sShareHome, GameUIManager.sEatAgain, GameUIManager.sDrinkAgain, GameUIManager.sMore
	};

	public static GameObject Canvas;
	public static GameUIManager UI;
	public static GameObject GameLayer;

	// Loads the scene and builds /Canvas with GameUILayer and its buttons (hidden, as a scene keeps
	// them until a controller shows them) and an empty /GameLayer.
	public static void Build(string scene)
	{
		World.Load(scene);
		Canvas = UIObject("Canvas", null);
		Canvas.tag = "Canvas";
		Canvas.AddComponent<Canvas>().worldCamera = Camera.main;
		Canvas.AddComponent<CanvasScaler>();
		Canvas.transform.localScale = Vector3.one * 0.01f;
		((RectTransform)Canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		GameObject layer = UIObject("GameUILayer", Canvas.transform);
		foreach (string name in Buttons)
		{
			UIObject(name, layer.transform).AddComponent<Image>();
			layer.transform.Find(name).gameObject.SetActive(false);
		}
		UI = layer.AddComponent<GameUIManager>();
		GameLayer = new GameObject("GameLayer");
	}

	// The scene's controller on /GameLayer with its step layers, each an inactive child holding T
	// until the controller shows it.
	public static T Controller<T>(string nextScene, params GameObject[] layers) where T : BasePageManager
	{
		GameLayer.SetActive(false);
		T controller = GameLayer.AddComponent<T>();
		controller.m_nextScene = nextScene;
		controller.m_nextStepLayer = layers;
		GameLayer.SetActive(true);
		return controller;
	}

	// The scene's controller with two step layers in a fresh world: the first shows once every
	// preload has answered, and the second stays hidden.
	public static void FirstLayerShowsAfterPreloads<T>(string scene) where T : BasePageManager
	{
		World.Fresh();
		Build(scene);
		GameObject first = Layer("First"), second = Layer("Second");
		Controller<T>("ChooseScene", first, second);
		Headless.Frame();
		Assert.False(first.activeSelf);
		World.Run(0.1f);
		Assert.True(first.activeSelf);
		Assert.False(second.activeSelf);
	}

	public static GameObject Layer(string name)
	{
		var layer = new GameObject(name);
		layer.transform.SetParent(GameLayer.transform, false);
		layer.SetActive(false);
		return layer;
	}

	// An object at a world position under parent (none: the scene's root), with the components the
	// code fetches added once it is placed.
	public static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] types)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.position = position;
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	// A UI object under parent (none: the scene's root), with its components.
	public static GameObject UIObject(string name, Transform parent, params Type[] types)
	{
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	// A sprite whose picture the code loads by url.
	public static GameObject Sprite(string name, Transform parent, Vector3 position, params Type[] more)
	{
		return Obj(name, parent, position, new[] { typeof(SpriteRenderer), typeof(DynamicAsset) }.Concat(more).ToArray());
	}

	// A box collider of the given size, where the code hit-tests go.
	public static GameObject Box(GameObject go, float width, float height)
	{
		go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		return go;
	}

	// A sprite the player drags onto target's colliders, with its BaseObject tag.
	public static GameObject Tool(string name, Transform parent, Vector3 position, int tag, Transform target, params Type[] more)
	{
		GameObject go = Box(Sprite(name, parent, position, new[] { typeof(SpriteDrag), typeof(CollisionSpriteTool), typeof(BaseObject) }.Concat(more).ToArray()), 1, 1);
		go.GetComponent<BaseObject>().tag = tag;
		go.GetComponent<CollisionSpriteTool>().collidersContainer = target;
		return go;
	}

	// The touch events of a sprite the player taps, on every layer.
	public static SpriteTouchEvent Touch(GameObject go)
	{
		var touch = go.AddComponent<SpriteTouchEvent>();
		touch.layerMask = -1;
		return touch;
	}

	// A painter on go over a blank picture of width by height pixels, with a square pen of pen pixels.
	public static RenderTexturePainter Painter(GameObject go, int width, int height, int pen)
	{
		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>();
		sprite.sprite = UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), Vector2.one * 0.5f, 100);
		var painter = go.AddComponent<RenderTexturePainter>();
		painter.penTex = new Texture2D(pen, pen);
		return painter;
	}

	// An inactive holder for what a prefab asset holds, outside the scene until the code clones it.
	public static Transform Prefabs()
	{
		var holder = new GameObject("Prefabs");
		holder.SetActive(false);
		return holder.transform;
	}

	// A particle system under parent, off until the step plays it.
	public static Particle2DSystem Particle(string name, Transform parent)
	{
		GameObject go = Obj(name, parent, Vector3.zero);
		go.SetActive(false);
		return go.AddComponent<Particle2DSystem>();
	}

	// The progress bar a step fills on the canvas, hidden until the step shows it.
	public static GameObject Progress()
	{
		GameObject bar = UIObject("Progress", Canvas.transform);
		bar.SetActive(false);
		var progress = bar.AddComponent<Progress>();
		progress.m_bar = UIObject("Bar", bar.transform);
		progress.m_check = UIObject("Check", bar.transform);
		progress.m_checkOriginal = UIObject("CheckOriginal", bar.transform);
		bar.AddComponent<UIEffect>();
		return bar;
	}

	// The recipe card an eat layer shows at the end: hidden above the screen until Next slides it
	// in, with its buttons, the capture's image and mask, the dish's frame and the photo's flash.
	public static RecipeLayer Recipe()
	{
		GameObject card = UIObject("Recipe", Canvas.transform);
		card.SetActive(false);
		UIEffect effect = card.AddComponent<UIEffect>();
		effect.autoShow = effect.showScreen = false;
		effect.appearDirection = UIEffect.AppearDirection.Up;
		effect.appearOffset = 10;
		RecipeLayer recipe = card.AddComponent<RecipeLayer>();
		recipe.m_btnNext = UIObject("Next", card.transform, typeof(Image));
		recipe.m_btnPhoto = UIObject("Photo", card.transform, typeof(Image));
		recipe.m_food = UIObject("Food", card.transform, typeof(Image));
		recipe.m_foodFrame = UIObject("Frame", card.transform, typeof(Image), typeof(DynamicAsset));
		recipe.m_mask = UIObject("Mask", card.transform);
		recipe.m_photoMask = UIObject("Flash", card.transform, typeof(Image)).GetComponent<Image>();
		recipe.m_photoMask.gameObject.SetActive(false);
		return recipe;
	}

	public static GameObject Button(string name) { return UI.GetButton(name); }
}
