/*
 * Tests that play the game level from the program's start, using typed commands: clicks, keys,
 * taps, button holds, frame counts and strokes. StartGame opens the level through the menu.
 * PickUpAndHit plays the slalom up to a hit on the first snowballer, and PlayTo runs frames until
 * a stage activates. The tests then check score, HUD text, speed and the pause menu, and Dispose
 * resets the statics the tests change. The last test drives GameActionManager directly with a
 * logging action.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The game level, played from the program's start: slalom, cross-country, ski jump and the pause menu.
public class GameTests : HostTest
{
	static GameManager StartGame()
	{
		Program.Start();
		// The quotes keep "Start game" as one control name.
		Program.Execute("click \"Start game\"");
		Assert.Equal("Game", Application.loadedLevelName);
		return GameManager.Instance;
	}

	/// Steers onto the first snowball, then taps the first snowballer once it has jumped up.
	static void PickUpAndHit(GameManager game)
	{
		// Each wait gives up after its frame limit, and the assertion fails instead of hanging.
		Assert.True(Engine.RunUntil(() => game.slalomCharacter.IsMoving, 300));
		Program.Execute("key A");
		Assert.True(Engine.RunUntil(() => game.snowballers[0].canBeHit, 1500));
		Assert.Equal(1, game.snowBalls.GetSnowBallCount());
		// The snowball hint appears once a snowball has been picked up; it was absent before.
		Assert.NotNull(GameObject.Find("SnowballHint"));
		Program.Execute("tap Snowballer1");
	}

	static void PlayTo(GameStage stage)
	{
		Assert.True(Engine.RunUntil(() => stage.gameObject.activeSelf, 4000));
	}

	[Fact]
	public void SlalomTurnsBetweenLimitsCountsSnowballsAndHitsASnowballer()
	{
		var game = StartGame();
		var skier = game.slalomCharacter.transform;
		Assert.Null(GameObject.Find("SnowballHint"));
		PickUpAndHit(game);

		Assert.InRange(skier.position.z, 2.5f, 3f);
		Assert.True(skier.position.x < -10f);
		// The hit adds 100 to the score and uses up the one snowball. Both HUD texts follow.
		Assert.Equal(100, game.score);
		Assert.Equal(0, game.snowBalls.GetSnowBallCount());
		Assert.Equal("100", TextOf("ScoreText"));
		Assert.Equal("0", TextOf("SnowballText"));
		Assert.True(GameObject.Find("HitMarker").animation.isPlaying);

		Program.Execute("key D");
		Engine.Run(180);
		// Steering back with D moves the skier from the z range 2.5 to 3 to the mirrored range -3
		// to -2.5.
		Assert.InRange(skier.position.z, -3f, -2.5f);
	}

	[Fact]
	public void CrossCountryHoldsInTimeSpeedUpAndMissesFlashRed()
	{
		var game = StartGame();
		PlayTo(game.crossCountryGameStage);
		var runner = game.crossCountryCharacter;
		float startX = runner.transform.position.x;

		float speed = runner.speed;
		Program.Execute("hold BtnCrossCountryLeft 30");
		Assert.True(runner.speed > speed);
		// A hold of 30 frames speeds the runner up and moves the slide step to 4. A 30-frame hold
		// on the other side brings it to 1.
		Assert.Equal(4, GameHUD.GetSlideStep());
		Assert.True(GameObject.Find("FlashRight") != null);
		Program.Execute("hold BtnCrossCountryRight 30");
		Assert.Equal(1, GameHUD.GetSlideStep());

		speed = runner.speed;
		Program.Execute("hold BtnCrossCountryLeft 80");
		Assert.True(GameObject.Find("FlashRedLeft") != null);
		// An 80-frame hold misses: it flashes red, drops the speed below 60% of what it was, and
		// pushes the runner back along x.
		Assert.True(runner.speed < speed * 0.6f);
		Assert.True(runner.transform.position.x < startX);
		Engine.Run(1);
		// The final speed index is the fifth of max speed reached. For example, half of max gives
		// floor(2.5) = 2, and the index is clamped to 0–4.
		Assert.Equal(Mathf.Clamp(Mathf.FloorToInt(runner.speed / runner.maxSpeed * 5f), 0, 4), game.finalSpeedIndex);
		// The red flash goes off a second after the miss.
		Program.Execute("frames 60");
		Assert.Null(GameObject.Find("FlashRedLeft"));
	}

	/// Full speed from the cross-country, then three different letters in five strokes in the air:
	/// the judges give 6, 10 and 8.8 (shown 6, 10, 9), which adds 826, and the score dialog opens.
	[Fact]
	public void SkiJumpTricksLandingAndRating()
	{
		var game = StartGame();
		PlayTo(game.crossCountryGameStage);
		// Holds alternate sides until the ski jump stage activates. An index of 4 means at least
		// 80% of max speed was kept.
		for (int i = 0; !game.skiJumpGameStage.gameObject.activeSelf; i++)
			Program.Execute(i % 2 == 0 ? "hold BtnCrossCountryLeft 40" : "hold BtnCrossCountryRight 40");
		Assert.Equal(4, game.finalSpeedIndex);

		var stage = (SkiJumpGameStage)game.skiJumpGameStage;
		var jumper = stage.character;
		Assert.True(Engine.RunUntil(() => jumper.isInAir, 600));
		Program.Execute("stroke 300 500 300 300 300 100 400 100 500 100");
		Engine.Run(2);
		Assert.Equal(1, jumper.nrOfTricks);
		Assert.True(GameObject.Find("GestureFXL").animation.isPlaying);
		Program.Execute("stroke 300 500 300 300 300 100");
		// Five strokes are drawn in the air, but the first and last repeat one shape and the
		// second and fourth another, so three tricks are different.
		Program.Execute("stroke 300 500 200 450 150 300 200 150 300 100 400 150 450 300 400 450 300 500");
		Program.Execute("stroke 300 500 300 300 300 100");
		Program.Execute("stroke 300 500 300 100 450 100");
		Engine.Run(2);
		Assert.Equal(5, jumper.nrOfTricks);
		Assert.Equal(3, jumper.nrOfDifferentTricks.Count);

		Assert.True(Engine.RunUntil(() => jumper.hasLanded, 600));
		Assert.True(jumper.successFulLanding);
		int scoreBeforeRating = game.score;
		Assert.True(scoreBeforeRating >= 100);
		Assert.True(Engine.RunUntil(() => GameObject.Find("DIALOG_ShowScore(Clone)") != null, 600));
		Assert.Equal(new[] { "6", "10", "9" }, new[] { stage.score01.text, stage.score02.text, stage.score03.text });
		Assert.Equal(scoreBeforeRating + 826, game.score);
		Assert.Equal(game.score.ToString(), TextOf("ShowScoreText"));

		// Escape pauses the HUD and exits the dialog to the menu, which runs unfrozen.
		Program.Execute("key Escape");
		// Two frames let the exit to the main menu take effect.
		Program.Execute("frames 2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PauseMenuContinueMuteRestartExitAndPlayAgain()
	{
		var game = StartGame();
		PickUpAndHit(game);

		Program.Execute("key Escape");
		// Pausing freezes the game with a time scale of 0. Continue and the restart below set it
		// back to 1.
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(GameObject.Find("PauseMenu"));
		Program.Execute("tap BtnContinue");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("PauseMenu"));

		Program.Execute("tap BtnPause");
		Assert.Equal(0f, Time.timeScale);
		Program.Execute("tap BtnMute");
		Assert.True(AudioController.Mute);
		Program.Execute("tap BtnMute");
		Assert.False(AudioController.Mute);

		// Even with the start stage set to 2, the restart begins a fresh game at the slalom with
		// score 0. The snowball tutorial pref is 0 because the tutorial has already been shown.
		GameManager.startGameStage = 2;
		Program.Execute("tap BtnRestart");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.NotSame(game, GameManager.Instance);
		Assert.Equal(0, GameManager.Instance.score);
		Assert.True(GameManager.Instance.slalomGameStage.gameObject.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("_tutorialSnowballActive", 1));

		Program.Execute("key Escape");
		Program.Execute("key Escape");
		Program.Execute("frames 2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("MENU", AudioController.MusicState);
		Assert.Equal(1f, Time.timeScale);
		// The menu's sound events: once the pause-off sound has ended, the highscore exit's click plays.
		Program.Execute("frames 30");
		Program.Execute("tap BtnHighscore");
		Program.Execute("tap HighscoreExit");
		Assert.Equal("SND_Click_01_1", GameObject.Find("VoiceAudioManager").GetComponent<AudioSource>().clip.name);
		Program.Execute("tap BtnPlay");
		Assert.Equal("Game", Application.loadedLevelName);
	}

	/// <summary>
	/// A GameAction that logs its start and each update, and completes after the given number of
	/// updates.
	/// </summary>
	class Step : GameAction
	{
		readonly List<string> log;
		readonly string name;
		readonly int frames;
		int updates;

		public Step(List<string> log, string name, int frames) { this.log = log; this.name = name; this.frames = frames; }
		public override void BeginAction() { log.Add("begin " + name); }
		public override void Update() { log.Add(name); if (++updates >= frames) isComplete = true; }
	}

	[Fact]
	public void GameActionManagerRunsActionsInTurnAndWaitCountsTime()
	{
		var log = new List<string>();
		var manager = new GameActionManager();
		manager.AddAction(new Step(log, "a", 2));
		manager.AddAction(new Step(log, "b", 1));
		Assert.Empty(log);
		for (int i = 0; i < 4; i++) manager.Update();
		// The manager begins an action and updates it in the same call, and the next action only
		// begins on the following call. That accounts for three calls; the fourth does nothing.
		Assert.Equal(new[] { "begin a", "a", "a", "begin b", "b" }, log);

		log.Clear();
		manager.AddAction(new Step(log, "endless", int.MaxValue));
		manager.AddAction(new Step(log, "never", 1));
		manager.Update();
		// Clearing with true also drops the running action, so "endless" is not updated again and
		// "never" never begins.
		manager.ClearActionQueue(true);
		manager.Update();
		Assert.Equal(new[] { "begin endless", "endless" }, log);

		var wait = new WaitGameAction(0.5f);
		manager.AddAction(wait);
		manager.AddAction(new Step(log, "after", 1));
		int frames = 0;
		while (!log.Contains("begin after"))
		{
			Engine.Step(0.1f);
			manager.Update();
			frames++;
		}
		Assert.True(wait.isComplete);
		// With 0.1 s steps, the 0.5 s wait completes on the fifth update, and "after" begins on
		// the sixth.
		Assert.Equal(6, frames);
	}

	public override void Dispose()
	{
		// Puts back the mute and start-stage statics that the pause-menu test changes, before the
		// base cleanup.
		AudioController.Mute = false;
		GameManager.startGameStage = 0;
		base.Dispose();
	}
}
