// Touch input and the sprite UI: fed touches routed through InputController to buttons,
// joystick, swipe area, sink, text field, lists and sprites under a SpriteCamera.
using System;
using System.Collections.Generic;
using UnityEngine;
using ValneZo;
using Xunit;

/// <summary>
/// The helpers are internal static, so other classes in the test assembly can build the same
/// camera, buttons and list.
/// </summary>
public class UiTests : HostTest
{
	// A SpriteCamera over the default 960x640 screen: world x,y equal screen pixels.
	internal static SpriteCamera SpriteCam()
	{
		var go = new GameObject("SpriteCamera");
		// The camera is orthographic and runs one frame before it is returned, so screen positions
		// and world positions line up as this file's coordinates assume.
		go.AddComponent<Camera>().orthographic = true;
		var cam = go.AddComponent<SpriteCamera>();
		Engine.Step(1f / 60f);
		return cam;
	}

	/// <summary>
	/// Every button gets a 100x50 size, so a tap at (120,120) lands on both Back and Front placed
	/// at (100,100).
	/// </summary>
	internal static InputButton Button(string name, InputButton.ButtonType type, Vector3 position, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		var button = go.AddComponent<InputButton>();
		button.type = type;
		button.size = new Vector2(100, 50);
		return button;
	}

	/// <summary>
	/// The count passed to Program.Tap sets how long the touch stays down: 3 yields Down, Hold and
	/// Up, and 10 makes the Repeat button fire at least 10 times.
	/// </summary>
	internal static void Tap(float x, float y) { Program.Tap(new Vector2(x, y), 1); }

	internal static void Drag(params Vector2[] points) { Program.Stroke(points); }

	[Fact]
	public void TouchRoutingTakesDepthOrderGroupsLocksAndGlobalHandlers()
	{
		SpriteCam();
		var back = Button("Back", InputButton.ButtonType.OneShot, new Vector3(100, 100, 0));
		var front = Button("Front", InputButton.ButtonType.OneShot, new Vector3(100, 100, -5));
		int backHits = 0, frontHits = 0, global = 0;
		back.SetHandler(() => backHits++);
		front.SetHandler(() => frontHits++);
		var seen = new List<InputEvent>();
		// Depth 1000 and a false return mean this handler never consumes a touch; it sees only
		// events no button takes.
		InputController.Instance.Register(e => { seen.Add(e.type); global++; return false; }, new Depth { value = 1000 });
		Engine.Run(1);

		// Front sits at z -5, so it is nearer than Back at z 0 under the same point.
		Tap(120, 120);
		Assert.Equal(1, frontHits); // nearer one takes it and stops the rest
		Assert.Equal(0, backHits);
		Program.Tap(new Vector2(500, 500), 3); // nobody takes it: the global handler sees Down, Hold, Up
		Assert.Contains(InputEvent.Down, seen);
		Assert.Contains(InputEvent.Hold, seen);
		Assert.Contains(InputEvent.Up, seen);

		// A pushed blocking group: only its handlers, no globals.
		var dialog = new GameObject("Dialog");
		// The dialog stays inactive while its group flags and Ok button are set, and is activated
		// only once both are configured.
		dialog.SetActive(false);
		var group = dialog.AddComponent<InputGroupComponent>();
		group.blocking = true;
		group.blockDefaultHandlers = true;
		var ok = Button("Ok", InputButton.ButtonType.OneShot, new Vector3(300, 300, 0), dialog.transform);
		int okHits = 0;
		ok.SetHandler(() => okHits++);
		dialog.SetActive(true);
		Engine.Run(1);
		// The count is reset so it reflects only the two taps made while the dialog is up; the tap
		// on Front at (120,120) is then ignored.
		global = 0;
		Tap(120, 120);
		Tap(320, 320);
		Assert.Equal(1, frontHits);
		Assert.Equal(1, okHits);
		Assert.Equal(0, global);
		// Deactivating the dialog and running a frame restores normal routing before the lock
		// checks.
		dialog.SetActive(false);
		Engine.Run(1);

		// While the lock is pushed a tap on Front does nothing; after PopLock the same tap counts
		// again.
		InputController.PushLock();
		Tap(120, 120);
		Assert.Equal(1, frontHits);
		InputController.PopLock();
		Tap(120, 120);
		Assert.Equal(2, frontHits);
	}

	/// <summary>
	/// The handler strings "Target.Target.On" and "Target.Target.Click" reach this component on the
	/// Target object: the toggle sets On, the one-shot calls Click.
	/// </summary>
	public class Target : MonoBehaviour
	{
		public int clicks;
		public bool on;
		public void Click() { clicks++; }
		public bool On { get { return on; } set { on = value; } }
	}

	/// <summary>
	/// Gives the tinting button a colour to change while it is pressed.
	/// </summary>
	public class Tinted : MonoBehaviour, IColorable
	{
		public Color color { get; set; }
	}

	[Fact]
	public void InputButtonTypesFireTintAndCancelOutside()
	{
		SpriteCam();
		var target = new GameObject("Target").AddComponent<Target>();
		var toggle = Button("Toggle", InputButton.ButtonType.Toggle, new Vector3(0, 0, 0));
		toggle.handler = "Target.Target.On";
		var oneShot = Button("OneShot", InputButton.ButtonType.OneShot, new Vector3(200, 0, 0));
		oneShot.handler = "Target.Target.Click";
		int immediate = 0, repeat = 0, cancels = 0;
		var imm = Button("Immediate", InputButton.ButtonType.OneShotImmediate, new Vector3(400, 0, 0));
		imm.SetHandler(() => immediate++);
		var rep = Button("Repeat", InputButton.ButtonType.Repeat, new Vector3(600, 0, 0));
		rep.SetHandler(() => repeat++);
		oneShot.SetCancelHandler(b => cancels++);
		var activeDown = new GameObject("Pressed");
		toggle.activeDown = activeDown;
		var tinted = new GameObject("Tinted");
		tinted.transform.position = new Vector3(800, 0, 0);
		var image = tinted.AddComponent<Tinted>();
		image.color = Color.white;
		var tinting = tinted.AddComponent<InputButton>();
		tinting.type = InputButton.ButtonType.OneShot;
		tinting.imageClrDown = Color.red;
		Engine.Run(1);

		// Each tap flips the toggle: down, target.on and the pressed object go true, and the
		// second tap sets all three back to false.
		Tap(10, 10);
		Assert.True(toggle.down);
		Assert.True(target.on);
		Assert.True(activeDown.activeSelf); // the down sprite is shown
		Tap(10, 10);
		Assert.False(toggle.down);
		Assert.False(target.on);
		Assert.False(activeDown.activeSelf);

		Tap(210, 10);
		Assert.Equal(1, target.clicks);
		// The press starts on the button but is released 290 pixels up, outside its 50 high rect,
		// so it counts as a cancel, not a click.
		Drag(new Vector2(210, 10), new Vector2(210, 300)); // released outside: cancelled
		Assert.Equal(1, target.clicks);
		Assert.Equal(1, cancels);

		// OneShotImmediate fires on the touch's begin; ending the touch adds nothing.
		InputFeed.TouchBegin(0, new Vector2(410, 10));
		Engine.Run(1);
		Assert.Equal(1, immediate); // fires on the press
		InputFeed.TouchEnd(0, new Vector2(410, 10));
		Engine.Run(2);
		Assert.Equal(1, immediate);

		Program.Tap(new Vector2(610, 10), 10); // fires each frame it is held
		Assert.True(repeat >= 10);

		// imageClrDown shows only while held; releasing returns the Tinted colour to the white it
		// had before.
		InputFeed.TouchBegin(0, new Vector2(810, 10)); // tinted while down
		Engine.Run(1);
		Assert.Equal(Color.red, image.color);
		InputFeed.TouchEnd(0, new Vector2(810, 10));
		Engine.Run(2);
		Assert.Equal(Color.white, image.color);
	}

	[Fact]
	public void JoystickFollowsItsCurveAndSwipeAreaAndSinkTakeTouches()
	{
		SpriteCam();
		var stick = new GameObject("Stick");
		stick.transform.position = new Vector3(100, 100, 0);
		var joystick = stick.AddComponent<InputJoystick>();
		// The stick is 200 wide with a linear curve: moving 50 right of the touch start at
		// (200,200) gives 50/100 = 0.5, and moving 200 left clamps to -1.
		joystick._size = new Vector2(200, 200);
		joystick.responseCurve = AnimationCurve.Linear(0, 0, 1, 1);
		// Horizontal only: the 60 pixel rise in the first move leaves input.y at 0.
		joystick.direction = InputJoystick.Direction.Horizontal;
		joystick.background = Child<SpriteImage>(stick, "Background");
		joystick.hat = Child<SpriteImage>(stick, "Hat");

		var swipe = new GameObject("Swipe");
		swipe.transform.position = new Vector3(400, 100, 0);
		var area = swipe.AddComponent<InputSwipeArea>();
		area._size = new Vector2(400, 400);
		area.eventHandler = "SWIPE";
		var swipes = new List<object>();
		// The swipe area sends its direction as the payload of the "SWIPE" event; the two drags
		// yield "right" and then "down".
		EventDispatcher.AddHandler("SWIPE", (name, p) => swipes.Add(p));

		var sink = new GameObject("Sink");
		// The sink sits at z -10 and is scaled to 960x90 from (0,550), covering the Under button
		// at (10,560), so the tap at (20,570) stops at the sink.
		sink.transform.position = new Vector3(0, 550, -10);
		sink.transform.localScale = new Vector3(960, 90, 1);
		sink.AddComponent<InputSink>();
		var under = Button("Under", InputButton.ButtonType.OneShot, new Vector3(10, 560, 0));
		int underHits = 0;
		under.SetHandler(() => underHits++);
		Engine.Run(1);

		InputFeed.TouchBegin(0, new Vector2(200, 200));
		Engine.Run(1);
		InputFeed.TouchMove(0, new Vector2(250, 260));
		Engine.Run(1);
		Assert.Equal(0.5f, joystick.input.x, 3);
		Assert.Equal(0f, joystick.input.y);
		InputFeed.TouchMove(0, new Vector2(0, 200));
		Engine.Run(1);
		Assert.Equal(-1f, joystick.input.x, 3);
		InputFeed.TouchEnd(0, new Vector2(0, 200));
		Engine.Run(2);
		Assert.Equal(Vector2.zero, joystick.input);

		Drag(new Vector2(500, 300), new Vector2(550, 300), new Vector2(700, 300));
		Drag(new Vector2(600, 400), new Vector2(600, 200));
		Assert.Equal(new object[] { "right", "down" }, swipes.ToArray());

		Tap(20, 570);
		Assert.Equal(0, underHits);
	}

	// A vertical list centred at (100,100) showing 200x150 (screen 0..200 x 25..175), items 200x50 on layer 8, entries spawned downwards.
	internal static SpriteList VerticalList(int count)
	{
		var go = new GameObject("List");
		// The list is configured while inactive, with private fields set through Set, and
		// activated before items are added.
		go.SetActive(false);
		go.transform.position = new Vector3(100, 100, 0);
		var list = go.AddComponent<SpriteList>();
		list.size = new Vector2(200, 150);
		if (list.item == null) list.item = new SpriteListItem();
		list.item.size = new Vector2(200, 50);
		list.item.layer = 1 << 8;
		Set(list, "_direction", ScrollingContainer.ScrollDirection.Vertical);
		Set(list, "_spawnVerticalDirection", VerticalDirection.Down);
		Set(list, "_spawnVerticalAlignment", ValneZo.VerticalAlignment.Top);
		Set(list, "_falloffFactor", 0.1f);
		go.SetActive(true);
		for (int i = 0; i < count; i++) list.AddListItem(new GameObject("Item" + i));
		// Item positions and the container position are updated, then one frame runs, before tests
		// read the layout.
		list.UpdateListItemPositions(true);
		list.UpdateContainerPosition();
		Engine.Run(1);
		return list;
	}

	[Fact]
	public void SpriteListLaysOutAndScrollsWithinItsClipRegion()
	{
		SpriteCam();
		var list = VerticalList(10);
		// Neighbouring items sit 50 apart, the item height.
		for (int i = 1; i < 10; i++)
			Assert.Equal(50f, Mathf.Abs(list.items[i].localPosition.y - list.items[i - 1].localPosition.y), 3);
		var scroll = list.scrollingContainer;
		// Ten items of 50 make 500 of content in a 150 view, so the container has 500 - 150 = 350
		// of travel.
		Assert.Equal(350f, scroll.containerMaxPos.y - scroll.containerMinPos.y, 3);

		// The clip region is the list's rect on screen, and its camera draws the item layer there.
		var clip = list.GetComponent<ClipRegion>();
		// The list spans screen y 25 to 175: y 170 is inside and y 180 is outside.
		Assert.True(clip.IsInside(new Vector2(150, 170)));
		Assert.False(clip.IsInside(new Vector2(150, 180)));
		var clipCam = list.GetComponentInChildren<Camera>();
		Assert.Equal(25f, clipCam.pixelRect.y, 2);
		Assert.Equal(150f, clipCam.pixelRect.height, 2);
		Assert.Equal(1 << 8, clipCam.cullingMask);
		// Projected through the clip camera, an item lands at the same screen height as through
		// SpriteCamera, so the clip camera adds no offset.
		Vector3 onScreen = clipCam.WorldToScreenPoint(list.items[0].position);
		Assert.Equal(SpriteCamera.WorldToScreenPoint(list.items[0].position).y, onScreen.y, 2);

		// A drag moves the container with the finger; a drag starting outside does nothing.
		var container = scroll.container;
		float start = container.localPosition.y;
		// Dragging toward the end the container can still reach keeps the drag away from a limit.
		float toward = scroll.containerMaxPos.y > start ? 1f : -1f;
		Drag(new Vector2(100, 100), new Vector2(100, 100 + toward * 20), new Vector2(100, 100 + toward * 40), new Vector2(100, 100 + toward * 60));
		float released = container.localPosition.y;
		Assert.True(Mathf.Abs(released - start) >= 40f);
		Engine.Run(5);
		// The falloff factor of 0.1 set in VerticalList governs the glide after release; 120
		// frames then let it stop.
		Assert.True(Mathf.Abs(container.localPosition.y - start) > Mathf.Abs(released - start)); // inertia carries on
		Engine.Run(120);
		float rest = container.localPosition.y;
		// This drag starts at y 190, above the clip region's top at 175, so the container must not
		// move.
		Drag(new Vector2(100, 190), new Vector2(100, 150), new Vector2(100, 100));
		Assert.Equal(rest, container.localPosition.y);

		// Dragged past its end it springs back inside its bounds.
		scroll.PositionContainer(new Vector2(container.localPosition.x, scroll.containerMinPos.y));
		InputFeed.TouchBegin(0, new Vector2(100, 100));
		Engine.Run(1);
		InputFeed.TouchMove(0, new Vector2(100, 40));
		Engine.Run(1);
		Assert.True(container.localPosition.y < scroll.containerMinPos.y - 1f || container.localPosition.y > scroll.containerMaxPos.y + 1f);
		InputFeed.TouchEnd(0, new Vector2(100, 40));
		Engine.Run(120);
		Assert.InRange(container.localPosition.y, scroll.containerMinPos.y - 2f, scroll.containerMaxPos.y + 2f); // rests snapped to even units
	}

	public class ViewWatcher : MonoBehaviour, IGameViewChanged
	{
		/// <summary>
		/// Stores the last size passed to OnGameViewPresetChanged, so the test can check what
		/// RepaintAll reported.
		/// </summary>
		public Vector2 seen;
		public void OnGameViewPresetChanged(Vector2 screenSize) { seen = screenSize; }
	}

	[Fact]
	public void SpriteCameraPlacesAnchorsForTheScreenAndTellsViewWatchers()
	{
		var cam = SpriteCam();
		var corner = new GameObject("TopRight");
		corner.transform.parent = cam.transform;
		var anchor = corner.AddComponent<ScreenAnchor>();
		anchor.horizontalAnchor = ScreenAnchor.HorizontalAnchor.Right;
		anchor.verticalAnchor = ScreenAnchor.VerticalAnchor.Top;
		var badge = new GameObject("Badge");
		badge.transform.parent = cam.transform;
		var flexible = badge.AddComponent<FlexibleAnchor>();
		flexible.target = corner.transform;
		flexible.offset = new Vector3(-50, -40, 0);
		var watcher = new GameObject("Watcher");
		watcher.transform.parent = cam.transform;
		var view = watcher.AddComponent<ViewWatcher>();

		// After switching to 1024x768 and repainting, the top-right anchor sits at (1024,768), and
		// the badge follows it with offset (-50,-40) to (974,728).
		InputFeed.SetScreen(1024, 768, 132);
		cam.RepaintAll();
		Assert.Equal(new Vector2(1024, 768), view.seen);
		Assert.Equal(1024f, corner.transform.position.x, 2);
		Assert.Equal(768f, corner.transform.position.y, 2);
		Assert.Equal(974f, badge.transform.position.x, 2);
		Assert.Equal(728f, badge.transform.position.y, 2);
		Assert.Equal(new Vector2(1024, 768), (Vector2)SpriteCamera.WorldToScreenPoint(corner.transform.position));
	}
}
