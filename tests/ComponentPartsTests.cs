/*
 * Drives scene parts headlessly with xUnit and checks what each leaves behind: the alert pop-up
 * and the PopUpManager registry, then the small behaviours a scene puts on its objects, then
 * AnimationHelp, CollisionTriggerTool and Progress. Every fact starts from World.Fresh and builds
 * or loads a scene through Shell or World. It then advances time with World.Run or single
 * Headless.Frame calls and asserts on transforms, urls, callbacks and the log of played sounds.
 * PopUpManager is reached through its Instance, so the registry facts empty it with removeAll
 * first and take their handlers off again at the end.
 */
using System.Collections.Generic;
using DG.Tweening;
using JALVETRO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The alert pop-up and the pop-up registry, and the small parts a scene puts on its objects.
public class ComponentPartsTests
{
	/// <summary>
	/// A bare sprite placed in world space, which is how the CheckDestory pieces are made here.
	/// </summary>
	static GameObject Sprite(string name, Vector3 position)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	static void PointerDown(GameObject go)
	{
		// The press and press-start points are the same screen point, so the event reads as a
		// press without movement. ExecuteEvents.Execute hands it only to the handlers on the
		// object itself, not to its parents.
		Vector2 at = World.Screen(go.transform.position);
		ExecuteEvents.Execute(go, new PointerEventData(null) { position = at, pressPosition = at }, ExecuteEvents.pointerDownHandler);
	}

	// ---- AlertPopUp and PopUpManager ----

	[Fact]
	public void TheAlertShowsItsTextAndClosesAndTheRegistryCountsAndRemovesViews()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		AlertPopUp alert = AlertPopUp.CreateAlert();
		alert.Show("No network");
		// 1.5 s lets the show effect finish before the parent, scale and text are checked.
		World.Run(1.5f);
		Assert.Same(Shell.Canvas.transform, alert.transform.parent);
		Assert.Equal(Vector3.one, alert.transform.localScale);
		Assert.Equal("No network", alert.txtInfo.text);

		GameObject close = alert.transform.Find("Content/ButtonClose").gameObject;
		// Two presses on the close button still log the popup sound only once, so the second press
		// while the alert is closing adds nothing.
		PointerDown(close);
		PointerDown(close);
		Assert.Equal(1, World.Count("Play: popup"));
		World.Run(1f);
		// After a second the alert is destroyed; Unity's overloaded equality makes a destroyed
		// object compare equal to null.
		Assert.True(alert == null);

		var removed = new List<Transform>();
		System.Action<Transform> onRemoved = removed.Add;
		PopUpManager popups = PopUpManager.Instance;
		// Emptied first so the counts below start from zero.
		popups.removeAll();
		popups.OnRemoved += onRemoved;
		Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
		popups.addView(a);
		popups.addView(b);
		Assert.Equal(2, popups.getViewCount());
		popups.removeView(a);
		Assert.Equal(1, popups.getViewCount());
		// Only the view actually removed is reported, and b stays registered.
		Assert.Equal(new[] { a }, removed);
		popups.OnRemoved -= onRemoved;
	}

	[Fact]
	public void ARegistryViewAddedTwiceNeedsTwoRemovesAndClearingRaisesNoRemoval()
	{
		World.Fresh();
		int added = 0, removed = 0;
		System.Action<Transform> onAdded = t => added++, onRemoved = t => removed++;
		PopUpManager popups = PopUpManager.Instance;
		popups.removeAll();
		popups.OnAdded += onAdded;
		popups.OnRemoved += onRemoved;
		Transform a = new GameObject("A").transform;
		// Registrations are counted, not merged. Adding a twice fires OnAdded twice, and one
		// removeView leaves a count of 1. Removing a view that was never added raises nothing, and
		// removeAll empties the registry without any OnRemoved.
		popups.addView(a);
		popups.addView(a);
		popups.removeView(new GameObject("Other").transform);
		popups.removeView(a);
		Assert.Equal(1, popups.getViewCount());
		popups.removeAll();
		Assert.Equal(0, popups.getViewCount());
		Assert.Equal(2, added);
		Assert.Equal(1, removed);
		popups.OnAdded -= onAdded;
		popups.OnRemoved -= onRemoved;
	}

	// ---- CheckDestory, SpriteFade, AnimationAudios, BackgroundLayer, TextureLoad ----

	static AnimationAudios Audios(float playIndex, List<int> changes)
	{
		var go = new GameObject("Audios");
		// The object stays inactive while the component is added and set up, so clips, playIndex
		// and onChanage are already in place when its enable-time callbacks run on
		// SetActive(true).
		go.SetActive(false);
		var audios = go.AddComponent<AnimationAudios>();
		audios.clips = new[] { new AudioClip { name = "pour" }, new AudioClip { name = "stir" }, new AudioClip { name = "ding" } };
		audios.playIndex = playIndex;
		// Every index change the component reports is appended to the caller's list.
		audios.onChanage = changes.Add;
		go.SetActive(true);
		return audios;
	}

	[Fact]
	public void EachPartDoesItsWorkOnTheObjectItSitsOn()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		GameObject area = new GameObject("Area");
		area.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
		GameObject piece = Sprite("Piece", Vector3.zero);
		piece.AddComponent<CheckDestory>().m_checkTransform = area;
		// The area is a 4 by 4 box around the origin, reaching x = 2. Moving linearly to x = 6 in
		// 1 s, the piece is at x = 1.2 after 0.2 s and must still exist. By the 1.2 s mark it has
		// left the box and must be gone, with the Destroy line logged.
		piece.transform.DOMove(new Vector3(6, 0, 0), 1f).SetEase(Ease.Linear);

		GameObject faded = Sprite("Faded", Vector3.zero);
		faded.GetComponent<SpriteRenderer>().color = new Color(1, 0.5f, 0.25f, 1);
		faded.SetActive(false);
		SpriteFade fade = faded.AddComponent<SpriteFade>();

		var changes = new List<int>();
		AnimationAudios audios = Audios(-1, changes);

		// The canvas scale is set before the BackgroundLayer exists; with this scale the layer is
		// expected at scale 2 on every axis.
		Shell.Canvas.transform.localScale = Vector3.one * 0.005f;
		GameObject back = new GameObject("Background");
		back.AddComponent<BackgroundLayer>().referenceCanvas = Shell.Canvas.GetComponent<CanvasScaler>();

		TextureLoad loads = new GameObject("Loads").AddComponent<TextureLoad>();
		World.Run(0.2f);
		Assert.True(piece != null);
		World.Run(1f);
		Assert.True(piece == null);
		Assert.True(World.Logged("=======Destroy===="));

		// Setting spriteAlpha alone leaves the colour at alpha 1. SetAlpha applies it while
		// keeping red, green and blue, and ShowSprite activates the hidden object.
		fade.spriteAlpha = 0.4f;
		Assert.Equal(1f, faded.GetComponent<SpriteRenderer>().color.a);
		fade.SetAlpha();
		fade.ShowSprite();
		Assert.True(faded.activeSelf);
		Assert.Equal(new Color(1, 0.5f, 0.25f, 0.4f), faded.GetComponent<SpriteRenderer>().color);

		// Going from -1 to the whole index 1 plays the second clip, "stir", and reports 1 once.
		audios.playIndex = 1;
		Headless.Frame();
		Assert.True(World.Logged("Play: stir"));
		Assert.Equal(new[] { 1 }, changes);

		Assert.Equal(new Vector3(2, 2, 2), back.transform.localScale);

		// Two Adds and one Remove leave a count of 1.
		loads.Add();
		loads.Add();
		loads.Remove();
		Assert.Equal(1, loads.count);
	}

	[Fact]
	public void WithoutACollidersRectangleAPieceIsDestroyedOnceItLeavesTheScreen()
	{
		World.Fresh();
		World.Load("ChooseScene");
		// Plain has no collider, and the asserts follow the screen edge instead. At 0.85 s the
		// piece is at x = 5.95 and still exists. At 1.15 s it has stopped at x = 7 and is gone,
		// while Kept, near the top-left corner, stays.
		GameObject plain = new GameObject("Plain");
		GameObject kept = Sprite("Kept", new Vector3(-6.3f, 3.5f, 0));
		kept.AddComponent<CheckDestory>().m_checkTransform = plain;
		GameObject piece = Sprite("Piece", Vector3.zero);
		piece.AddComponent<CheckDestory>().m_checkTransform = plain;
		piece.transform.DOMove(new Vector3(7, 0, 0), 1f).SetEase(Ease.Linear);
		World.Run(0.85f);
		Assert.True(piece != null);
		World.Run(0.3f);
		Assert.True(piece == null);
		Assert.True(kept != null);
	}

	[Fact]
	public void AudiosPlayOnlyOnANewWholeIndexWithinTheClipsAndHoldWhileStopped()
	{
		World.Fresh();
		World.Load("ChooseScene");
		var changes = new List<int>();
		// A playIndex of 1.5 is not whole and is skipped, while 2 plays "ding". After StopAudio
		// the new index 0 is recorded, but "pour" plays only once ResumeAudio is called. After -1
		// the source is not playing. The expected list 0, 2, 0, 5, -1 holds each new whole index
		// in order; the first 0 comes from the start, with no "pour" logged then.
		AnimationAudios audios = Audios(0, changes);
		Headless.Frame();
		audios.playIndex = 1.5f;
		Headless.Frame();
		audios.playIndex = 2;
		Headless.Frame();
		Assert.False(World.Logged("Play: pour"));
		Assert.True(World.Logged("Play: ding"));

		audios.StopAudio();
		audios.playIndex = 0;
		Headless.Frame();
		Assert.False(World.Logged("Play: pour"));
		audios.ResumeAudio();
		Assert.True(World.Logged("Play: pour"));

		audios.playIndex = 5;
		Headless.Frame();
		audios.playIndex = -1;
		Headless.Frame();
		Assert.False(audios.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(new[] { 0, 2, 0, 5, -1 }, changes);
	}

	// ---- AnimationHelp, the collision tools, Progress ----

	[Fact]
	public void ALoopingAnimationReportsTheEndOfEveryPass()
	{
		World.Fresh();
		World.Load("StoryScene");
		AnimationHelp lion = Shell.Sprite("Lion", null, Vector3.zero, typeof(AnimationHelp)).GetComponent<AnimationHelp>();
		lion.SetDatas(new[] { "lion1.png", "lion2.png" }, AnimationHelp.ResourceType.Resources, 0.1f, false, true);
		int passes = 0;
		lion.loopFinishCallback = () => passes++;
		lion.PlayAnimation();
		// Four pass ends in 0.95 s fit a pass of two frames at 0.1 s each: passes end at 0.2, 0.4,
		// 0.6 and 0.8 s, and a fifth would fall at 1.0 s.
		World.Run(0.95f);
		Assert.Equal(4, passes);
	}

	[Fact]
	public void AUIToolHoversOnlyOverItsTargets()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		GameObject targets = new GameObject("Targets");
		// Only Bowl sits under the targets container; Table has a box too but is not a target.
		Shell.Box(Shell.Obj("Bowl", targets.transform, new Vector3(3, 0, 0)), 1, 1);
		Shell.Box(Shell.Obj("Table", null, new Vector3(-3, 0, 0)), 1, 1);
		GameObject spoon = Shell.UIObject("Spoon", Shell.Canvas.transform, typeof(UGUIDrag), typeof(CollisionTriggerTool));
		CollisionTriggerTool tool = spoon.GetComponent<CollisionTriggerTool>();
		tool.collidersContainer = targets.transform;
		int hovers = 0, outs = 0;
		tool.m_onHoverCollisions = go => hovers++;
		tool.m_onHoverOutCollisions = go => outs++;
		Headless.Frame();
		// Dragging onto Table raises no hover. A drag over Bowl and on to Table hovers at least
		// once and reports exactly one hover-out.
		World.DragUI(spoon, new Vector3(-3, 0, 0));
		Assert.Equal(0, hovers);
		World.DragUI(spoon, new Vector3(3, 0, 0), new Vector3(-3, 0, 0));
		Assert.True(hovers > 0);
		Assert.Equal(1, outs);
	}

	[Fact]
	public void AManualBarMarksEverySectionItJumpsPast()
	{
		World.Fresh();
		Shell.Build("ChooseScene");
		GameObject bar = Shell.Progress();
		Progress progress = bar.GetComponent<Progress>();
		// With the manual type, the bar moves only through UpdateManualPercent.
		progress.type = Progress.ProgressType.Manual;
		bar.SetActive(true);
		var sections = new List<int>();
		progress.onProgressSectionCallback = sections.Add;
		// The section callback gets each section number once and in order, including every section
		// passed in a single jump. After 100 % the check marks hold three children.
		progress.UpdateManualPercent(10);
		progress.UpdateManualPercent(60);
		Assert.Equal(new[] { 1, 2 }, sections);
		progress.UpdateManualPercent(100);
		Assert.Equal(new[] { 1, 2, 3 }, sections);
		Assert.Equal(3, progress.m_check.transform.childCount);
	}
}
