// The ValneZo library: bitmap text laid out with the shipped plain font, dialog questions
// through the JSON serializer, tweens and the tween components, and the worked examples in the
// comments of Support and MathEx.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using ValneZo;
using ValneZo.Dialog;
using Xunit;

public class LibraryTests : HostTest
{
	// ---- Bitmap text ----

	// The shipped plain font: its BMFont description and its sheet, both under Resources/Fonts.
	// Every glyph is an 8x10 cell advancing 8; lines are 12 apart.
	static BitmapFont PlainFont()
	{
		var font = ScriptableObject.CreateInstance<BitmapFont>();
		font.sheetPath = "Fonts/Plain";
		font.BuildCharacters(Resources.Load<TextAsset>("Fonts/Plain").text, Resources.Load(font.sheetPath, typeof(Texture2D)) as Texture2D);
		return font;
	}

	static BitmapText Label(string text, HorizontalAlignment horizontal = HorizontalAlignment.Left,
		VerticalAlignment vertical = VerticalAlignment.Top, int lineWidth = 200, bool wrap = false)
	{
		var label = new GameObject("Label").AddComponent<BitmapText>();
		Set(label, "_font", PlainFont());
		Set(label, "_text", text);
		Set(label, "_horizontalAlignment", horizontal);
		Set(label, "_verticalAlignment", vertical);
		Set(label, "_lineWidth", lineWidth);
		Set(label, "_autoLineBreak", wrap);
		Engine.Step(1f / 60f);
		return label;
	}

	[Fact]
	public void BitmapTextBuildsOneQuadPerVisibleGlyphMeasuredAndAligned()
	{
		// Spaces advance without a quad; the size is the line's width by one line height.
		var left = Label("AB C");
		var mesh = MeshOf(left);
		Assert.Equal(12, mesh.vertices.Length);
		Assert.Equal(18, mesh.triangles.Length);
		Assert.Equal(new Vector2(32, 12), left.size);
		Assert.Equal(new Vector3(0, -10, 0), mesh.vertices[0]);
		Assert.Equal(new Vector3(8, 0, 0), mesh.vertices[2]);
		Assert.Equal(new Vector3(24, -10, 0), mesh.vertices[8]);
		Assert.NotNull(left.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);

		// Centre and right alignment shift the line by half and all of its width; vertical
		// centre and bottom lift the block by half and all of its height.
		Assert.Equal(new Vector3(-16, 6 - 10, 0), MeshOf(Label("AB C", HorizontalAlignment.Center, VerticalAlignment.Center)).vertices[0]);
		Assert.Equal(new Vector3(-32, 12 - 10, 0), MeshOf(Label("AB C", HorizontalAlignment.Right, VerticalAlignment.Bottom)).vertices[0]);
	}

	[Fact]
	public void BitmapTextWrapsWordsColoursByCodeAndRewritesItsBufferInPlace()
	{
		// Words wrap whole at the line width: "AAA BBB" is 56 wide, so BBB and CC start new lines.
		var wrapped = Label("AAA BBB CC", lineWidth: 40, wrap: true);
		var vertices = MeshOf(wrapped).vertices;
		Assert.Equal(32, vertices.Length);
		Assert.Equal(new Vector2(24, 36), wrapped.size);
		Assert.Equal(new Vector3(0, -12, 0), vertices[12 + 1]);
		Assert.Equal(new Vector3(0, -24, 0), vertices[24 + 1]);

		// ##RRGGBBAA colours the glyphs after it; the code itself draws nothing.
		var coloured = Label("A##FF0000FFBC");
		var colors = MeshOf(coloured).colors;
		Assert.Equal(12, colors.Length);
		Assert.Equal(Color.white, colors[0]);
		Assert.Equal(Color.red, colors[4]);
		Assert.Equal(Color.red, colors[11]);

		// A reserved buffer keeps its mesh and its size: the new text fills the front, the rest is emptied.
		var counter = Label("");
		counter.ReserveTextBuffer(4, "12");
		var mesh = MeshOf(counter);
		counter.UpdateTextBuffer("345");
		Assert.Same(mesh, MeshOf(counter));
		Assert.Equal("345", counter.text);
		Assert.Equal(new Vector2(24, 12), counter.size);
		Assert.Equal(16, mesh.vertices.Length);
		Assert.Equal(new Vector3(16, -10, 0), mesh.vertices[8]);
		Assert.Equal(Vector3.zero, mesh.vertices[12]);
		Assert.Equal(Vector3.zero, mesh.vertices[15]);
	}

	// ---- JSON ----

	[Fact]
	public void QuestionsSavedToAFileLoadBackTheSame()
	{
		var first = new Question { id = 1, title = "Snow", text = "Ready?", type = QuestionType.Waba, eventId = "start", position = new Vector3(1.5f, -2f, 0f) };
		first.options.Add(new Option { id = 7, text = "Yes \"sure\"", nextQuestions = new List<int> { 2, 3 }, eventId = "go" });
		first.options.Add(new Option { id = 8, text = "No" });
		var second = new Question { id = 2, title = "Ski", type = QuestionType.Image };
		string file = Path.Combine(Application.persistentDataPath, "questions.json");
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(file, QuestionUtility.Save(new List<Question> { first, second }));

		var loaded = QuestionUtility.Load(File.ReadAllText(file));

		Assert.Equal(2, loaded.Count);
		var q = loaded[0];
		Assert.Equal(new object[] { 1, "Snow", "Ready?", QuestionType.Waba, "start", new Vector3(1.5f, -2f, 0f) },
			new object[] { q.id, q.title, q.text, q.type, q.eventId, q.position });
		Assert.Equal(new[] { 7, 8 }, q.options.Select(o => o.id));
		Assert.Equal("Yes \"sure\"", q.options[0].text);
		Assert.Equal(new List<int> { 2, 3 }, q.options[0].nextQuestions);
		Assert.Equal("go", q.options[0].eventId);
		Assert.Empty(q.options[1].nextQuestions);
		Assert.Equal(QuestionType.Image, loaded[1].type);
		Assert.Empty(loaded[1].options);
	}

	// ---- Tweens ----

	[Fact]
	public void EveryTweenTypeButTheWavesEndsAtItsEndValue()
	{
		foreach (TweenType type in System.Enum.GetValues(typeof(TweenType)))
		{
			if (type == TweenType.SinWave || type == TweenType.CosWave) continue;
			Assert.Equal(2f, ValneZo.Math.Tween(-3f, 2f, 1f, type), 4);
			Assert.Equal(-3f, ValneZo.Math.Tween(-3f, 2f, 0f, type), 4);
			Near(new Vector3(4, 5, 6), ValneZo.Math.Tween(Vector3.one, new Vector3(4, 5, 6), 1f, type));
			Near((Vector4)Color.red, (Vector4)ValneZo.Math.Tween(Color.black, Color.red, 1f, type));
			var end = Quaternion.Euler(0, 90, 0);
			Assert.True(Quaternion.Angle(end, ValneZo.Math.Tween(Quaternion.identity, end, 1f, type)) < 0.1f, type.ToString());
		}
		// Past the end the non-wave tweens hold; a sine wave is back at its start after a whole period.
		Assert.Equal(2f, ValneZo.Math.Tween(-3f, 2f, 1.5f, TweenType.EaseEnd), 4);
		Assert.Equal(-3f, ValneZo.Math.Tween(-3f, 2f, 1f, TweenType.SinWave), 4);
	}

	[Fact]
	public void TweenComponentsMoveAndScaleFromMinToMaxOverTheirTime()
	{
		var mover = new GameObject("Mover");
		var position = mover.AddComponent<TweenLocalPositionOnStart>();
		Set(position, "_tween", new Vector3Tween(Vector3.zero, new Vector3(10, 0, 0), TweenType.Lerp, TweenType.Lerp));
		Set(position, "_time", 1f);
		Set(position, "_isOneShot", true);
		var scale = mover.AddComponent<TweenLocalScaleOnStart>();
		Set(scale, "_tween", new Vector3Tween(Vector3.one, new Vector3(3, 3, 3), TweenType.Lerp, TweenType.Lerp));
		Set(scale, "_time", 0.5f);

		Engine.Run(1);
		Assert.True(position.isTweening);
		Engine.Run(15);
		Assert.InRange(mover.transform.localPosition.x, 1f, 5f);
		Assert.InRange(mover.transform.localScale.x, 1.5f, 2.5f);

		Engine.Run(20);
		Assert.Equal(new Vector3(3, 3, 3), mover.transform.localScale);
		Assert.InRange(mover.transform.localPosition.x, 5f, 10f);

		Engine.Run(30);
		Assert.Equal(new Vector3(10, 0, 0), mover.transform.localPosition);
		Assert.False(position.isTweening);
		Assert.False(position.enabled);
		Assert.True(scale.enabled);
	}

	// ---- Support and MathEx: the examples their comments give ----

	[Fact]
	public void SupportCommentExamplesHold()
	{
		Assert.Equal(new Vector3(-1, 0, 0), Support.GetActualOffset(new Vector3(4, 2), new Vector3(1, 1), VerticalAlignment.Center, HorizontalAlignment.Center));

		var pixels = new[] { new Color(0f, 0.5f, 0f, 0.5f) };
		Support.NormalMapToInternal(pixels);
		Assert.Equal(new Color(0.5f, 0.5f, 1f, 1f), pixels[0]);

		InputFeed.SetScreen(960, 600, 326f);
		Assert.Equal(500f, Support.GUIToScreenPoint(new Vector3(0, 100, 0)).y);

		Assert.Equal("01:05:50", Support.FormatTime(65.5f));

		var a = new GameObject("A").transform;
		var b = new GameObject("B").transform;
		b.position = new Vector3(1.2f, 0, 0);
		Support.Relax(new[] { a, b }, 2f, 1);
		Near(new Vector3(-0.4f, 0, 0), a.position);
		Near(new Vector3(1.6f, 0, 0), b.position);

		var weld = new Mesh();
		weld.vertices = new[] { new Vector3(1.000001f, 0, 0), new Vector3(1.000004f, 0, 0), new Vector3(0, 1, 0) };
		weld.triangles = new[] { 0, 1, 2 };
		Vector3[] merged;
		int[] triangles;
		Support.BuildMergedMeshData(weld, out merged, out triangles);
		Assert.Equal(2, merged.Length);
		Assert.Equal(new[] { 0, 0, 1 }, triangles);

		a.position = new Vector3(-0.3f, 2.9f, 0);
		Support.Snap(a, 1f);
		Assert.Equal(new Vector3(-1, 2, 0), a.position);
		Assert.Equal(new Vector3(2, 4, 0), Support.SnapRound(new Vector3(2.5f, 3.5f, 0), 1, 1, 1));

		Assert.Equal(5f, Support.MaxComponentDistance(Vector2.zero, new Vector2(3, -5)));
		Assert.Equal(new Vector2(1, 0), Support.GetClosestPointOnLine(Vector2.zero, new Vector2(4, 0), new Vector2(1, 3), false));
		Assert.Equal(350f, Support.ClampEulerAngle(340f, -10f, 10f));
		Assert.True(Support.BitSet((byte)2, 33));
		Assert.Equal("b/c.txt", Support.GetLastDirectoryAndFilename("a/b/c.txt"));
	}

	[Fact]
	public void MathExCommentExamplesHold()
	{
		Assert.Equal(new Vector2(0, 1), MathEx.LineNormal(Vector2.zero, new Vector2(1, 0)));

		var hit = Vector2.zero;
		Assert.True(MathEx.LineIntersection(new Vector2(0, 0), new Vector2(4, 2), new Vector2(0, 2), new Vector2(4, 0), ref hit));
		Assert.Equal(new Vector2(2, 1), hit);

		Assert.Equal(330f, MathEx.Mod(-30f, 360f));
		Assert.Equal(20f, MathEx.SnapValue(22.2f, 5f));
		Assert.Equal(10f, MathEx.SnapValue(7.5f, 5f));
		Assert.Equal(10f, MathEx.SnapValue(12.5f, 5f));
	}
}
