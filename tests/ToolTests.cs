// Asset tools, gizmos and the remote touch device: the texture packer, sprite meshes, scaled
// copies and bitmap font descriptions; gizmos opened for handlers and picked by touches; the projectile arc
// drawn through DebugGUI; RPInput serving the remote touch device stand-in on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using ValneZo;
using Xunit;

public class ToolTests : HostTest
{
	static Texture2D Filled(int width, int height, Color color)
	{
		var texture = new Texture2D(width, height);
		texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
		texture.Apply();
		return texture;
	}

	static void Near(Color expected, Color actual)
	{
		Assert.True(Mathf.Abs(expected.r - actual.r) < 0.02f && Mathf.Abs(expected.g - actual.g) < 0.02f
			&& Mathf.Abs(expected.b - actual.b) < 0.02f && Mathf.Abs(expected.a - actual.a) < 0.02f, "expected " + expected + " got " + actual);
	}

	// ---- Texture tools ----

	[Fact]
	public void PackerPutsEachTextureWhereItsRectSaysAndTrimsTransparentEdges()
	{
		var red = Filled(20, 10, Color.red);
		var green = Filled(10, 30, Color.green);
		// A 32x32 texture, transparent but for an 8x8 blue block at (10, 12): trimmed to 10x10 at (9, 11).
		var blue = Filled(32, 32, new Color(0f, 0f, 0f, 0f));
		for (int y = 12; y < 20; y++)
			for (int x = 10; x < 18; x++)
				blue.SetPixel(x, y, Color.blue);

		var packer = new TexturePacker { shrinkWrapSources = true };
		Assert.True(packer.PackTextures(new[] { red, green, blue }));
		var sheet = packer.result;
		Assert.Equal(TextureWrapMode.Clamp, sheet.wrapMode);
		Assert.Equal(3, packer.packedRects.Length);

		var colors = new[] { Color.red, Color.green, Color.blue };
		var pixelRects = new List<RectInt>();
		for (int i = 0; i < 3; i++)
		{
			var packed = packer.packedRects[i];
			var rect = new RectInt(Mathf.RoundToInt(packed.packedRect.x * sheet.width), Mathf.RoundToInt(packed.packedRect.y * sheet.height),
				Mathf.RoundToInt(packed.packedRect.width * sheet.width), Mathf.RoundToInt(packed.packedRect.height * sheet.height));
			Assert.Equal(packed.width, rect.width);
			Assert.Equal(packed.height, rect.height);
			Assert.DoesNotContain(pixelRects, r => r.Overlaps(rect));
			pixelRects.Add(rect);
			if (i < 2)
			{
				for (int y = rect.y; y < rect.y + rect.height; y++)
					for (int x = rect.x; x < rect.x + rect.width; x++)
						Near(colors[i], sheet.GetPixel(x, y));
			}
			else
			{
				// The trimmed block keeps a one-pixel transparent border and its offset into the source.
				Assert.Equal(new[] { 10, 10, 9, 11, 32, 32 }, new[] { packed.width, packed.height, packed.padX, packed.padY, packed.sourceWidth, packed.sourceHeight });
				Near(new Vector3(9f / 32f, 11f / 32f), packed.GetNormalizedPadding());
				Near(Color.blue, sheet.GetPixel(rect.x + 1, rect.y + 1));
				Near(Color.blue, sheet.GetPixel(rect.x + 8, rect.y + 8));
				Assert.Equal(0f, sheet.GetPixel(rect.x, rect.y).a);
			}
		}
		Assert.Equal(new[] { 20, 10 }, new[] { packer.packedRects[0].width, packer.packedRects[0].height });

		// Too big for the largest sheet allowed: packing fails.
		Assert.False(new TexturePacker { maxWidth = 32, maxHeight = 32 }.PackTextures(new[] { Filled(40, 8, Color.red) }));
	}

	struct RectInt
	{
		public int x, y, width, height;
		public RectInt(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Overlaps(RectInt o) { return x < o.x + o.width && o.x < x + width && y < o.y + o.height && o.y < y + height; }
	}

	[Fact]
	public void SpriteMeshBuilderSplitsOpaqueAndTranslucentPartsAndMeshDataMergesThem()
	{
		// 256x64: the left half opaque, the right half half-transparent.
		var texture = Filled(256, 64, new Color(1f, 1f, 1f, 0.5f));
		for (int y = 0; y < 64; y++)
			for (int x = 0; x < 128; x++)
				texture.SetPixel(x, y, Color.white);

		MeshData opaque, translucent;
		new SpriteMeshBuilder().BuildMesh(new ColorBuffer(texture, false, 1), out opaque, out translucent);

		// One opaque quad over the left half, in 0..1 units; the right half in four 64x32 translucent quads.
		Assert.Equal(2, SpriteMeshBuilder.opaqueTriangles);
		Assert.Equal(8, SpriteMeshBuilder.translucentTriangles);
		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(0.5f, 1, 0), new Vector3(0.5f, 0, 0) }, opaque.vertices);
		Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, opaque.triangles);
		Assert.Equal(new Vector2(0.5f, 1f), opaque.uvs[2]);
		Assert.Equal(16, translucent.vertices.Count);
		Assert.All(translucent.vertices, v => Assert.True(v.x >= 0.5f && v.x <= 1f));

		// Merged: the translucent triangles follow, offset past the opaque vertices; the uvs mapped into an atlas rect.
		var merged = opaque.CreateCopy();
		Assert.Equal(4, merged.Append(translucent));
		Assert.Equal(4, opaque.vertices.Count);
		Assert.Equal(20, merged.vertices.Count);
		Assert.Equal(new[] { 4, 5, 6, 6, 7, 4 }, merged.triangles.Skip(6).Take(6));
		merged.LerpUVs(new Rect(0.5f, 0.25f, 0.5f, 0.5f));
		Assert.Equal(new Vector2(0.75f, 0.75f), merged.uvs[2]);
		merged.ScaleVertices(2f);
		Assert.Equal(new Vector3(1f, 2f, 0f), merged.vertices[2]);

		Mesh mesh = merged.CreateMesh();
		Assert.Equal(merged.vertices, mesh.vertices);
		Assert.Equal(merged.uvs, mesh.uv);
		Assert.Equal(merged.triangles, mesh.triangles);
		Assert.All(mesh.colors, c => Assert.Equal(Color.white, c));

		GameObject built = merged.BuildMeshObject("Sprite", 3f);
		Assert.Equal(Vector3.one * 3f, built.transform.localScale);
		Assert.Equal(merged.triangles, built.GetComponent<MeshFilter>().sharedMesh.triangles);
		Assert.NotNull(built.GetComponent<MeshRenderer>());
		Assert.Null(new MeshData().BuildMeshObject("Empty", 1f));
	}

	[Fact]
	public void ScaledCopyHalvesAndDoublesTheSize()
	{
		var source = Filled(16, 16, Color.red);
		for (int y = 0; y < 16; y++)
			for (int x = 8; x < 16; x++)
				source.SetPixel(x, y, Color.blue);
		source.wrapMode = TextureWrapMode.Clamp;

		var half = TextureUtils.CreateScaledCopy(source, 0.5f);
		Assert.Equal(new[] { 8, 8 }, new[] { half.width, half.height });
		Near(Color.red, half.GetPixel(1, 4));
		Near(Color.blue, half.GetPixel(6, 4));

		var twice = TextureUtils.CreateScaledCopy(source, 2f);
		Assert.Equal(new[] { 32, 32 }, new[] { twice.width, twice.height });
		Near(Color.red, twice.GetPixel(6, 16));
		Near(Color.blue, twice.GetPixel(26, 16));

		// A scale giving no pixels: an unscaled copy.
		var same = TextureUtils.CreateScaledCopy(source, 0.01f);
		Assert.Equal(16, same.width);
		Assert.Equal(source.GetPixels(), same.GetPixels());
	}

	const string BmFont =
		"info face=\"Arial\" size=32 bold=0\n" +
		"common lineHeight=36 base=28 scaleW=256 scaleH=128 pages=1\n" +
		"char id=65 x=10 y=20 width=18 height=22 xoffset=1 yoffset=4 xadvance=20 page=0\r\n" +
		"char id=66 x=40 y=0 width=16 height=22 xoffset=2 yoffset=4 xadvance=18 page=0\n";


	static Mesh Text(BitmapFont font, string text)
	{
		float width, height;
		return font.BuildMesh(null, text, false, 0, 0, 1000, HorizontalAlignment.Left, VerticalAlignment.Top, false, 0f, false, Color.white, 1f, out width, out height);
	}

	[Fact]
	public void BitmapFontReadsABmFontTextAndAJsonDescription()
	{
		var sheet = new Texture2D(256, 128);
		var font = ScriptableObject.CreateInstance<BitmapFont>();
		font.BuildCharacters(BmFont, sheet);
		Assert.Equal(36, font.lineHeight);

		// "AB": A's quad at its offsets, B placed after A's advance; uvs from the sheet's size, rows from the bottom.
		var mesh = Text(font, "AB");
		Assert.Equal(8, mesh.vertices.Length);
		Assert.Equal(new Vector3(1, -26, 0), mesh.vertices[0]);
		Assert.Equal(new Vector3(19, -4, 0), mesh.vertices[2]);
		Assert.Equal(new Vector3(22, -26, 0), mesh.vertices[4]);
		Assert.Equal(new Vector2(10f / 256f, 86f / 128f), mesh.uv[0]);
		Assert.Equal(new Vector2(28f / 256f, 108f / 128f), mesh.uv[2]);
		Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4 }, mesh.triangles);

		// The JSON description: type, line height, spacing and the glyph table by code.
		string glyphs = string.Join(",", Enumerable.Repeat("{}", 65));
		string json = "{\"type\":\"FullColor\",\"lineHeight\":40,\"characterSpacing\":3,\"characters\":[" + glyphs +
			",{\"x\":10,\"width\":18,\"height\":22,\"offsetX\":1,\"offsetY\":4,\"advanceX\":20,\"u\":0.25,\"v\":0.5,\"uvWidth\":0.125,\"uvHeight\":0.25}]}";
		var texture = new Texture2D(64, 64);
		var loaded = BitmapFont.Create(texture, DictionaryReader.GetReader(json));
		Assert.Equal(40, loaded.lineHeight);
		Assert.Equal(ValneZo.Font.FontType.FullColor, loaded.type);
		Assert.Same(texture, loaded.material.mainTexture);
		var a = Text(loaded, "A");
		Assert.Equal(new Vector3(1, -26, 0), a.vertices[0]);
		Assert.Equal(new Vector2(0.25f, 0.5f), a.uv[0]);
		Assert.Equal(new Vector2(0.375f, 0.75f), a.uv[2]);
	}

	// ---- Gizmos ----

	class Tracker : IGizmoTracker
	{
		public Vector3 position;
		public Vector3 GetGizmoPosition() { return position; }
	}

	// The world object a gizmo handler stands for: it hears the handler's gizmo events.
	public class GizmoTarget : MonoBehaviour, IGizmoHandler
	{
		public List<string> events = new List<string>();
		public Transform gizmoTransform { get { return transform; } }
		public void OnGizmoAdded(IGizmo gizmo) { events.Add("added"); }
		public void OnGizmoClose(IGizmo gizmo) { events.Add("close"); }
		public void OnGizmoClosed(IGizmo gizmo) { events.Add("closed"); }
		public void OnGizmoOpen(IGizmo gizmo) { events.Add("open"); }
		public void OnGizmoOpened(IGizmo gizmo) { events.Add("opened"); }
		public bool CanGizmoSpawn(IGizmo gizmoPrefab) { return true; }
	}

	static DistanceGizmo Arrow(float angle, float distance)
	{
		var arrow = new DistanceGizmo { angle = angle, depth = -2f };
		arrow.distance = new FloatTween(0f, distance, TweenType.Lerp, TweenType.Lerp);
		arrow.scale = new Vector3Tween(Vector3.zero, Vector3.one, TweenType.Lerp, TweenType.Lerp);
		arrow.gizmo = new GameObject("ArrowGizmo");
		return arrow;
	}

	static GizmoHandlerComponent Handler(Tracker tracker, Vector2 size)
	{
		var handler = GizmoManager.Instance.CreateGizmoHandler(tracker).GetComponent<GizmoHandlerComponent>();
		handler.size = size;
		return handler;
	}

	[Fact]
	public void GizmoManagerOpensTweensAndClosesGizmosForAHandler()
	{
		new GameObject("GizmoManager").AddComponent<GizmoManager>();
		var tracker = new Tracker { position = new Vector3(100, 200, 0) };
		var handler = Handler(tracker, new Vector2(40, 20));
		var target = new GameObject("Target").AddComponent<GizmoTarget>();
		handler.SetWorldObject(target);
		Engine.Step(1f / 60f);
		Assert.Equal(tracker.position, handler.transform.position);

		var label = new PositionGizmo { verticalAlignment = VerticalAlignment.Top, horizontalAlignment = HorizontalAlignment.Center, offset = new Vector3(0, 10, 0) };
		label.gizmo = new GameObject("LabelGizmo");
		Assert.True(GizmoManager.Instance.Open(handler, handler.transform.position, Arrow(90f, 60f), label));
		Assert.Equal(2, handler.transform.childCount);
		var arrow = handler.transform.GetChild(0);
		Assert.Equal(Vector3.zero, arrow.localScale);
		Assert.Equal(new[] { "added", "added", "open", "open" }, target.events);
		Assert.True(GizmoManager.Instance.IsOpen(handler));

		// Half way through the quarter second the arrow is part way out; then it stands open, turned 90 degrees left of up.
		Engine.Run(8);
		Assert.InRange(arrow.localScale.x, 0.2f, 0.8f);
		Engine.Run(20);
		Near(Vector3.one, arrow.localScale, 0.1f);
		Near(new Vector3(-60, 0, -2), arrow.localPosition, 2.1f);
		var offset = handler.actualOffset;
		Near(new Vector3(offset.x + 20, offset.y + 20 + 10, 0), handler.transform.GetChild(1).localPosition, 2.1f);
		Assert.Equal(2, target.events.Count(e => e == "opened"));

		// The handler follows its tracker, the gizmos with it.
		tracker.position = new Vector3(300, 100, 0);
		Engine.Step(1f / 60f);
		Near(new Vector3(240, 100, -2), arrow.position, 2.1f);

		Assert.True(GizmoManager.Instance.Close(handler));
		Assert.False(GizmoManager.Instance.IsOpen(handler));
		Engine.Run(30);
		Near(Vector3.zero, arrow.localScale);
		Assert.Equal(2, target.events.Count(e => e == "closed"));

		// Opened again: the same gizmos, not spawned anew; destroyed: gone and forgotten.
		Assert.False(GizmoManager.Instance.Open(handler, Vector3.zero, Arrow(0f, 10f)));
		Assert.Equal(2, handler.transform.childCount);
		Assert.True(GizmoManager.Instance.DestroyGizmos(handler));
		Engine.Step(1f / 60f);
		Assert.Equal(0, handler.transform.childCount);
		Assert.False(GizmoManager.Instance.Open(handler));
	}

	[Fact]
	public void InputGizmoManagerPicksTheHandlerUnderATouchKeepsTwoOpenAndMovesItWithTheTouch()
	{
		Program.Start();
		new GameObject("GizmoManager").AddComponent<GizmoManager>();
		var inputGizmos = new GameObject("InputGizmoManager").AddComponent<InputGizmoManager>();
		var trackers = new List<Tracker>();
		var handlers = new List<GizmoHandlerComponent>();
		foreach (var screen in new[] { new Vector2(200, 200), new Vector2(480, 320), new Vector2(760, 440) })
		{
			var tracker = new Tracker { position = SpriteCamera.ScreenToWorldPoint(screen) };
			trackers.Add(tracker);
			var handler = Handler(tracker, new Vector2(80, 80));
			handler.stretchable.horizontalAlignment = HorizontalAlignment.Center;
			handler.stretchable.verticalAlignment = VerticalAlignment.Center;
			handlers.Add(handler);
		}
		Engine.Step(1f / 60f);

		// The game's side: a touch down picks the handler under it; while held, that handler follows the touch.
		var held = new Dictionary<int, int>();
		InputController.Instance.Register(e =>
		{
			int finger = InputController.Instance.currentEvent.index;
			int under = handlers.FindIndex(h => h.transform.IsScreenPointInsideSquare(h.size, h.actualOffset, e.pos));
			if (e.type == InputEvent.Down && under >= 0)
			{
				held[finger] = under;
				inputGizmos.UpdateGizmo(handlers[under], true, e.pos, Arrow(0f, 50f));
				return true;
			}
			if (e.type == InputEvent.Hold && held.ContainsKey(finger))
				trackers[held[finger]].position = SpriteCamera.ScreenToWorldPoint(e.pos);
			if (e.type == InputEvent.Up)
				held.Remove(finger);
			return false;
		}, new Depth());

		InputFeed.TouchBegin(0, new Vector2(210, 190));
		Engine.Run(2);
		InputFeed.TouchBegin(1, new Vector2(480, 330));
		Engine.Run(20);
		Assert.Equal(2, inputGizmos.currentGizmoCount);
		Assert.True(GizmoManager.Instance.IsOpen(handlers[0]));
		Assert.True(GizmoManager.Instance.IsOpen(handlers[1]));

		// A third touch: at most two open, so the first handler's gizmos close.
		InputFeed.TouchBegin(2, new Vector2(750, 450));
		Engine.Run(20);
		Assert.Equal(2, inputGizmos.currentGizmoCount);
		Assert.False(GizmoManager.Instance.IsOpen(handlers[0]));
		Assert.True(GizmoManager.Instance.IsOpen(handlers[2]));

		// Dragging the third touch moves its handler with it.
		InputFeed.TouchMove(2, new Vector2(600, 100));
		Engine.Run(2);
		Near(SpriteCamera.ScreenToWorldPoint(new Vector2(600, 100)), handlers[2].transform.position);
		Near(SpriteCamera.ScreenToWorldPoint(new Vector2(480, 330)), handlers[1].transform.position);

		// Removed: its gizmos destroyed and its slot freed.
		inputGizmos.RemoveGizmo(handlers[2]);
		Assert.Equal(1, inputGizmos.currentGizmoCount);
		for (int finger = 0; finger < 3; finger++) InputFeed.TouchEnd(finger, new Vector2(600, 100));
		Engine.Run(2);
		inputGizmos.Clear();
		Assert.Equal(0, inputGizmos.currentGizmoCount);
		Assert.False(GizmoManager.Instance.IsOpen(handlers[1]));
	}

	[Fact]
	public void ProjectileArcIsDrawnThroughDebugGui()
	{
		Program.Start();
		var from = new GameObject("From").transform;
		var to = new GameObject("To").transform;
		from.position = new Vector3(0, 0, 0);
		to.position = new Vector3(30, 5, 40);
		var test = new GameObject("ProjectileTest").AddComponent<ProjectileTest>();
		Set(test, "_from", from);
		Set(test, "_to", to);
		Set(test, "_velocity", 25f);
		Engine.Run(2);

		// The label at the start: distance 50 over the ground, the speed and the launch angle.
		var angle = ProjectileMath.AngleToHitPoint(25f, 50f, 5f).x;
		Assert.Contains(GuiFeed.Controls, c => c.text == "dist: 50\nVel: 25\nAngle: " + Mathf.FloorToInt(angle));

		// The arc: 20 segments joined end to end, from the start, rising above both ends, down to the target.
		var entries = (System.Collections.IDictionary)typeof(DebugGUI).GetField("_positionEntries", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(DebugGUI.Instance);
		var segments = new Dictionary<Vector3, Vector3>();
		foreach (System.Collections.DictionaryEntry e in entries)
		{
			var values = (List<Vector3>)e.Value.GetType().GetField("values").GetValue(e.Value);
			if (values != null) segments[(Vector3)e.Key] = values[0];
		}
		Assert.Equal(20, segments.Count);
		var point = from.position;
		float top = 0f;
		for (int i = 0; i < 20; i++)
		{
			point = segments[point];
			top = Mathf.Max(top, point.y);
		}
		Near(to.position, point, 0.05f);
		Assert.True(top > 5f);
	}

	// ---- The remote touch device ----

	[Fact]
	public void RPInputTakesTouchesFromTheDeviceAndSendsScreenshotsBack()
	{
		Program.Start();
		Engine.Step(1f / 60f);
		var rp = UnityEngine.Object.FindObjectOfType<RPInput>();

		var events = new List<string>();
		InputController.Instance.Register(e => { events.Add(e.type + " " + InputController.Instance.currentEvent.index + " " + e.pos); return false; }, new Depth());

		// A 480x320 device: its touches land at twice the position on the 960x640 screen.
		using (var device = new RemoteTouchDevice(480, 320))
		{
			Assert.True(Until(() => RPInput.touchCount == 0 && device.Screenshots.Count > 0));
			device.Begin(3, 100, 50);
			Assert.True(Until(() => RPInput.touchCount == 1));
			Engine.Run(2);
			Assert.Equal(new Vector2(200, 100), RPInput.GetTouch(0).position);
			device.Move(3, 120, 60);
			Assert.True(Until(() => RPInput.GetTouch(0).phase == TouchPhase.Moved));
			Engine.Run(1);
			device.End(3, 120, 60);
			Assert.True(Until(() => RPInput.touchCount == 0));

			Assert.Equal("Down 3 (200.0, 100.0)", events[0]);
			Assert.Contains("Hold 3 (200.0, 100.0)", events);
			Assert.Contains("Hold 3 (240.0, 120.0)", events);
			Assert.Equal("Up 3 (240.0, 120.0)", events.Last());

			// Screenshots: 256x128 grey frames of the screen (black: nothing draws), then PNG when asked.
			var shot = device.WaitForScreenshot(5000);
			Assert.Equal(new[] { 256, 128 }, new[] { shot.Width, shot.Height });
			Assert.Equal(256 * 128, shot.Pixels.Length);
			Assert.All(shot.Pixels, b => Assert.Equal(0, b));

			rp.pngEncode = true;
			RemoteTouchDevice.Shot png = null;
			Assert.True(Until(() => (png = device.Screenshots.FirstOrDefault(s => s.Png != null)) != null));
			var decoded = new Texture2D(1, 1);
			Assert.True(decoded.LoadImage(png.Png));
			Assert.Equal(new[] { 256, 128 }, new[] { decoded.width, decoded.height });

			// Kept across levels: a device tap reaches the game level's pause button.
			Program.Execute("click \"Start game\"");
			var pause = Program.ScreenPoint("BtnPause") / 2f;
			device.Begin(1, (int)pause.x, (int)pause.y);
			Assert.True(Until(() => RPInput.touchCount == 1));
			device.End(1, (int)pause.x, (int)pause.y);
			Assert.True(Until(() => Time.timeScale == 0f));
		}
	}
}
