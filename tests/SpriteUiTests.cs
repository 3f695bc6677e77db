// Touch input and the sprite UI, the rest: SpriteButton types, the text field and the touch keyboard,
// list snapping, MultiList, selection, culling and drag, the sprite meshes from a blank placeholder sheet
// (src/Resources/Sprites/Blank.png), progress and the screen fade. Builders shared with UiTests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValneZo;
using Xunit;

/// <summary>
/// Each test builds its components in code, advances the engine a set number of frames with
/// Engine.Run, and feeds touches and keys through InputFeed, UiTests or Program, then checks
/// meshes, layers and state; the tests assume 60 engine frames to a second.
/// </summary>
public class SpriteUiTests : HostTest
{
	// A sprite of the 64x64 sheet: pixel rect x, y, w, h.
	static SpriteSet.Sprite Sprite(string guid, float x, float y, float w, float h)
	{
		// Pixel values become normalised sheet coordinates by dividing by 64, so a sprite at x 32
		// has a source x of 0.5; the uv asserts below read these values back.
		return new SpriteSet.Sprite { textureGUID = guid, id = guid, source = new Rect(x / 64f, y / 64f, w / 64f, h / 64f),
			pixelSize = new Vector2(w, h), sourcePixelSize = new Vector2(w, h) };
	}

	static SpriteSet Sheet(params SpriteSet.Sprite[] sprites)
	{
		var set = ScriptableObject.CreateInstance<SpriteSet>();
		// Must match the 64 that Sprite divides by, or the uv values the tests expect would no
		// longer line up with the pixel rects.
		set.sheetWidth = set.sheetHeight = 64;
		// The texture is loaded by this path; the material test later expects it to be 64 pixels
		// wide.
		set.sheetPath = "Sprites/Blank";
		set.hasLowRes = false;
		set.translucentShader = Shader.Find("Unlit/Transparent");
		set.sprites.AddRange(sprites);
		return set;
	}

	// T on a new object, its fields set before Awake, as a scene holds them.
	static T Make<T>(string name, SpriteSet set, Action<T> setup = null) where T : Component
	{
		var go = new GameObject(name);
		// Unity runs Awake only when an inactive object is activated, so switching it off first
		// lets the setup run before Awake sees the fields.
		go.SetActive(false);
		var c = go.AddComponent<T>();
		// A null set leaves the component without a sprite set, as for the list helpers MultiList,
		// SpriteListSelection, SpriteListCulling and ListDragHandler.
		if (set != null) Set(c, "_spriteSet", set);
		if (setup != null) setup(c);
		go.SetActive(true);
		return c;
	}

	[Fact]
	public void SpriteButtonTypesFireSwapTheirSpriteAndCancelWhenReleasedOutside()
	{
		UiTests.SpriteCam();
		var set = Sheet(Sprite("up", 0, 0, 32, 32), Sprite("dn", 32, 0, 32, 32));
		var target = new GameObject("Target").AddComponent<UiTests.Target>();
		// Buttons stand 100 apart on x and are 32 pixels wide, so a touch at x + 10 hits only one
		// of them.
		Func<string, SpriteButton.ButtonType, float, Action<SpriteButton>, SpriteButton> button = (name, type, x, setup) =>
			Make<SpriteButton>(name, set, b => { b.type = type; b.defaultGUID = "up"; b.downGUID = "dn"; b.transform.position = new Vector3(x, 0, 0); setup(b); });
		var toggle = button("Toggle", SpriteButton.ButtonType.Toggle, 0, b => b.handler = "Target.Target.On");
		var oneShot = button("OneShot", SpriteButton.ButtonType.OneShot, 100, b => b.handler = "Target.Target.Click");
		int immediate = 0, repeat = 0;
		button("Immediate", SpriteButton.ButtonType.OneShotImmediate, 200, b => b.SetHandler(() => immediate++));
		button("Repeat", SpriteButton.ButtonType.Repeat, 300, b => b.SetHandler(() => repeat++));
		Engine.Run(1);
		// A uv x of 0 is the "up" sprite at sheet x 0; the "down" sprite reads 0.5, that is 32 /
		// 64.
		Assert.Equal(0f, MeshOf(toggle).uv[0].x);

		UiTests.Tap(10, 10); // the toggle flips its bool property and shows the down sprite
		Assert.True(toggle.down);
		Assert.True(target.on);
		Assert.Equal(0.5f, MeshOf(toggle).uv[0].x);
		UiTests.Tap(10, 10);
		Assert.False(target.on);
		Assert.Equal(0f, MeshOf(toggle).uv[0].x);

		InputFeed.TouchBegin(0, new Vector2(110, 10));
		Engine.Run(2);
		Assert.Equal(0.5f, MeshOf(oneShot).uv[0].x); // pressed
		Assert.Equal(0, target.clicks);
		InputFeed.TouchEnd(0, new Vector2(110, 10));
		Engine.Run(2);
		Assert.Equal(1, target.clicks); // fires on release
		Assert.Equal(0f, MeshOf(oneShot).uv[0].x);
		// The touch starts on the button but ends at y 200, far above its 32 pixels, so no click
		// is counted.
		UiTests.Drag(new Vector2(110, 10), new Vector2(110, 200)); // released outside: cancelled
		Assert.Equal(1, target.clicks);
		Assert.False(oneShot.down);

		InputFeed.TouchBegin(0, new Vector2(210, 10));
		Engine.Run(1);
		Assert.Equal(1, immediate); // fires on the press
		InputFeed.TouchEnd(0, new Vector2(210, 10));
		Engine.Run(2);
		Assert.Equal(1, immediate);

		Program.Tap(new Vector2(310, 10), 10); // fires each frame it is held
		// Asserted as at least ten, not exactly ten, so extra firings on the press or release
		// frames do not break it.
		Assert.True(repeat >= 10);
	}

	[Fact]
	public void InputTextFieldOpensTheKeyboardAndMirrorsTypingMaskedWhereSet()
	{
		UiTests.SpriteCam();
		var form = new GameObject("Form");
		form.SetActive(false);
		// Each field is a OneShot button carrying both the InputTextField and its BitmapText; they
		// sit under the inactive form so their private links are set before Awake.
		Func<string, float, bool, InputTextField> field = (name, y, password) =>
		{
			var button = UiTests.Button(name, InputButton.ButtonType.OneShot, new Vector3(100, y, 0), form.transform);
			var f = button.gameObject.AddComponent<InputTextField>();
			Set(f, "_openKeyboardButton", button);
			var label = button.gameObject.AddComponent<BitmapText>();
			Set(label, "_text", "");
			Set(f, "_bitmapText", label);
			Set(f, "_isPassword", password);
			Set(f, "_emptyText", "tap to type");
			// Only the Name field's enter event has a handler, so entered collects nothing from
			// the password field.
			Set(f, "_enterKeyEvent", "ENTERED_" + name);
			return f;
		};
		var name = field("Name", 100, false);
		var pin = field("Pin", 300, true);
		var entered = new List<string>();
		EventDispatcher.AddHandler("ENTERED_Name", (e, p) => entered.Add(((InputTextField)p).text));
		form.SetActive(true);
		Engine.Run(1);
		var nameText = name.GetComponent<BitmapText>();
		Assert.Equal("tap to type", nameText.text);

		UiTests.Tap(110, 110);
		Assert.NotNull(InputFeed.keyboard);
		Assert.True(TouchScreenKeyboard.visible);
		// A false last argument means the user is still typing; true ends the input, which hides
		// the keyboard and raises the enter event, as the asserts after the Engine.Run(3) check.
		Assert.True(InputFeed.KeyboardType("Ola", false));
		Engine.Run(1);
		Assert.Equal("Ola", nameText.text);
		Assert.Equal("Ola", name.text);
		InputFeed.KeyboardType("Ola N", true);
		Engine.Run(3);
		Assert.Equal("Ola N", nameText.text);
		Assert.False(TouchScreenKeyboard.visible);
		Assert.Equal(new[] { "Ola N" }, entered.ToArray());

		UiTests.Tap(110, 310); // the password field shows stars, the last typed character while typing
		InputFeed.KeyboardType("1234", false);
		Engine.Run(1);
		// While typing, every character but the last is masked: "1234" shows as three stars and a
		// 4.
		Assert.Equal("***4", pin.GetComponent<BitmapText>().text);
		InputFeed.KeyboardType("1234", true);
		Engine.Run(3);
		Assert.Equal("****", pin.GetComponent<BitmapText>().text);
		Assert.Equal("1234", pin.text);
	}

	[Fact]
	public void SnappingListRestsOnAnItemAfterAFling()
	{
		UiTests.SpriteCam();
		var list = UiTests.VerticalList(10);
		Set(list, "_isSnap", true);
		// Setup runs again so the list picks up the snap flag set after it was built.
		list.Setup();
		var scroll = list.scrollingContainer;
		// Items stand 50 apart on y; the slot check below divides by this spacing.
		Assert.Equal(new Vector2(200, 50), scroll.containerComponentsDistance);
		float start = scroll.container.localPosition.y;
		// Dragging toward the max position makes sure the container has room to move, whichever
		// end it starts at.
		float toward = scroll.containerMaxPos.y > start ? 1f : -1f;
		UiTests.Drag(new Vector2(100, 100), new Vector2(100, 100 + toward * 30), new Vector2(100, 100 + toward * 65));
		Engine.Run(240);
		float rest = scroll.container.localPosition.y;
		Assert.NotEqual(start, rest);
		// Slots are counted from the min position; a rest 123 above it gives 2.46 slots, 0.46 * 50
		// = 23 from a slot, which would fail the 5 pixel check.
		float slots = (rest - scroll.containerMinPos.y) / 50f;
		Assert.InRange(Mathf.Abs(slots - Mathf.Round(slots)) * 50f, 0f, 5f); // within the snap stop distance of a slot
	}

	[Fact]
	public void MultiListSwitchesItemSetsKeepingEachOnesScroll()
	{
		UiTests.SpriteCam();
		var list = UiTests.VerticalList(0);
		var multi = Make<MultiList>("Multi", null, m =>
		{
			Set(m, "_list", list);
			Set(m, "_hiddenLayerMask", (LayerMask)(1 << 9));
		});
		var scroll = list.scrollingContainer;
		multi.ChangeList("a");
		var a = Enumerable.Range(0, 10).Select(i => new GameObject("A" + i)).ToList();
		a.ForEach(go => multi.AddListItem("a", go));
		// The midpoint differs from both ends, so a restored scroll can't be mistaken for a clamp
		// to either end.
		float aPos = (scroll.containerMinPos.y + scroll.containerMaxPos.y) / 2f;
		scroll.PositionContainer(new Vector2(0, aPos));

		Assert.True(multi.ChangeList("b"));
		Assert.All(a, go => Assert.Equal(9, go.layer)); // hidden
		var b = Enumerable.Range(0, 4).Select(i => new GameObject("B" + i)).ToList();
		b.ForEach(go => multi.AddListItem("b", go));
		// The list holds only the current set's items: the 10 of "a" are hidden, not counted.
		Assert.Equal(4, list.itemCount);
		Assert.Equal(4, multi.currentListCount);
		float bPos = scroll.containerMaxPos.y;
		scroll.PositionContainer(new Vector2(0, bPos));

		multi.ChangeList("a");
		Assert.Equal(10, list.itemCount);
		// Layer 8 is the visible layer; the culling test also counts items on 8 as shown.
		Assert.All(a, go => Assert.Equal(8, go.layer));
		Assert.All(b, go => Assert.Equal(9, go.layer));
		Assert.Equal(aPos, scroll.container.localPosition.y, 2);
		multi.ChangeList("b");
		Assert.Equal(bPos, scroll.container.localPosition.y, 2);
	}

	[Fact]
	public void SpriteListSelectionSelectsByKeysAndATap()
	{
		UiTests.SpriteCam();
		var list = UiTests.VerticalList(0);
		var selection = Make<SpriteListSelection>("Selection", null, s => Set(s, "_list", list));
		var pressed = new List<string>();
		for (int i = 0; i < 5; i++)
		{
			var item = new GameObject("Item" + i);
			var button = Child<InputButton>(item, "Button" + i);
			// Toggle buttons stay down after the press, which is how the selected item is shown.
			button.type = InputButton.ButtonType.Toggle;
			string label = item.name;
			button.SetHandler(() => pressed.Add(label));
			list.AddListItem(item);
		}
		Engine.Run(1);
		Assert.Equal(0, selection.currentSelectedItemIndex); // the first added is selected and its button pressed
		Assert.Equal(new[] { "Item0" }, pressed.ToArray());
		Assert.True(list.items[0].GetComponentInChildren<InputButton>().down);

		InputFeed.KeyPress(KeyCode.RightArrow);
		Engine.Run(1);
		Assert.Equal(1, selection.currentSelectedItemIndex);
		Assert.False(list.items[0].GetComponentInChildren<InputButton>().down);
		Assert.True(list.items[1].GetComponentInChildren<InputButton>().down);
		InputFeed.KeyPress(KeyCode.Tab);
		Engine.Run(1);
		Assert.Equal(2, selection.currentSelectedItemIndex);
		InputFeed.KeyDown(KeyCode.LeftShift);
		// Shift held with Tab steps back: from 2 to 1.
		InputFeed.KeyPress(KeyCode.Tab);
		Engine.Run(1);
		InputFeed.KeyUp(KeyCode.LeftShift);
		Assert.Equal(1, selection.currentSelectedItemIndex);
		// From index 1, the first left goes to 0 and the second wraps to the last, 4.
		for (int i = 0; i < 2; i++)
		{
			InputFeed.KeyPress(KeyCode.LeftArrow);
			Engine.Run(1);
		}
		Assert.Equal(4, selection.currentSelectedItemIndex); // wraps round
		// Each change of selection presses the newly selected item's button, so the log follows
		// the selection order.
		Assert.Equal(new[] { "Item0", "Item1", "Item2", "Item1", "Item0", "Item4" }, pressed.ToArray());
		Engine.Run(30);

		// A tap that does not move selects the item nearest the top: the third, as the list scrolled to its
		// end to show the last one selected. The "did not move" measure is the touch-down point in the
		// list's space less the list's own position, so the tap goes at twice that position.
		list.transform.position = new Vector3(60, 60, 0);
		Engine.Run(1);
		// The list was moved to (60, 60), so the tap goes at (120, 120), twice that position.
		UiTests.Tap(120, 120);
		Assert.Equal(2, selection.currentSelectedItemIndex);
	}

	[Fact]
	public void SpriteListCullingHidesItemsScrolledOut()
	{
		UiTests.SpriteCam();
		var list = UiTests.VerticalList(0);
		var culling = Make<SpriteListCulling>("Culling", null, c =>
		{
			Set(c, "_list", list);
			// Items scrolled out are moved to layer 10 and back to 8 when they come into view.
			Set(c, "_cullingLayer", (LayerMask)(1 << 10));
		});
		Engine.Run(1);
		for (int i = 0; i < 10; i++) list.AddListItem(new GameObject("Item" + i));
		var scroll = list.scrollingContainer;
		Assert.Equal(10, list.itemCount); // culled items still count
		Func<int[]> shown = () => Enumerable.Range(0, 10).Where(i => list.items[i].gameObject.layer == 8).ToArray();

		// With items 50 apart, a view of this list holds three or four of them.
		scroll.PositionContainer(new Vector2(0, 75)); // the first items in view
		int[] atMin = shown();
		Assert.InRange(atMin.Length, 3, 4);
		Assert.All(Enumerable.Range(0, 10).Except(atMin), i => Assert.Equal(10, list.items[i].gameObject.layer));
		scroll.PositionContainer(new Vector2(0, 375)); // the last ones
		int[] atMax = shown();
		Assert.InRange(atMax.Length, 3, 4);
		// No item is visible at both positions, so the two views show opposite ends.
		Assert.Empty(atMin.Intersect(atMax)); // the other end of the list
	}

	// The screen y of the middle of a list item at x 100.
	static float ScreenY(SpriteList list, Transform item)
	{
		// Scans y 0 to 199; if the item isn't hit anywhere in that range, First throws and the
		// test fails there.
		var ys = Enumerable.Range(0, 200).Select(y => (float)y).Where(y => list.FindItemAtPosition(new Vector2(100, y)) == item).ToList();
		return (ys.First() + ys.Last()) / 2f;
	}

	[Fact]
	public void ListDragHandlerLiftsAnItemAfterAHoldAndDropsItInANewSlot()
	{
		UiTests.SpriteCam();
		var list = UiTests.VerticalList(3);
		var handler = Make<ListDragHandler>("Drag", null, d =>
		{
			Set(d, "_spriteList", list);
			Set(d, "_dragLayer", (LayerMask)(1 << 11));
			Set(d, "_dragTargetLayer", (LayerMask)(1 << 12));
			// A drag threshold of 2 pixels; the hold that lifts the item is judged by frames
			// below.
			Set(d, "_cancelOnDragThreshold", 2f);
			Set(d, "_dockScaleTween", new FloatTimeTween { min = 1f, max = 1.1f, time = 0.1f });
		});
		var ends = new List<int>();
		handler.onEndDrag += (i, t) => ends.Add(i);
		Engine.Run(1);
		var first = list.items[0];
		var from = new Vector2(100, ScreenY(list, first));
		var to = new Vector2(100, ScreenY(list, list.items[2]));

		InputFeed.TouchBegin(0, from);
		Engine.Run(10);
		// Ten frames, about 0.17 s, are too short a hold; the 40 frames counted after the next Run
		// are enough.
		Assert.Same(first, list.items[0]); // not yet: a short hold
		Engine.Run(30);
		Assert.NotSame(first, list.items[0]); // lifted: a placeholder holds its slot
		Assert.Equal(3, list.items.Count);
		Assert.Equal(11, first.gameObject.layer);
		// While lifted, the item is parented to the handler and is not in the list.
		Assert.Same(handler.transform, first.parent);
		for (int k = 1; k <= 5; k++)
		{
			InputFeed.TouchMove(0, Vector2.Lerp(from, to, k / 5f));
			Engine.Run(1);
		}
		// The lifted item follows the touch in world space, offset by (2, -2).
		Assert.Equal((Vector2)SpriteCamera.ScreenToWorldPoint(to) + new Vector2(2, -2), (Vector2)first.position);
		InputFeed.TouchEnd(0, to);
		Engine.Run(2);
		Assert.Equal(2, list.items.IndexOf(first)); // dropped in the new slot
		Assert.Equal(8, first.gameObject.layer);
		// onEndDrag reports the index the item was dropped at.
		Assert.Equal(new[] { 2 }, ends.ToArray());
		Assert.Equal(3, list.items.Count);
	}

	[Fact]
	public void SpriteImageAnimatesFramesWithMaterialsFromTheSheet()
	{
		var set = Sheet(Sprite("f0", 0, 0, 16, 16), Sprite("f1", 16, 0, 16, 16), Sprite("f2", 32, 0, 16, 16));
		Func<SpriteImage.LoopMode, SpriteImage> image = mode => Make<SpriteImage>("Image", set, s =>
		{
			// Speed 10 is ten animation frames a second.
			var anim = new SpriteImage.Animation { speed = 10f, loopMode = mode };
			foreach (var g in new[] { "f0", "f1", "f2" }) anim.frames.Add(new SpriteImage.Frame { spriteGUID = g });
			s.animations.Add(anim);
		});
		var looping = image(SpriteImage.LoopMode.Repeat);
		var once = image(SpriteImage.LoopMode.Once);
		// Frames are 16 pixels on the 64 sheet, a uv step of 0.25; times 4 gives the frame index,
		// so f1 at x 16 reads 0.25 * 4 = 1.
		Func<SpriteImage, float> u = s => MeshOf(s).uv[0].x * 4f; // the frame shown
		Assert.Equal(0f, u(looping));
		Assert.Equal(new Vector3(16, 16, 0), MeshOf(looping).vertices[2]);
		// Seven engine frames at 60 a second are just over 0.1 s: one animation frame.
		Engine.Run(7); // 10 frames a second
		Assert.Equal(1f, u(looping));
		// After 19 frames, about 0.32 s in all, the repeating one is past three frames and back at
		// f0, while the Once image has stopped on f2.
		Engine.Run(12);
		Assert.Equal(0f, u(looping)); // wrapped round
		Assert.Equal(2f, u(once));
		Assert.False(once.enabled); // stops on its last frame
		looping.SetFrame(2);
		Assert.Equal(2f, u(looping));

		// Both share the sheet's one translucent material, its texture loaded by path.
		var material = looping.GetComponent<MeshRenderer>().sharedMaterial;
		Assert.Same(material, once.GetComponent<MeshRenderer>().sharedMaterial);
		Assert.Same(set.GetMaterial(SpriteSet.MaterialType.Translucent, false), material);
		Assert.Equal(64, material.mainTexture.width);
		Assert.True(set.ContainsMaterial(material));
		// After Free the set builds a new material on the next request, so the old one is no
		// longer returned.
		set.Free();
		Assert.NotSame(material, set.GetMaterial(SpriteSet.MaterialType.Translucent, false));
	}

	[Fact]
	public void SpriteNumberLaysOutDigitsRightToLeftWithItsSign()
	{
		// Digit d sits at x d * 6, 6 pixels wide; the minus is 4 wide at x 60.
		var digits = Enumerable.Range(0, 10).Select(d => Sprite("d" + d, d * 6, 0, 6, 10)).ToList();
		digits.Add(Sprite("minus", 60, 0, 4, 10));
		var set = Sheet(digits.ToArray());
		var number = Make<SpriteNumber>("Number", set, n =>
		{
			n.guids = Enumerable.Range(0, 10).Select(d => "d" + d).ToArray();
			n.negPrefixGUID = "minus";
			Set(n, "_alignment", HorizontalAlignment.Left);
			Set(n, "_number", -305);
			Set(n, "_maxDigits", 5);
		});
		var mesh = MeshOf(number);
		// Each digit is a quad of four vertices; its uv x * 64 / 6 gives the digit, and the minus
		// at x 60 reads as 10.
		Func<int, int> digitAt = q => Mathf.RoundToInt(mesh.uv[q * 4].x * 64f / 6f);
		Assert.Equal(new[] { 5, 0, 3, 10 }, Enumerable.Range(0, 4).Select(digitAt).ToArray()); // right to left, then the sign
		// The ones digit runs from -6 to 0, the tens from -12, the hundreds from -18, and the 4
		// pixel minus from -22.
		Assert.Equal(-6f, mesh.vertices[0].x);   // ones digit ends at 0
		Assert.Equal(-18f, mesh.vertices[8].x);  // hundreds digit
		Assert.Equal(-22f, mesh.vertices[12].x); // the minus
		Assert.Equal(Vector3.zero, mesh.vertices[16]); // unused digit collapsed

		// Setting number rebuilds the mesh: 42 fills two quads and the third, vertex 8, collapses
		// to zero.
		number.number = 42;
		mesh = MeshOf(number);
		Assert.Equal(new[] { 2, 4 }, Enumerable.Range(0, 2).Select(digitAt).ToArray());
		Assert.Equal(Vector3.zero, mesh.vertices[8]);
	}

	[Fact]
	public void SplitTileAndStaticImagesBuildTheirQuads()
	{
		var set = Sheet(Sprite("frame", 0, 0, 30, 30), Sprite("tile", 32, 0, 20, 20));

		// 9-slice: 10px borders stay, the middle stretches to 100x60.
		var split = Make<SplitImage>("Split", set, s =>
		{
			Set(s, "_spriteGUID", "frame");
			// On the 30 pixel sprite, offsets 10 and 20 leave a 10 pixel border on each side and a
			// 10 pixel middle.
			Set(s, "_offsetMin", new Vector2(10, 10));
			Set(s, "_offsetMax", new Vector2(20, 20));
			Set(s, "_size", new Vector2(100, 60));
		});
		Engine.Run(1);
		var mesh = MeshOf(split);
		// Borders stay 10 wide, so the middle stretches from 10 to 90 across the 100 width.
		Assert.Equal(new[] { 0f, 10f, 90f, 100f }, mesh.vertices.Take(4).Select(v => v.x).ToArray());
		Assert.Equal(new[] { 0f, 10f, 50f, 60f }, new[] { 0, 4, 8, 12 }.Select(i => mesh.vertices[i].y).ToArray());
		Assert.Equal(new[] { 0f, 10f, 20f, 30f }, mesh.uv.Take(4).Select(v => v.x * 64f).ToArray());
		// Nine quads of two triangles, three indices each: 9 * 6 = 54.
		Assert.Equal(54, mesh.triangles.Length);

		// Tiling: 50x20 of a 20px tile is three tiles, the last one half cut.
		var tile = Make<SpriteTileImage>("Tile", set, t =>
		{
			Set(t, "_spriteGUID", "tile");
			Set(t, "_size", new Vector2(50, 20));
		});
		mesh = MeshOf(tile);
		// Three tiles of four vertices each.
		Assert.Equal(12, mesh.vertexCount);
		Assert.Equal(50f, mesh.vertices.Max(v => v.x), 3);
		Assert.Equal(20f, mesh.vertices.Max(v => v.y), 3);
		// The third tile covers only 10 of its 20 pixels, so its right uv ends at sheet x 32 + 10.
		Assert.Equal((32f + 10f) / 64f, mesh.uv[10].x, 4);

		// Static quads: placed and turned, drawn in z-depth order.
		var quads = Make<SpriteStaticImage>("Static", set);
		quads.spriteCount = 2;
		// The last argument is a depth; the frame at 1 comes before the tile at 5 in the mesh.
		quads.SetSprite(set.FindByGUID("tile"), 0, 5);
		quads.SetSprite(set.FindByGUID("frame"), 1, 1);
		quads.SetSpriteTransform(Matrix4x4.identity, new Vector2(100, 0), 90f, 0);
		quads.Apply();
		mesh = MeshOf(quads);
		Assert.Equal(new Vector3(30, 30, 0), mesh.vertices[2]); // the frame, nearer depth first
		// The tile's (20, 20) corner turned 90 degrees is (-20, 20), moved by 100 on x it is (80,
		// 20).
		Vector3 turned = mesh.vertices[6]; // tile corner (20,20) turned 90 degrees about its pivot, then moved to x 100
		Assert.Equal(80f, turned.x, 3);
		Assert.Equal(20f, turned.y, 3);
	}

	[Fact]
	public void ProgressBarAndTextShowProgress()
	{
		var bar = new GameObject("Bar");
		// Inactive while the ProgressText links are set, for the same reason as in Make.
		bar.SetActive(false);
		var progress = bar.AddComponent<ProgressBehaviour>();
		progress.tween = new TimeTween(TweenType.Lerp, 0.5f);
		var label = Child<BitmapText>(bar, "Percent");
		var text = label.gameObject.AddComponent<ProgressText>();
		Set(text, "_progress", progress);
		Set(text, "_text", label);
		Set(text, "_format", "{0:0}%");
		bar.SetActive(true);
		int completed = 0;
		progress.onCompleted += p => completed++;
		Engine.Run(1);
		// The bar's x scale is the shown progress.
		Assert.Equal(0f, bar.transform.localScale.x);
		Assert.Equal("0%", label.text);

		progress.progress = 0.5f;
		Engine.Run(15);
		// Fifteen frames are a quarter second, half of the 0.5 s tween, so the bar is part way to
		// 0.5.
		Assert.InRange(bar.transform.localScale.x, 0.1f, 0.45f); // on its way
		Engine.Run(30);
		Assert.Equal(0.5f, bar.transform.localScale.x, 3);
		Assert.Equal("50%", label.text);
		Assert.Equal(0, completed);
		progress.progress = 1f;
		// onCompleted fires when progress is set to 1, before the bar has moved there.
		Assert.Equal(1, completed);
		Engine.Run(40);
		Assert.Equal(1f, bar.transform.localScale.x, 3);
		Assert.Equal("100%", label.text);
	}

	[Fact]
	public void ScreenFadeFadesInAndOutLockingInputAndCallsBack()
	{
		var fade = ScreenFade.Instance;
		var done = new List<ScreenFade.FadeState>();
		fade.FadeIn(() => done.Add(fade.State), 0f, 0.1f);
		// Input stays locked while the screen is covered; FadeOut releases the lock at once.
		Assert.Equal(1, InputController.locks);
		Engine.Run(3);
		// Still fading after 3 frames; the callback has run by 13 frames.
		Assert.Equal(ScreenFade.FadeState.FadingIn, fade.State);
		Engine.Run(10);
		Assert.Equal(new[] { ScreenFade.FadeState.AllFadedIn }, done.ToArray());
		var cover = GuiFeed.Controls.Single(c => c.kind == "Texture");
		Assert.Equal(1f, cover.color.a);
		// The cover texture is drawn 2 pixels wider than the screen.
		Assert.Equal(Screen.width + 2, cover.rect.width);

		fade.FadeOut(() => done.Add(fade.State), 0f, 0.1f);
		Assert.Equal(0, InputController.locks);
		Engine.Run(6);
		Assert.InRange(GuiFeed.Controls.Single(c => c.kind == "Texture").color.a, 0.1f, 0.9f); // half way
		Engine.Run(10);
		Assert.Equal(ScreenFade.FadeState.AllFadedOut, done.Last());
		Assert.False(fade.isFading);
		// Once faded out, the cover is no longer drawn.
		Assert.DoesNotContain(GuiFeed.Controls, c => c.kind == "Texture");
	}
}
