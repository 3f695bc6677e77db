// Localisation, sound events and asset downloads: LocaleRegistry and the LocaleManager resource,
// AudioEventsController on the game's SND_* events, the audio components, and AssetDownloader over http from a
// small server on 127.0.0.1 and from files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using ValneZo;
using Xunit;

/// <summary>
/// Tests localisation, sound events, the audio components and asset downloads, each against a fresh
/// program start from HostTest. Each test builds its own loopback HTTP server that answers from a
/// table of paths to byte bodies. Tests fill that table before starting loads and wait with Until,
/// which steps frames in real time while the server answers on pool threads. Helpers build PNG and
/// WAV bodies, write files under the persistent data path and supply a MonoBehaviour for
/// coroutines. Dispose stops the listener first, then the base resets the engine and deletes the
/// data folder.
/// </summary>
public class LocaleTests : HostTest
{
	/// <summary>
	/// xUnit makes a new class instance per test, so every test gets its own server and port.
	/// </summary>
	readonly Server _server = new Server();

	/// <summary>
	/// Stopping the listener ends the accept loop before the base class tears the engine down.
	/// </summary>
	public override void Dispose()
	{
		_server.Dispose();
		base.Dispose();
	}

	/// Answers GET requests from a table of paths; "/stall.txt" sends part of its body and then nothing.
	sealed class Server : IDisposable
	{
		/// <summary>
		/// Port 0 lets the operating system pick a free port; Url reads the chosen one back from
		/// LocalEndpoint.
		/// </summary>
		readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		/// <summary>
		/// Entries are added by the test thread before the request that reads them is sent, because
		/// Answer reads the table on a pool thread.
		/// </summary>
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

		public Server()
		{
			// Start must run before Url is called, since the port is only known once the listener
			// is bound.
			_listener.Start();
			Task.Run(Accept);
		}

		public string Url(string path) { return "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + path; }

		/// <summary>
		/// Each accepted client is answered on its own task, so the stalling path cannot hold up
		/// other requests.
		/// </summary>
		async Task Accept()
		{
			try
			{
				while (true)
				{
					var client = await _listener.AcceptTcpClientAsync();
					// The task is discarded on purpose; Answer disposes its own client.
					var _ = Task.Run(() => Answer(client));
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Only the request line matters: "GET /a.txt HTTP/1.1" split on spaces gives "/a.txt" at
		/// index 1. Headers are read and dropped so the request is fully consumed before the reply.
		/// </summary>
		void Answer(TcpClient client)
		{
			using (client)
			{
				var stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.ASCII);
				var path = reader.ReadLine().Split(' ')[1];
				// ReadLine gives "" at the blank line that ends the headers and null if the client
				// closes, and either stops the loop.
				while (!string.IsNullOrEmpty(reader.ReadLine())) { }
				byte[] body;
				// Promises 1000 bytes, sends 10 and then holds the connection open for 40 seconds.
				// The client is left waiting on a body that never completes, which
				// StalledDownloadTimesOut needs to see the downloader give up on its own.
				if (path == "/stall.txt")
				{
					Write(stream, "HTTP/1.1 200 OK\r\nContent-Length: 1000\r\n\r\n0123456789");
					Thread.Sleep(40000);
					return;
				}
				// A known path gets a 200 with its exact length and Connection: close, so the
				// client can end the read at the length or at close.
				if (Files.TryGetValue(path, out body))
				{
					Write(stream, "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(body, 0, body.Length);
				}
				else
				{
					// Any path not in the table, such as "/missing.json" or "/missing.txt", gets
					// an empty 404, which the failure tests rely on.
					Write(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
				}
			}
		}

		/// <summary>
		/// Status lines and headers are plain ASCII; bodies go out as raw bytes.
		/// </summary>
		static void Write(Stream stream, string text) { var b = Encoding.ASCII.GetBytes(text); stream.Write(b, 0, b.Length); }

		/// <summary>
		/// Stop makes the pending accept throw, which the catch in Accept swallows to end the loop.
		/// </summary>
		public void Dispose() { _listener.Stop(); }
	}

	/// <summary>
	/// Only the size matters. Png(4, 2) lets the downloader test check the name "4x2 - pic.png",
	/// and Png(3, 5) lets the resource test check a height of 5.
	/// </summary>
	static byte[] Png(int width, int height)
	{
		var texture = new Texture2D(width, height);
		return texture.EncodeToPNG();
	}

	/// A mono 16-bit WAV of the given number of samples at 8000 Hz.
	static byte[] Wav(int samples)
	{
		// RIFF size is 36 plus the data bytes. The fmt chunk is PCM (1), one channel, 8000 Hz,
		// byte rate 16000 (8000 × 2), block align 2 and 16 bits. Wav(8000) therefore holds 16000
		// zero bytes, exactly one second.
		var data = new MemoryStream();
		var w = new BinaryWriter(data);
		w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
		w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
		w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples * 2); w.Write(new byte[samples * 2]);
		return data.ToArray();
	}

	/// <summary>
	/// Creates any subfolder in the name first, so "pics/flag.png" works, and returns the full path
	/// for AddLocalPath or the loaders.
	/// </summary>
	string WriteFile(string name, byte[] bytes)
	{
		var path = Path.Combine(Application.persistentDataPath, name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, bytes);
		return path;
	}

	/// <summary>
	/// The frame-driven loaders and AudioEffectsGroup need a MonoBehaviour to run coroutines on;
	/// Probe has no behaviour of its own.
	/// </summary>
	static MonoBehaviour Runner() { return new GameObject("Runner").AddComponent<Probe>(); }

	class Probe : MonoBehaviour { }

	/// <summary>
	/// Looked up by name on every call, so it finds the object that the current test's
	/// Program.Start created.
	/// </summary>
	static AudioSource Voice() { return GameObject.Find("VoiceAudioManager").GetComponent<AudioSource>(); }

	#region localisation

	[Fact]
	public void RegistryGivesCurrentLanguageTextOrTheKey()
	{
		// A missing key comes back unchanged from GetText rather than as null or empty.
		Program.Start();
		Assert.Equal("Exit", LocaleRegistry.GetText("BTN_EXIT"));
		Assert.True(LocaleManager.IsInstanced);
		Assert.Equal("NO_SUCH_KEY", LocaleRegistry.GetText("NO_SUCH_KEY"));
		Assert.False(LocaleRegistry.ContainsKey("NO_SUCH_KEY"));
	}

	[Fact]
	public void ChangeLanguageSwitchesAnnouncesAndTextFollows()
	{
		Program.Start();
		// A dialog's texts read their locale keys in the device's language (the stand-in's English).
		DialogRequireFacebook.Create();
		Engine.Run(2);
		var text = GameObject.Find("RequireFacebookCancelLabel").GetComponent<BitmapText>();
		Assert.Equal("Cancel", text.text);
		Assert.Equal("Log in with Facebook", TextOf("RequireFacebookText"));
		// Only successful changes are announced. Swedish is announced as the Norwegian it falls
		// back to, and the failed Unknown change adds nothing, hence exactly two entries.
		var heard = new List<SystemLanguage>();
		Action<SystemLanguage> listen = l => heard.Add(l);
		LocaleRegistry.onLanguageChanged += listen;
		try
		{
			Assert.True(LocaleRegistry.ChangeLanguage(SystemLanguage.German));
			Assert.Equal("Abbrechen", text.text);
			// The choice is stored under the same PlayerPrefs key that the manager reads at start,
			// as ManagerKeepsTheSavedLanguage shows.
			Assert.Equal((int)SystemLanguage.German, PlayerPrefs.GetInt("systemLanguage"));
			// A language without texts, or Unknown, falls back to the manager's Norwegian.
			Assert.True(LocaleRegistry.ChangeLanguage(SystemLanguage.Swedish));
			Assert.Equal(SystemLanguage.Norwegian, LocaleRegistry.currentLanguageId);
			Assert.Equal("Avbryt", text.text);
			Assert.False(LocaleRegistry.ChangeLanguage(SystemLanguage.Unknown));
			Assert.Equal(new[] { SystemLanguage.German, SystemLanguage.Norwegian }, heard);
		}
		finally { LocaleRegistry.onLanguageChanged -= listen; }
	}

	[Fact]
	public void LocalesLoadFromLocaleJsonCsvAndFiles()
	{
		Program.Start();
		var locale = new Locale { key = SystemLanguage.French };
		// Two lines share the key "hi", and the later loop expects "Salut", so the first line of a
		// duplicated key is the one kept.
		locale.values.Add(new LocaleLine("hi", "Salut"));
		locale.values.Add(new LocaleLine("hi", "Bonjour"));
		Assert.True(LocaleRegistry.LoadLanguageAsLocale(locale));
		// The non-string JSON value "n": 3 is registered, but GetText("n") returns null, unlike an
		// unknown key, which returns itself.
		Assert.True(LocaleRegistry.LoadLanguageAsJSON(SystemLanguage.Spanish, "{\"hi\": \"Hola\", \"n\": 3}"));
		// CSV is read as alternating key,value pairs. The trailing "x" has no value, and
		// GetText("x") comes back as "x".
		Assert.True(LocaleRegistry.LoadLanguageAsCSV(SystemLanguage.Italian, "hi,Ciao,bye,Addio,x"));
		Assert.True(LocaleRegistry.LoadLanguageAsJSONFile(SystemLanguage.Finnish, WriteFile("fi.json", Encoding.UTF8.GetBytes("{\"hi\":\"Hei\"}"))));
		Assert.True(LocaleRegistry.LoadLanguageAsCSVFile(SystemLanguage.Swedish, WriteFile("sv.csv", Encoding.UTF8.GetBytes("hi,Hej"))));
		// A path that does not exist loads nothing and reports false.
		Assert.False(LocaleRegistry.LoadLanguageAsCSVFile(SystemLanguage.Dutch, Path.Combine(DataPath, "none.csv")));
		// The first registration of a language wins.
		Assert.False(LocaleRegistry.LoadLanguageAsJSON(SystemLanguage.French, "{\"hi\": \"Allo\"}"));

		var expected = new Dictionary<SystemLanguage, string> {
			{ SystemLanguage.French, "Salut" }, { SystemLanguage.Spanish, "Hola" }, { SystemLanguage.Italian, "Ciao" },
			{ SystemLanguage.Finnish, "Hei" }, { SystemLanguage.Swedish, "Hej" } };
		foreach (var pair in expected)
		{
			LocaleRegistry.ChangeLanguage(pair.Key);
			Assert.Equal(pair.Value, LocaleRegistry.GetText("hi"));
		}
		LocaleRegistry.ChangeLanguage(SystemLanguage.Italian);
		Assert.Equal("Addio", LocaleRegistry.GetText("bye"));
		Assert.Equal("x", LocaleRegistry.GetText("x"));
		LocaleRegistry.ChangeLanguage(SystemLanguage.Spanish);
		Assert.Null(LocaleRegistry.GetText("n"));
	}

	[Fact]
	public void ManagerKeepsTheSavedLanguageAndLoadsUrlLocalesAtStart()
	{
		// Set before Program.Start so the manager finds a saved language at launch and uses Danish
		// instead of the device language.
		PlayerPrefs.SetInt("systemLanguage", (int)SystemLanguage.Danish);
		Program.Start();
		Assert.Equal("Afslut", LocaleRegistry.GetText("BTN_EXIT"));

		_server.Files["/fr.json"] = Encoding.UTF8.GetBytes("{\"BTN_EXIT\": \"Quitter\"}");
		// The prefab is built on demand by a factory. Instantiating it starts a second manager
		// whose URL locales download on frames.
		Resources.RegisterPrefab("Test/UrlLocales", () =>
		{
			var manager = new GameObject("UrlLocales").AddComponent<LocaleManager>();
			Set(manager, "_jsonTextAssetLocales", new List<LocaleAsset>());
			Set(manager, "_jsonUrlLocales", new List<LocaleURL> {
				new LocaleURL { key = SystemLanguage.Italian, url = _server.Url("/missing.json") },
				new LocaleURL { key = SystemLanguage.French, url = _server.Url("/fr.json") } });
			return manager.gameObject;
		});
		UnityEngine.Object.Instantiate(Resources.Load("Test/UrlLocales"));
		// French cannot be chosen until its download is registered. Until that happens the change
		// falls back, so it is retried every frame until currentLanguageId reads French.
		Assert.True(Until(() => { LocaleRegistry.ChangeLanguage(SystemLanguage.French); return LocaleRegistry.currentLanguageId == SystemLanguage.French; }));
		Assert.Equal("Quitter", LocaleRegistry.GetText("BTN_EXIT"));
		// The failed download registers nothing: Italian falls back to the default.
		LocaleRegistry.ChangeLanguage(SystemLanguage.Italian);
		Assert.Equal(SystemLanguage.Norwegian, LocaleRegistry.currentLanguageId);
	}

	#endregion

	#region sound events

	[Fact]
	public void SoundEventsPickClipsByTheirGroupRules()
	{
		Program.Start();
		// Entering the game brings up the HUD whose pause and continue buttons send the sound
		// events.
		Program.Execute("click \"Start game\"");

		// The HUD's pause sends SND_Pause_ON and its continue SND_Pause_OFF: each group's clip plays on the voice source.
		Program.Execute("key Escape");
		Assert.Equal("SND_Pause_ON_1", Voice().clip.name);
		Assert.True(Voice().isPlaying);
		Program.Execute("tap BtnContinue");
		Assert.Equal("SND_Pause_OFF_1", Voice().clip.name);

		// Laughter: a random one of three clips, once, then again after its three second reset.
		Voice().Stop();
		EventDispatcher.SendEvent("SND_BrattLaughter");
		Assert.Contains(Voice().clip.name, new[] { "SND_BrattLaughter_1", "SND_BrattLaughter_2", "SND_BrattLaughter_3" });
		Voice().Stop();
		Voice().clip = null;
		// Still within the three-second reset, so nothing plays and the cleared clip stays null.
		EventDispatcher.SendEvent("SND_BrattLaughter");
		Assert.Null(Voice().clip);
		// 200 steps of 1/60 s is about 3.33 s, just past the reset.
		for (var i = 0; i < 200; i++) Engine.Step(1f / 60f);
		EventDispatcher.SendEvent("SND_BrattLaughter");
		Assert.NotNull(Voice().clip);

		// A clip asked for while another plays is skipped unless its group stops the current one.
		EventDispatcher.SendEvent("SND_Click_01");
		Assert.StartsWith("SND_BrattLaughter", Voice().clip.name);
		EventDispatcher.SendEvent("SND_Pause_ON");
		Assert.Equal("SND_Pause_ON_1", Voice().clip.name);
	}

	[Fact]
	public void SoundEventEquationsAndOnceRules()
	{
		Program.Start();
		var events = new GameObject("Events").AddComponent<AudioEventsController>();
		var clips = new Dictionary<string, AudioClip>();
		Action<string, AudioEventsController.EventGroup.Equation, float, bool, string> group = (name, eq, value, once, clipName) =>
		{
			// Every group but the one with clip "second" has priority, and each holds a single
			// clip, so the clip name shows which group played.
			var g = new AudioEventsController.EventGroup { audioEvent = name, equation = eq, equationParameter = value, once = once, priority = clipName != "second" };
			var clip = AudioClip.Create(clipName, 4410, 1, 44100, false, false);
			g.audioList.Add(new AudioCollectionEntry { audioClip = clip });
			events.audioEventGroups.Add(g);
		};
		group("SND_Score", AudioEventsController.EventGroup.Equation.Greater, 2.9f, false, "greater");
		group("SND_Score", AudioEventsController.EventGroup.Equation.Less, 1f, false, "less");
		group("SND_Score", AudioEventsController.EventGroup.Equation.Equal, 4.7f, false, "equal");
		group("SND_Once", AudioEventsController.EventGroup.Equation.None, 0f, true, "first");
		group("SND_Once", AudioEventsController.EventGroup.Equation.None, 0f, false, "second");
		// One frame lets the new controller start before any event is sent.
		Engine.Step(1f / 60f);
		// The voice is made busy with a "none" clip first. Only a group that can stop the current
		// clip replaces it, so "none" afterwards means no group played.
		Func<string, object, string> play = (name, param) =>
		{
			VoiceAudioManager.PlayVoice(AudioClip.Create("none", 1, 1, 44100, false, false), true);
			EventDispatcher.SendEvent(name, param);
			return Voice().clip.name;
		};

		Assert.Equal("greater", play("SND_Score", 3));      // int 3 > (int)2.9
		Assert.Equal("greater", play("SND_Score", 3.5f));
		// 2.5 is neither greater than 2.9, less than 1 nor equal to 4.7.
		Assert.Equal("none", play("SND_Score", 2.5f));
		Assert.Equal("less", play("SND_Score", 0.5f));
		Assert.Equal("equal", play("SND_Score", 4));        // int 4 == (int)4.7
		// A string parameter satisfies none of the comparisons.
		Assert.Equal("none", play("SND_Score", "four"));
		// Both groups play (the second is skipped by the busy voice); then the played once-group ends
		// the handling, so the later group of that event is skipped too.
		Assert.Equal("first", play("SND_Once", null));
		// The once-group has already played, and the "second" group lacks priority against the
		// busy voice, so nothing replaces "none".
		Assert.Equal("none", play("SND_Once", null));
		// Clears the played flag for that event, so the once-group can play again.
		events.ResetPlayOnce("SND_Once");
		Assert.Equal("first", play("SND_Once", null));
	}

	[Fact]
	public void AudioCollectionComponentPlaysByNameAndReturnsTheLength()
	{
		Program.Start();
		var go = new GameObject("Voices");
		go.AddComponent<AudioSource>();
		var collection = go.AddComponent<AudioCollectionComponent>();
		var clip = AudioClip.Create("success", 22050, 1, 44100, false, false);
		collection.namedClips.Add(new AudioCollectionComponent.NameClipMap { name = "success", audio = new AudioCollectionEntry { audioClip = clip } });
		// The playback component plays "success" on its first frame, and that clip ends up on the
		// voice source.
		go.AddComponent<AudioCollectionPlaybackTest>();
		Engine.Step(1f / 60f);
		Assert.Same(clip, Voice().clip);
		// Play returns the clip length: 22050 samples at 44100 Hz is 0.5 s. An unknown name
		// returns 0.
		Assert.Equal(0.5f, collection.Play("success", true), 3);
		Assert.Equal(0f, collection.Play("missing"));
	}

	[Fact]
	public void EffectsGroupPlaysOneShotAndFadesToSilence()
	{
		Program.Start();
		var runner = Runner();
		var effects = new AudioEffectsGroup { source = runner.gameObject.AddComponent<AudioSource>() };
		var clip = AudioClip.Create("wind", 44100, 1, 44100, false, false);
		effects.Play(clip, 0.8f);
		Assert.True(effects.isPlaying);
		Assert.Same(clip, effects.currentClip);
		Assert.Equal(0.8f, effects.source.volume);

		// Fades the volume from 0.8 toward zero over half a second, then clears the clip and
		// stops.
		effects.Silence(runner, 0.5f);
		Engine.Run(10);
		Assert.InRange(effects.source.volume, 0.01f, 0.79f);
		Engine.Run(30);
		Assert.Equal(0f, effects.source.volume);
		Assert.False(effects.isPlaying);
		Assert.Null(effects.currentClip);

		// The clip is 4410 samples at 44100 Hz, 0.1 s, so it has finished by the end of the ten
		// frames.
		effects.PlayOneShot(AudioClip.Create("hit", 4410, 1, 44100, false, false), 1f);
		Assert.True(effects.isPlaying);
		Engine.Run(10);
		Assert.False(effects.isPlaying);
	}

	[Fact]
	public void MusicStateAndMute()
	{
		Program.Start();
		new GameObject("Music").AddComponent<SetMusicState>().musicState = "GAME";
		Engine.Step(1f / 60f);
		Assert.Equal("GAME", AudioController.MusicState);
		AudioController.SetMusicStateById("MENU");
		Assert.Equal("MENU", AudioController.MusicState);
		// Mute works through the global listener volume, set to 0 and restored to 1.
		AudioController.Mute = true;
		Assert.Equal(0f, AudioListener.volume);
		AudioController.Mute = false;
		Assert.Equal(1f, AudioListener.volume);
	}

	#endregion

	#region downloads

	[Fact]
	public void DownloaderLoadsEachKindFromHttpAndFilesBlockingOrOnFrames()
	{
		_server.Files["/a.txt"] = Encoding.UTF8.GetBytes("hello");
		_server.Files["/pic.png"] = Png(4, 2);
		_server.Files["/clip.wav"] = Wav(8000);
		var bundlePath = WriteFile("data.unity3d", new byte[] { 1, 2, 3 });
		var bytesPath = WriteFile("b.txt", new byte[] { 7, 8, 9 });
		Program.Start();
		var runner = Runner();

		// Blocking: no behaviour.
		var text = AssetDownloader.LoadText(null, _server.Url("/a.txt"));
		Assert.True(text.isSuccess);
		Assert.Equal("hello", text.GetAsset<string>());
		var clip = AssetDownloader.LoadAudioClip(null, _server.Url("/clip.wav")).GetAsset<AudioClip>();
		Assert.Equal(1f, clip.length, 3);
		// A downloaded clip is named by its URL; the 8000-sample WAV gives a length of exactly one
		// second.
		Assert.Equal(_server.Url("/clip.wav"), clip.name);

		// On frames: done later, with onDone called once.
		var done = 0;
		// With a runner the loads advance on frames, so onDone can still be attached after the
		// call and is called once on completion.
		var picture = AssetDownloader.LoadTexture2D(runner, _server.Url("/pic.png"));
		picture.onDone = l => done++;
		// AddLocalPath turns a filesystem path into a location the downloader loads like a URL.
		var bytes = AssetDownloader.LoadBytes(runner, AssetLoader.AddLocalPath(bytesPath));
		var bundle = AssetDownloader.LoadAssetBundle(runner, AssetLoader.AddLocalPath(bundlePath), new AsyncAssetLoader(), false, "");
		Assert.True(Until(() => picture.isDone && bytes.isDone && bundle.isDone));
		Assert.Equal(1, done);
		Assert.Equal("4x2 - pic.png", picture.GetAsset<Texture2D>().name);
		Assert.Equal(new byte[] { 7, 8, 9 }, bytes.GetAsset<byte[]>());
		Assert.NotNull(bundle.GetAsset<AssetBundle>());
		Assert.True(picture.isSuccess && bytes.isSuccess && bundle.isSuccess);
	}

	[Fact]
	public void ListLoadersAndCollectionTrackProgress()
	{
		_server.Files["/1.txt"] = Encoding.UTF8.GetBytes("one");
		_server.Files["/2.txt"] = Encoding.UTF8.GetBytes("two");
		_server.Files["/p.png"] = Png(2, 2);
		Program.Start();
		var runner = Runner();

		var collection = new AsyncAssetLoaderCollection();
		var texts = new Dictionary<string, string>();
		var urls = new List<string> { _server.Url("/1.txt"), _server.Url("/2.txt") };
		runner.StartCoroutine(AssetDownloader.LoadAll(runner, urls, texts, collection));
		// Progress averages its loaders: 0 before either text arrives, 0.5 after one of the two, 1
		// after both. seen samples it every frame to catch the middle value.
		Assert.Equal(0f, collection.progress);
		var seen = new List<float>();
		Assert.True(Until(() => { seen.Add(collection.progress); return texts.Count == 2; }));
		Assert.Contains(0.5f, seen);
		Assert.Equal(1f, collection.progress);
		Assert.True(collection.isSuccess);
		Assert.Equal("two", texts[urls[1]]);

		// The list forms add what they load; a wrong extension starts nothing.
		var list = new List<string>();
		var assets = new Dictionary<string, UnityEngine.Object>();
		var loader = new AsyncAssetLoader();
		runner.StartCoroutine(AssetDownloader.LoadText(_server.Url("/1.txt"), list, loader));
		runner.StartCoroutine(AssetDownloader.LoadTexture2D(_server.Url("/p.png"), assets));
		// A .png URL given to the text loader starts no download, so list ends with only "one".
		runner.StartCoroutine(AssetDownloader.LoadText(_server.Url("/p.png"), list));
		// The wrong-extension call is not waited on, because it never adds anything.
		Assert.True(Until(() => loader.isDone && assets.Count == 1));
		Assert.Equal(new[] { "one" }, list);
		Assert.Equal(2, ((Texture2D)assets[_server.Url("/p.png")]).width);
	}

	[Fact]
	public void FailedDownloadsAreMarkedNotSuccess()
	{
		Program.Start();
		var runner = Runner();
		// A blocking 404 is finished at once, with an error and no asset.
		var missing = AssetDownloader.LoadText(null, _server.Url("/missing.txt"));
		Assert.True(missing.isDone && missing.isError);
		Assert.False(missing.isSuccess);
		Assert.Null(missing.asset);
		var file = AssetDownloader.LoadBytes(runner, AssetLoader.AddLocalPath(Path.Combine(DataPath, "none.txt")));
		var collection = new AsyncAssetLoaderCollection();
		var texts = new Dictionary<string, string>();
		// LoadAll still records a failed URL, with a null value, which is why Until waits for one
		// entry.
		runner.StartCoroutine(AssetDownloader.LoadAll(runner, new List<string> { _server.Url("/missing.txt") }, texts, collection));
		Assert.True(Until(() => file.isDone && texts.Count == 1));
		Assert.True(file.isError);
		Assert.True(collection.isError);
		Assert.Null(texts[_server.Url("/missing.txt")]);
	}

	[Fact]
	public void StalledDownloadTimesOut()
	{
		Program.Start();
		var loader = AssetDownloader.LoadText(Runner(), _server.Url("/stall.txt"));
		// The server holds this connection for 40 seconds, and the test waits the same 40 seconds
		// for the loader to report a timeout.
		Assert.True(Until(() => loader.isDone, 40f));
		Assert.True(loader.isTimedOut);
		Assert.True(loader.isError);
		Assert.False(loader.isSuccess);
		Assert.Null(loader.asset);
	}

	[Fact]
	public void ResourceLoaderLooksInResourcesThenDownloadedFiles()
	{
		Program.Start();
		// A full "Assets/Resources/..." path without extension finds the same asset as the
		// Resources-relative one.
		Assert.Contains("Exit", ResourceLoader.Load<TextAsset>("Assets/Resources/Locales/en").text);
		Assert.Null(ResourceLoader.Load<TextAsset>("Locales/none", false));

		WriteFile("pics/flag.png", Png(3, 5));
		var texture = ResourceLoader.LoadTexture("pics/flag");
		Assert.Equal(5, texture.height);
		// Loaded textures are cached, so the same object returns until UnloadUnusedAssets clears
		// the cache.
		Assert.Same(texture, ResourceLoader.LoadTexture("pics/flag"));
		ResourceLoader.UnloadUnusedAssets();
		Assert.NotSame(texture, ResourceLoader.LoadTexture("pics/flag"));
		Assert.Null(ResourceLoader.LoadTexture("pics/none"));

		WriteFile("bundles/level.unity3d", new byte[] { 1 });
		// A bundle loaded from the data folder keeps its file name with the extension.
		Assert.Equal("level.unity3d", ResourceLoader.LoadAssetBundle("bundles/level").name);
		Assert.Null(ResourceLoader.LoadAssetBundle("bundles/none"));
	}

	#endregion
}
