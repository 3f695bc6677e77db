// The engine's part of the locales and sound events: the LocaleManager prefab loaded by Resources path (its
// languages from Resources/Locales/<short code>.json) and the AudioEventsController a level holds (a group of
// clips for each SND_* event the game sends).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static Levels;

public static partial class Levels
{
	static partial void RegisterLocalePrefabs()
	{
		LocalePrefabs.Register();
	}

	/// The level's sound events: one AudioEventsController with a group for every SND_* event.
	public static AudioEventsController AddAudioEvents()
	{
		return LocalePrefabs.AddAudioEvents();
	}
}

public static class LocalePrefabs
{
	/// The languages the game names (LocaleSettings.SystemLanguageShort), the game's own first.
	public static readonly SystemLanguage[] Languages = { SystemLanguage.Norwegian, SystemLanguage.English, SystemLanguage.Danish, SystemLanguage.German };

	public static void Register()
	{
		// Created by LocaleRegistry on first use (LocaleManager.LoadFromResources); a device language the
		// game has no text for falls back to Norwegian.
		Resources.RegisterPrefab(LocaleManager.ID, () =>
		{
			var manager = new GameObject(LocaleManager.ID).AddComponent<LocaleManager>();
			var assets = new List<LocaleAsset>();
			foreach (var language in Languages)
			{
				var asset = new LocaleAsset();
				asset.key = language;
				asset.asset = Resources.Load<TextAsset>("Locales/" + LocaleSettings.SystemLanguageShort(language));
				assets.Add(asset);
			}
			Set(manager, "_jsonTextAssetLocales", assets);
			Set(manager, "_jsonUrlLocales", new List<LocaleURL>());
			Set(manager, "_unknownLanguage", SystemLanguage.Norwegian);
			Set(manager, "_defaultLanguage", SystemLanguage.Norwegian);
			return manager.gameObject;
		});
	}

	/// Each event: its name, the clips to pick from at random (length in seconds each) and whether it
	/// stops the voice playing. Laughter plays once, then again only after three seconds.
	public static AudioEventsController AddAudioEvents()
	{
		var events = new GameObject("AudioEventsController").AddComponent<AudioEventsController>();
		Group(events, "SND_Click_01", false, 0.15f);
		Group(events, "SND_OpenDialogStandard", false, 0.4f);
		Group(events, "SND_OpenDialogMessage", false, 0.4f);
		Group(events, "SND_Pause_ON", true, 0.3f);
		Group(events, "SND_Pause_OFF", true, 0.3f);
		Group(events, "SND_AddPoints", false, 0.3f);
		Group(events, "SND_Fail_01", true, 0.5f);
		Group(events, "SND_CCSuccess_01", false, 0.3f);
		Group(events, "SND_SnowSlide", false, 0.6f, 0.7f);
		Group(events, "SND_JumpStart", true, 0.8f);
		for (var i = 1; i <= 6; i++) Group(events, "SND_Trick" + i, false, 0.5f);
		Group(events, "SND_Land", true, 0.6f);
		Group(events, "SND_JumpFail", true, 0.9f);
		Group(events, "SND_ShowEndScore", true, 1.2f);
		Group(events, "SND_BratHitBySnowball", true, 0.5f, 0.6f);
		Group(events, "SND_BrattThrowSnowball", false, 0.4f);
		var laughter = Group(events, "SND_BrattLaughter", false, 1.0f, 1.3f, 0.9f);
		laughter.once = true;
		laughter.reset = true;
		laughter.resetTime = 3f;
		return events;
	}

	static AudioEventsController.EventGroup Group(AudioEventsController events, string name, bool stopCurrent, params float[] lengths)
	{
		var group = new AudioEventsController.EventGroup();
		group.audioEvent = name;
		group.once = false;
		group.priority = stopCurrent;
		for (var i = 0; i < lengths.Length; i++)
		{
			var entry = new AudioCollectionEntry();
			entry.audioClip = AudioClip.Create(name + "_" + (i + 1), (int)(lengths[i] * 44100), 1, 44100, false, false);
			entry.desc = name;
			group.audioList.Add(entry);
		}
		events.audioEventGroups.Add(group);
		return group;
	}

}
