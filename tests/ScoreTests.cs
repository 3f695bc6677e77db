// Scores online: the score dialog, the score upload and its queue, the highscore list, the timed
// analytics event, the info web view and the error codes, each from the program's start against the score
// server stand-in (stubs/ScoreServer) with the Facebook and web view stand-ins.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScoreTests : HostTest
{
	readonly ScoreServer _server = new ScoreServer(DialogPrefabs.DefaultSalt).Start();

	public ScoreTests()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", _server.Url);
		Environment.SetEnvironmentVariable("GAME_SERVER_SALT", null);
		FB.Reset();
		FB.Account = "100";
		FB.Friends = "200";
		LgWebView.Reset();
	}

	public override void Dispose()
	{
		base.Dispose();
		_server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Environment.SetEnvironmentVariable("GAME_SERVER_SALT", null);
		FB.Reset();
	}

	/// The program's start; the first level holds the online services.
	static void Start()
	{
		Program.Start();
		Engine.Run(2);
	}

	static void LogIn()
	{
		SingletonMonoBehaviour<FacebookConnect>.Instance.OnLogin();
		Assert.True(Until(FacebookConnect.IsLoggedIn));
	}

	static DialogShowScore ScoreDialog(int score)
	{
		// As SkiJumpCharacter opens it at the end of the jump.
		var dialog = DialogShowScore.Create(score, () => LevelLoader.Load(Application.loadedLevel), () => LevelLoader.Load("MainMenu"));
		Engine.Run(40);
		return dialog;
	}

	/// The score dialog as it opens after the ski jump (the game level started at its ski-jump stage).
	static int JumpToScoreDialog()
	{
		GameManager.startGameStage = 2;
		Program.Execute("click \"Start game\"");
		Assert.True(Until(() => GameObject.Find("DIALOG_ShowScore(Clone)") != null, 30f));
		Engine.Run(40);
		return GameManager.Instance.score;
	}

	[Fact]
	public void ScoreDialogShowsScoreOffersLoginAndReportsOnceLoggedInThenExitLoadsMainMenu()
	{
		Start();
		int score = JumpToScoreDialog();
		Assert.Equal(score.ToString(), TextOf("ShowScoreText"));
		Assert.NotNull(GameObject.Find("ShowScoreFacebookPanel"));

		Program.Execute("tap ShowScoreHighscore");
		Assert.NotNull(GameObject.Find("DIALOG_RequireFacebook(Clone)"));
		Program.Execute("tap RequireFacebookOk");
		Assert.True(Until(() => _server.Scores.Count == 1));
		Assert.Equal("100", _server.Scores[0].id_facebook);
		Assert.Equal(score, _server.Scores[0].score);
		Assert.Null(GameObject.Find("ShowScoreFacebookPanel"));
		Assert.True(Until(() => FB.PostedScores.Count == 1));

		Program.Execute("tap ShowScoreExit");
		Assert.Null(GameObject.Find("DIALOG_ShowScore(Clone)"));
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void ScoreDialogContinueReloadsTheLevelAndAFailedLoginShowsInfo()
	{
		FB.Account = "";
		Start();
		JumpToScoreDialog();
		Program.Execute("tap ShowScoreFacebook");
		Assert.True(Until(() => GameObject.Find("DIALOG_Info(Clone)") != null));
		Assert.StartsWith("Klarte ikke", TextOf("InfoText"));
		Program.Execute("tap InfoOk");
		Assert.Null(GameObject.Find("DIALOG_Info(Clone)"));
		Assert.Empty(_server.Scores);

		var game = GameManager.Instance;
		Program.Execute("tap ShowScoreContinue");
		Assert.Null(GameObject.Find("DIALOG_ShowScore(Clone)"));
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.NotSame(game, GameManager.Instance);
	}

	[Fact]
	public void ScoreUploadIsSignedAndStaysQueuedWhileTheServerIsDownThenIsSentAtNextStart()
	{
		int port = _server.Port;
		_server.Stop();
		Start();
		LogIn();
		ScoreManager.ReportScore(700, 0f, -1, -1, string.Empty);
		Engine.Run(5);
		Until(() => false, 1f);
		// Quit, then a new run on the same data path: PlayerPrefs read again from the file.
		Program.Quit();
		Application.DataRoot = DataPath;
		Assert.Contains(":700:", PlayerPrefs.GetString("GameServicePendingScores"));

		_server.Start(port);
		Start();
		Assert.True(Until(() => _server.Scores.Count == 1));
		var sent = _server.Scores[0].fields;
		Assert.Equal("700", sent["score"]);
		string expected = ScoreServer.Md5(DialogPrefabs.DefaultSalt + "700" + "0" + "-1" + "-1" + sent["id_facebook"] + sent["id_twitter"]
			+ sent["id_gamecenter"] + sent["id_ios"] + sent["id_android"] + sent["id_supplied"] + sent["devicetype"] + sent["deviceinfo"]);
		Assert.Equal(expected, sent["hash"]);
		Until(() => false, 0.5f);
		Engine.Reset();
		Assert.Equal("", PlayerPrefs.GetString("GameServicePendingScores"));
	}

	[Fact]
	public void HighscoreListRanksTheServersScoresForAllOrFriendsOnly()
	{
		_server.AddScore("100", 300);
		_server.AddScore("200", 900);
		_server.AddScore("200", 100);
		_server.AddScore("300", 600);
		for (int i = 1; i <= 5; i++) _server.AddScore("40" + i, i);
		_server.SetName("200", "Kari");
		Start();
		LogIn();
		bool closed = false;
		DialogHigscore.Create(() => closed = true);
		Assert.True(Until(() => Rows().Length == 8));
		Assert.Equal(new[] { "1 Kari 900", "2 Player 300 600", "3 Player 100 300" }, Rows().Take(3));
		var photo = UnityEngine.Object.FindObjectsOfType<RemoteImage>().OrderBy(r => r.GetInstanceID()).First();
		Assert.True(Until(() => photo.GetComponent<MeshRenderer>().material.mainTexture != null));
		Assert.Contains("/graph/200/picture?width=100&height=100", _server.Requests);

		// The rows stand one under the other; a drag up scrolls the last one into the list and springs back to its end.
		var list = UnityEngine.Object.FindObjectOfType<SpriteList>();
		var ys = list.items.Select(r => r.position.y).ToArray();
		Assert.All(ys.Zip(ys.Skip(1), (a, b) => a - b), d => Assert.Equal(60f, d, 3));
		Assert.False(list.IsItemInside(list.items[7]));
		Program.Execute("stroke 480 300 480 360 480 420 480 480");
		Engine.Run(60);
		Assert.Equal(list.scrollingContainer.containerMaxPos.y, list.scrollingContainer.container.localPosition.y, 1);
		Assert.True(list.IsItemInside(list.items[7]));

		Program.Execute("tap HighscoreFriends");
		Assert.True(Until(() => Rows().Length == 2));
		Assert.Equal(new[] { "1 Kari 900", "2 Player 100 300" }, Rows());
		Assert.EndsWith("friendIds=100,200", _server.Requests.Last(r => r.Contains("score.php")));

		Program.Execute("tap HighscoreExit");
		Assert.True(closed);
		Assert.Null(GameObject.Find("DIALOG_Highscore(Clone)"));

		// Friends only chosen before the list of all players has come: only the friends' rows are shown.
		DialogHigscore.Create(() => { });
		Program.Execute("tap HighscoreFriends");
		Assert.True(Until(() => _server.Requests.Count(r => r.Contains("score.php")) == 4));
		Until(() => false, 1f);
		Assert.Equal(new[] { "1 Kari 900", "2 Player 100 300" }, Rows());
	}

	static string[] Rows()
	{
		return UnityEngine.Object.FindObjectsOfType<GUIHightscoreItem>().OrderBy(r => r.GetInstanceID())
			.Select(r => string.Join(" ", new[] { "HighscoreRank", "HighscoreName", "HighscoreScore" }
				.Select(n => r.transform.Find(n).GetComponent<BitmapText>().text))).ToArray();
	}

	[Fact]
	public void TimedGameplayEventIsRegisteredAfterFiveSecondsAndNotAfterCancel()
	{
		Start();
		EventManager.StartTimedEvent("GAME", "GAMEPLAY");
		Engine.Run(4 * 60);
		EventManager.RegisterTimedEventAsync("GAME", "GAMEPLAY", false, "10");
		EventManager.StartTimedEvent("GAME", "GAMEPLAY");
		Engine.Run(6 * 60);
		EventManager.CancelTimedEvent("GAME", "GAMEPLAY");
		ScoreDialog(20);
		Until(() => false, 0.5f);
		Assert.Empty(_server.Events);

		EventManager.StartTimedEvent("GAME", "GAMEPLAY");
		Engine.Run(6 * 60);
		ScoreDialog(1234);
		Assert.True(Until(() => _server.Events.Count == 1));
		var e = _server.Events[0];
		Assert.Equal(new[] { "GAME", "GAMEPLAY", "1234" }, new[] { e["type"], e["data1"], e["data2"] });
		Assert.InRange(float.Parse(e["time"], System.Globalization.CultureInfo.InvariantCulture), 6f, 6.8f);

		// Sent to the background, the play time since launch (IN_GAME) is registered too; once the first
		// report is answered, as one made while another is in flight waits for the next.
		var sending = typeof(EventManager).GetField("_pendingIsRunning", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		Assert.True(Until(() => !(bool)sending.GetValue(SingletonMonoBehaviour<EventManager>.Instance)));
		Program.Execute("suspend");
		Assert.True(Until(() => _server.Events.Count == 2));
		Assert.Equal("IN_GAME", _server.Events[1]["data1"]);
	}

	[Fact]
	public void InfoButtonOpensTheWebViewOnItsPageAndClosesIt()
	{
		Start();
		ScoreDialog(10);
		Program.Execute("tap ShowScoreInfo");
		Assert.Equal("http://www.campaign-brand.example/lol/konkurranseinfo", LgWebView.Instance.Url);
		Assert.Null(GameObject.Find("ShowScoreContent"));
		Assert.Equal("KONKURRANSEINFO", TextOf("WebviewHeadline"));

		Program.Execute("tap WebviewExit");
		Assert.False(LgWebView.Instance.IsOpen);
		Assert.Null(GameObject.Find("DIALOG_Webview(Clone)"));
		Assert.NotNull(GameObject.Find("ShowScoreContent"));

		// The back key over the web view closes only the web view, not the score dialog under it.
		Program.Execute("tap ShowScoreInfo");
		Program.Execute("key Escape");
		Assert.False(LgWebView.Instance.IsOpen);
		Assert.NotNull(GameObject.Find("ShowScoreContent"));
		Assert.Equal("CommandInterfaceMenu", Application.loadedLevelName);
	}

	[Fact]
	public void FailedRequestsGiveTheirCodeAndTheQueueKeepsOrDropsByIt()
	{
		Start();
		var container = new ObjectContainer<BackendResult>();
		_server.Stall = true;
		Backend.Instance.GetHighScoreAsync(false, container);
		Assert.True(Until(() => container.content != null, 15f));
		Assert.False(container.content.success);
		Assert.Equal("TIMEOUT", container.content.code);
		_server.Stop();

		container.content = null;
		Backend.Instance.GetHighScoreAsync(false, container);
		Assert.True(Until(() => container.content != null));
		Assert.Equal("NETWORK", container.content.code);

		// A score the server refuses for its hash is dropped, not kept for the next start.
		Engine.Reset();
		_server.Stall = false;
		_server.Start(new Uri(Environment.GetEnvironmentVariable("GAME_SERVER_URL")).Port);
		Environment.SetEnvironmentVariable("GAME_SERVER_SALT", "another salt");
		Start();
		LogIn();
		ScoreManager.ReportScore(900, 0f, -1, -1, string.Empty);
		Assert.True(Until(() => _server.Requests.Any(r => r.Contains("action=register"))));
		Until(() => false, 0.5f);
		Engine.Reset();
		Assert.Empty(_server.Scores);
		Assert.Equal("", PlayerPrefs.GetString("GameServicePendingScores"));
	}
}
