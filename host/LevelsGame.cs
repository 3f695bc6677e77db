// The engine's part of the game level and the level "MainMenu": the objects and field values the scenes
// held. The game level: GameManager with the stages in play order (slalom, cross-country, ski jump), each
// stage with its camera and character, the snowballers and snowball pickups, the HUD under the sprite
// camera, and the ski jump hill, which delivers the jumper's ground contact (Physics2D) as the engine would.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Levels
{
	/// <summary>
	/// Child copies the parent's layer, so every object built under a GuiCamera lands on this
	/// layer; the HUD camera draws only this layer, and the stage cameras draw everything except
	/// it.
	/// </summary>
	public const int GuiLayer = 8;
	/// <summary>
	/// The ski jump hill sits on this layer, and SkiJumpHill.Raycast only answers masks that
	/// include it, e.g. 1 &lt;&lt; 18.
	/// </summary>
	public const int HillLayer = 18;

	/// The HUD's font: the plain BMFont sheet shipped under Resources/Fonts.
	static partial void RegisterGamePrefabs()
	{
		// Built on first load; Levels.Text loads this path for every label, so it must be
		// registered before any level or dialog builds text, which Register's call order ensures.
		Resources.Register("Fonts/PlainFont", () =>
		{
			var font = ScriptableObject.CreateInstance<BitmapFont>();
			font.name = "PlainFont";
			font.sheetPath = "Fonts/Plain";
			// The glyph table and the sheet texture are both read from the same Resources path,
			// Fonts/Plain.
			font.BuildCharacters(Resources.Load<TextAsset>("Fonts/Plain").text, Resources.Load<Texture2D>("Fonts/Plain"));
			return font;
		});
	}

	static partial void RegisterGameLevel()
	{
		// Only the builder is stored here; BuildGameLevel runs each time the engine loads "Game".
		Engine.RegisterLevel("Game", BuildGameLevel);
	}

	static partial void RegisterMainMenuLevel()
	{
		Engine.RegisterLevel("MainMenu", () =>
		{
			// Each level gets its own GUI camera, and the menu's content, as its child, takes the
			// GUI layer.
			var hudCamera = GuiCamera();
			var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
			menu.gameObject.AddComponent<SetMusicState>().musicState = "MENU";
			var content = Child("MainMenuContent", hudCamera.gameObject, 0f, 0f);
			Set(menu, "_content", content);
			// Levels.Button offsets the hit area by half its size, so (0, 60) and (0, -60) are the
			// buttons' centres, 120 apart.
			Set(menu, "_btnPlay", Button("BtnPlay", content, 0f, 60f, 240f, 80f));
			Set(menu, "_btnHighscore", Button("BtnHighscore", content, 0f, -60f, 240f, 80f));
			// Each level builds its own sound event controller.
			AddAudioEvents();
		});
	}

	static void BuildGameLevel()
	{
		// The layer names are set before any object is created.
		LayerMask.SetLayerName(GuiLayer, "GUI");
		LayerMask.SetLayerName(HillLayer, "Hill");
		var manager = new GameObject("GameManager").AddComponent<GameManager>();

		// Slalom: the skier goes along -x from the origin, turning between z -3 and 3; the camera rides behind it.
		var slalom = new GameObject("SlalomStage").AddComponent<GameStage>();
		// The stages sit at the origin, so the characters' local and world positions agree until
		// set explicitly.
		var skier = Child("SlalomCharacter", slalom.gameObject, 0f, 0f).AddComponent<SlalomCharacter>();
		skier.maxTurnLocation = 3f;
		skier.minTurnLocation = -3f;
		skier.animator = skier.gameObject.AddComponent<Animator>();
		skier.particle = Child("SnowSpray", skier.gameObject, 0f, 0f).AddComponent<ParticleSystem>();
		slalom.stageCamera = StageCamera("SlalomCamera", skier.gameObject, new Vector3(8f, 3f, 0f));

		// Cross-country: the skier goes along -x from z 200.
		var crossCountry = new GameObject("CrossCountryStage").AddComponent<GameStage>();
		var runner = Child("CrossCountryCharacter", crossCountry.gameObject, 0f, 0f).AddComponent<CrossCountryCharacter>();
		// This sets the world position after parenting, overriding the zero local position that
		// Child gave.
		runner.transform.position = new Vector3(0f, 0f, 200f);
		crossCountry.stageCamera = StageCamera("CrossCountryCamera", runner.gameObject, new Vector3(8f, 3f, 0f));

		// Snowballers must come after the stage cameras are assigned, because each ball targets
		// its stage's camera transform.
		var snowballers = new List<Snowballer>
		{
			Snowballer("Snowballer1", slalom, new Vector3(-28f, -1.5f, 5f)),
			Snowballer("Snowballer2", slalom, new Vector3(-48f, -1.5f, -5f)),
			Snowballer("Snowballer3", crossCountry, new Vector3(-25f, -1.5f, 205f)),
		};
		// The pickups are bare positioned objects, handed to the GameManager as they are.
		var pickups = new List<GameObject>
		{
			Pickup("Snowball1", slalom, new Vector3(-12f, 0f, 3f)),
			Pickup("Snowball2", slalom, new Vector3(-22f, 0f, -3f)),
			Pickup("Snowball3", slalom, new Vector3(-40f, 0f, 3f)),
			Pickup("Snowball4", crossCountry, new Vector3(-10f, 0f, 200f)),
			Pickup("Snowball5", crossCountry, new Vector3(-20f, 0f, 200f)),
		};

		var skiJump = BuildSkiJump();

		// The array order is the play order.
		manager.stages = new GameStage[] { slalom, crossCountry, skiJump };
		manager.slalomGameStage = slalom;
		manager.crossCountryGameStage = crossCountry;
		manager.skiJumpGameStage = skiJump;
		manager.slalomCharacter = skier;
		manager.crossCountryCharacter = runner;
		// These are the two stage lengths the GameManager is given, in world units.
		manager.slalomLength = 60f;
		manager.crossCountryLength = 50f;
		manager.snowballers = snowballers.ToArray();
		manager.snowballPickups = pickups.ToArray();

		// The HUD receives the cross-country runner as its character.
		BuildHud(runner);
		AddAudioEvents();
	}

	static SkiJumpGameStage BuildSkiJump()
	{
		var stage = new GameObject("SkiJumpStage").AddComponent<SkiJumpGameStage>();
		var camera = Child("SkiJumpCamera", stage.gameObject, 0f, 0f).AddComponent<Camera>();
		camera.transform.position = new Vector3(100f, 42f, -83f);
		// The stage camera sees every layer except the GUI layer, so the HUD is drawn only by the
		// sprite camera.
		camera.cullingMask = ~(1 << GuiLayer);
		stage.stageCamera = camera;

		var jumper = Child("SkiJumpCharacter", stage.gameObject, 0f, 0f).AddComponent<SkiJumpCharacter>();
		// At x 95 the hill's first segment gives Lerp(15, 45, (95-70)/(100-70)) = 40, so the
		// jumper starts exactly on the in-run, and the hill's first fixed step sends it
		// OnCollisionEnter2D.
		jumper.transform.position = new Vector3(95f, 40f, -73f);
		// The 45 degree tilt matches the in-run's slope, which drops 30 over 30 units of x.
		jumper.transform.rotation = Quaternion.Euler(0f, 0f, 45f);
		// The Rigidbody2D must exist here, because the hill reads it through GetComponent further
		// down.
		jumper.gameObject.AddComponent<Rigidbody2D>();
		jumper.animator = jumper.gameObject.AddComponent<Animator>();
		jumper.CowModel = Child("CowModel", jumper.gameObject, 0f, 0f).transform;
		var model = Anim(jumper.CowModel.gameObject, "CowAnimation", "Trick", 0.5f);
		Set(jumper, "_animation", model);
		// The reset clip is the model's only clip, Trick.
		Set(jumper, "_resetClip", model.clip);
		stage.character = jumper;

		var recognizer = Child("GestureRecognizer", stage.gameObject, 0f, 0f).AddComponent<PointCloudRegognizer>();
		Set(jumper, "_recognizer", recognizer);
		// Each letter needs a Resources/Gestures/<letter> text asset and a matching
		// _gesture<letter> field on the jumper, or Set throws MissingFieldException; the
		// recognizer gets all six templates, and each field a list of just its own.
		foreach (var letter in new[] { "L", "I", "T", "A", "G", "O" })
		{
			var template = PointCloudGestureTemplate.FromText(letter, Resources.Load<TextAsset>("Gestures/" + letter).text);
			recognizer.Templates.Add(template);
			Set(jumper, "_gesture" + letter, new List<PointCloudGestureTemplate> { template });
		}

		// The judges stand 2 apart at y 3, z -75, in front of the ski jump camera at z -83.
		stage.score01 = Judge("Judge1", stage, -6f);
		stage.score02 = Judge("Judge2", stage, -4f);
		stage.score03 = Judge("Judge3", stage, -2f);

		// In-run 45 degrees down to x 70, take-off at x 57, landing hill from (56, 0) down to x -20, then the out-run.
		var hill = Child("SkiJumpHill", stage.gameObject, 0f, 0f).AddComponent<SkiJumpHill>();
		hill.gameObject.layer = HillLayer;
		// The Collider2D is what Raycast reports as the hit's collider.
		hill.gameObject.AddComponent<Collider2D>();
		hill.body = jumper.GetComponent<Rigidbody2D>();
		// The points must run from high x to low x, because Ground and Raycast walk consecutive
		// pairs and Ground only matches when a.x >= x >= b.x.
		hill.points = new[] { new Vector2(100f, 45f), new Vector2(70f, 15f), new Vector2(57f, 12f), new Vector2(56f, 0f),
			new Vector2(-20f, -50f), new Vector2(-40f, -60f), new Vector2(-400f, -60f) };
		return stage;
	}

	static void BuildHud(CrossCountryCharacter runner)
	{
		var hudCamera = GuiCamera();
		// HUD positions are local to the sprite camera.
		var hud = Child("GameHUD", hudCamera.gameObject, 0f, 0f).AddComponent<GameHUD>();
		hud.gameObject.AddComponent<AudioSource>();
		var root = hud.gameObject;
		// Hiding HudHider hides the whole HUD content, while the pause menu and hit marker hang
		// directly under the root and are unaffected.
		var hider = Child("HudHider", root, 0f, 0f);
		var gui = Child("HudContent", hider, 0f, 0f);
		Set(hud, "_hiderGUI", hider.AddComponent<Hideable>());
		Set(hud, "_character", runner);

		var slalom = Child("HudSlalom", gui, 0f, 0f);
		var crossCountry = Child("HudCrossCountry", gui, 0f, 0f);
		var twinTip = Child("HudTwinTip", gui, 0f, 0f);
		var snowballs = Child("HudSnowballs", gui, -380f, 260f);
		Set(hud, "_hudSlalom", slalom);
		Set(hud, "_hudCrossCountry", crossCountry);
		Set(hud, "_hudTwinTip", twinTip);
		Set(hud, "_hudSnowballs", snowballs);
		Set(hud, "_slalomStartCounterAnim", Anim(slalom, "SlalomCountdown", "Countdown", 3f));
		var slalomTutorial = Anim(slalom, "SlalomTutorial", "SwipeLeft", 1f);
		slalomTutorial.AddClip(Clip("SwipeRight", 1f), "SwipeRight");
		Set(hud, "_slalomTutorial", slalomTutorial.gameObject);

		Set(hud, "_numScore", Text("ScoreText", gui, 380f, 260f));
		var addScore = Text("AddScoreText", gui, 380f, 200f);
		// With a null name the Animation goes on the score text itself rather than on a new child.
		Anim(addScore.gameObject, null, "AddScore", 1f);
		Set(hud, "_numAddScore", addScore);
		Set(hud, "_numSnowballs", Text("SnowballText", snowballs, 40f, 0f));
		Set(hud, "_pickupSnowballAnim", Anim(snowballs, "SnowballPulse", "Pulse", 0.5f));
		Set(hud, "_snowballPickup", Anim(snowballs, "SnowballPickup", "Pickup", 0.5f));
		var snowballHint = Child("SnowballHintHider", gui, 0f, 0f);
		Set(hud, "_tutorialSnowBallHider", snowballHint.AddComponent<Hideable>());
		Set(hud, "_tutorialSnowball", Anim(snowballHint, "SnowballHint", "TapHint", 1f).gameObject);
		// The snowball hint starts hidden.
		snowballHint.GetComponent<Hideable>().Hide();
		Set(hud, "_hitMarker", Anim(root, "HitMarker", "Marker", 1f).gameObject);

		// Cross-country: hold buttons, their sliders (a miss once held past the 1 s clip), flashes and hints.
		Set(hud, "_btnCrossCountryL", Button("BtnCrossCountryLeft", crossCountry, -300f, -180f, 240f, 240f));
		Set(hud, "_btnCrossCountryR", Button("BtnCrossCountryRight", crossCountry, 300f, -180f, 240f, 240f));
		Set(hud, "_txtLeftHoldScore", Text("LeftHoldText", crossCountry, -300f, 0f));
		Set(hud, "_txtRightHoldScore", Text("RightHoldText", crossCountry, 300f, 0f));
		Set(hud, "_crossCountryLIndicator", Child("LeftIndicator", crossCountry, -300f, 60f).AddComponent<SpriteImage>());
		Set(hud, "_crossCountryRIndicator", Child("RightIndicator", crossCountry, 300f, 60f).AddComponent<SpriteImage>());
		var speedHider = Child("SpeedIndicator", gui, 0f, 240f).AddComponent<Hideable>();
		Set(hud, "_speedIndicatorHider", speedHider);
		Set(hud, "_animSpeed", Anim(Child("SpeedGauge", speedHider.gameObject, 0f, 0f), null, "Speed", 1f));
		var progress = Child("SpeedProgress", speedHider.gameObject, 0f, -30f).AddComponent<MeshRenderer>();
		progress.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		Set(hud, "_progressrenderer", progress);
		// Field names are built from the side, so "Left" fills _crossCountrySliderGuiLeft,
		// _sliderAnimLeft and, through side[0], _crossCountryLFlash and _crossCountryLFlashRed.
		foreach (var side in new[] { "Left", "Right" })
		{
			var slider = Child("SliderGui" + side, gui, side == "Left" ? -300f : 300f, 100f).AddComponent<Hideable>();
			Set(hud, "_crossCountrySliderGui" + side, slider);
			// ClampForever holds the slider on the clip's last frame once its 1 s has run out.
			Set(hud, "_sliderAnim" + side, Anim(Child("Slider" + side, slider.gameObject, 0f, 0f), null, "Slide" + side, 1f, WrapMode.ClampForever));
			Set(hud, "_crossCountry" + side[0] + "Flash", Child("Flash" + side, crossCountry, side == "Left" ? -300f : 300f, -180f));
			Set(hud, "_crossCountry" + side[0] + "FlashRed", Child("FlashRed" + side, crossCountry, side == "Left" ? -300f : 300f, -180f).AddComponent<GUIAutoDisable>().gameObject);
		}
		var tutorialCC = Child("TutorialCrossCountry", crossCountry, 0f, 100f).AddComponent<TutorialCrossContry>();
		// Each hint name is also the TutorialCrossContry field it fills; the child is named
		// Hint_leftHold and so on.
		foreach (var hint in new[] { "_leftHold", "_leftRelease", "_rightHold", "_rightRelease" })
			Set(tutorialCC, hint, Child("Hint" + hint, tutorialCC.gameObject, 0f, 0f));
		Set(hud, "_tutorialCC", tutorialCC);

		// Ski jump: the swipe hint and the letter effects.
		Set(hud, "_tutorialTT", Child("TutorialTwinTip", twinTip, 0f, 0f));
		foreach (var letter in new[] { "L", "I", "T", "A", "G", "O" })
			Set(hud, "_gesture" + letter, Anim(twinTip, "GestureFX" + letter, "Gesture" + letter, 1f));

		// Pause: the button and the menu it opens.
		Set(hud, "_btnPause", Button("BtnPause", gui, 420f, 180f, 80f, 80f));
		// The pause buttons are spaced 80 apart at height 70, leaving a gap of 10 between them.
		var pause = Child("PauseMenu", root, 0f, 0f);
		Set(hud, "_pause", pause);
		Set(hud, "_btnContinue", Button("BtnContinue", pause, 0f, 120f, 240f, 70f));
		Set(hud, "_btnRestart", Button("BtnRestart", pause, 0f, 40f, 240f, 70f));
		// Mute is a toggle, where the other pause buttons are one-shot.
		Set(hud, "_btnMute", Button("BtnMute", pause, 0f, -40f, 240f, 70f, InputButton.ButtonType.Toggle));
		Set(hud, "_btnExit", Button("BtnExit", pause, 0f, -120f, 240f, 70f));
	}

	static Camera GuiCamera()
	{
		var go = new GameObject("SpriteCamera");
		go.layer = GuiLayer;
		var camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		// A mask of 1 << 8 means this camera draws only the GUI layer, and depth 1 draws it after
		// cameras at the default depth 0.
		camera.cullingMask = 1 << GuiLayer;
		camera.depth = 1f;
		go.AddComponent<SpriteCamera>();
		return camera;
	}

	static Camera StageCamera(string name, GameObject follow, Vector3 offset)
	{
		var camera = Child(name, follow, 0f, 0f).AddComponent<Camera>();
		camera.transform.localPosition = offset;
		// A yaw of -90 points the camera along -x, the skier's direction of travel, and a pitch of
		// 10 tilts it down.
		camera.transform.localRotation = Quaternion.Euler(10f, -90f, 0f);
		camera.cullingMask = ~(1 << GuiLayer);
		return camera;
	}

	static Snowballer Snowballer(string name, GameStage stage, Vector3 position)
	{
		var go = Child(name, stage.gameObject, 0f, 0f);
		go.transform.position = position;
		go.AddComponent<MeshRenderer>();
		var snowballer = go.AddComponent<Snowballer>();
		snowballer.jumpDistance = 1.5f;
		Set(snowballer, "_characterSprite", Child(name + "Sprite", go, 0f, 0f).AddComponent<SpriteImage>());
		Set(snowballer, "_characterArmSprite", Child(name + "Arm", go, 0f, 0f).AddComponent<SpriteImage>());
		// The ball starts 1 unit above the snowballer and is aimed at the stage camera.
		snowballer.ball = Child(name + "Ball", go, 0f, 1f).AddComponent<CrossCountrySnowBall>();
		snowballer.ball.target = stage.stageCamera.transform;
		return snowballer;
	}

	static GameObject Pickup(string name, GameStage stage, Vector3 position)
	{
		var go = Child(name, stage.gameObject, 0f, 0f);
		go.transform.position = position;
		return go;
	}

	static TextMesh Judge(string name, GameStage stage, float x)
	{
		var judge = Child(name, stage.gameObject, 0f, 0f).AddComponent<TextMesh>();
		judge.transform.position = new Vector3(x, 3f, -75f);
		judge.text = "";
		return judge;
	}

	static AnimationClip Clip(string name, float length, WrapMode wrap = WrapMode.Default)
	{
		var clip = new AnimationClip { name = name, wrapMode = wrap };
		// The curve holds localScale.x at 1 throughout, so the clip only gives a named animation
		// with the requested length.
		clip.SetCurve("", typeof(Transform), "localScale.x", AnimationCurve.Linear(0f, 1f, length, 1f));
		return clip;
	}

	/// An Animation with one clip (on a new child, or on the object itself when name is null).
	static Animation Anim(GameObject parent, string name, string clipName, float length, WrapMode wrap = WrapMode.Default)
	{
		// A null name puts the Animation on the parent itself.
		var go = name == null ? parent : Child(name, parent, 0f, 0f);
		var animation = go.AddComponent<Animation>();
		animation.clip = Clip(clipName, length, wrap);
		return animation;
	}

}

/// The ski jump hill as the engine's physics would treat it: a line of points the jumper stands on. Each
/// fixed step it keeps the body on or above the line, takes away the velocity into it, and sends
/// OnCollisionEnter2D when the body comes down on it; Physics2D.Raycast against its layer hits the line.
public class SkiJumpHill : MonoBehaviour
{
	public Vector2[] points;
	public Rigidbody2D body;
	/// <summary>
	/// This flag is set on landing and cleared only once the body is more than 0.5 above the line,
	/// so it can't be resent between 0.01 and 0.5 above the ground.
	/// </summary>
	bool touching;

	void Awake()
	{
		// The most recently awakened hill receives every Physics2D.Raycast.
		Physics2D.RaycastHandler = Raycast;
	}

	void OnDestroy()
	{
		// The handler is cleared only if it is still this hill's own method, so a newer hill's
		// handler is left in place.
		if (Physics2D.RaycastHandler == (System.Func<Vector2, Vector2, float, int, RaycastHit2D>)Raycast) Physics2D.RaycastHandler = null;
	}

	void FixedUpdate()
	{
		if (body == null || !body.gameObject.activeInHierarchy) return;
		Vector3 p = body.transform.position;
		Vector2 normal;
		float ground = Ground(p.x, out normal);
		// Within 0.01 above the line counts as contact; the body is snapped onto the line.
		if (p.y <= ground + 0.01f)
		{
			body.transform.position = new Vector3(p.x, ground, p.z);
			float into = Vector2.Dot(body.velocity, normal);
			// Only the velocity component pointing into the line is removed: on the in-run's
			// normal (-0.707, 0.707), a velocity of (0, -10) has into -7.07 and becomes (-5, -5),
			// along the slope.
			if (into < 0f) body.velocity -= into * normal;
			if (!touching)
			{
				touching = true;
				body.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(gameObject), SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (p.y > ground + 0.5f)
		{
			touching = false;
		}
	}

	float Ground(float x, out Vector2 normal)
	{
		// Segments are tried in order, and the first one whose x span contains x wins.
		for (int i = 0; i + 1 < points.Length; i++)
		{
			Vector2 a = points[i], b = points[i + 1];
			if (x <= a.x && x >= b.x)
			{
				// The normal is perpendicular to a→b and flipped to point up; for (100, 45)→(70,
				// 15) it is (-0.707, 0.707).
				normal = new Vector2(-(a.y - b.y), a.x - b.x).normalized;
				if (normal.y < 0f) normal = -normal;
				return Mathf.Lerp(b.y, a.y, (x - b.x) / (a.x - b.x));
			}
		}
		normal = Vector2.up;
		// Outside the line the ground is flat: 45 beyond x 100 and -60 below x -400, with an up
		// normal.
		return x > points[0].x ? points[0].y : points[points.Length - 1].y;
	}

	RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
	{
		var hit = new RaycastHit2D();
		// A miss returns a default RaycastHit2D, with a null collider.
		if ((layerMask & (1 << gameObject.layer)) == 0 || !gameObject.activeInHierarchy) return hit;
		// Because the direction is normalised, t below is a distance along the ray.
		direction = direction.normalized;
		float best = distance;
		for (int i = 0; i + 1 < points.Length; i++)
		{
			Vector2 a = points[i], e = points[i + 1] - a;
			// The denominator is the 2D cross product of the ray and the segment; near zero they
			// are parallel and the segment is skipped.
			float den = direction.x * e.y - direction.y * e.x;
			if (Mathf.Abs(den) < 1e-6f) continue;
			Vector2 w = a - origin;
			// Solving origin + t·direction = a + s·e gives t as the distance along the ray and s
			// as the fraction along the segment.
			float t = (w.x * e.y - w.y * e.x) / den, s = (w.x * direction.y - w.y * direction.x) / den;
			// A segment counts only if it is ahead of the origin, nearer than the best hit so far
			// and within its own ends; best starts at distance, so the result is the nearest
			// crossing in range.
			if (t < 0f || t > best || s < 0f || s > 1f) continue;
			best = t;
			Vector2 n = new Vector2(-e.y, e.x).normalized;
			if (n.y < 0f) n = -n;
			hit.point = origin + direction * t;
			hit.normal = n;
			hit.distance = t;
			hit.fraction = t / distance;
			// The fields are overwritten whenever a nearer segment is found, so the last write is
			// the nearest hit.
			hit.collider = GetComponent<Collider2D>();
		}
		return hit;
	}
}
