/*
 * A singleton kept across scene loads that feeds language tables into LocaleRegistry from three
 * sources: a LocaleSettings asset, JSON TextAssets and JSON downloaded from URLs.
 * LoadFromResources creates the instance from a Resources prefab when none exists. Awake registers
 * the bundled sources in that order and then switches to the saved or system language. Start
 * downloads the URL tables one at a time afterwards. The registry keeps the first table added for
 * each language, so earlier sources win over later ones for the same language.
 */
using ValneZo;
using ValneZo.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocaleManager : SingletonMonoBehaviour<LocaleManager>
{
    [SerializeField]
    LocaleSettings _localeSettings;

    [SerializeField]
    List<LocaleAsset> _jsonTextAssetLocales;

    [SerializeField]
    List<LocaleURL> _jsonUrlLocales;

    /// <summary>
    /// Language the registry uses in place of SystemLanguage.Unknown.
    /// </summary>
    [SerializeField]
    SystemLanguage _unknownLanguage;
    public SystemLanguage unknownLanguage { get { return _unknownLanguage; } }

    /// <summary>
    /// Fallback language used when the requested language has no registered table.
    /// </summary>
    [SerializeField]
    SystemLanguage _defaultLanguage;
    public SystemLanguage defaultLanguage { get { return _defaultLanguage; } }

    public static string ID = "LocaleManager";

    /// <summary>
    /// Does nothing if an instance already exists; otherwise it instantiates a copy of the loaded
    /// prefab, whose Awake then runs.
    /// </summary>
    public static void LoadFromResources()
    {
        if (!IsInstanced)
        {
            LocaleManager localeManager = ResourceLoader.Load<LocaleManager>(ID, true);

            if (localeManager != null)
            {
                GameObject.Instantiate(localeManager);
            }
            else
            {
                Debug.LogError("Could not load " + ID + " from Resources");
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(gameObject);

        // loading locales from unity assets
        if (_localeSettings != null)
        {
            for (int i = 0; i < _localeSettings.locales.Count; i++)
            {
                Locale locale = _localeSettings.locales[i];
                if (locale != null)
                {
                    LocaleRegistry.LoadLanguageAsLocale(locale);
                }
                else
                {
                    Debug.LogWarning("Skipping language '" + locale + "', invalid asset reference.", gameObject);
                }
            }
        }

        // ____ loading locales from json files
        for (int i = 0; i < _jsonTextAssetLocales.Count; i++)
        {
            LocaleAsset localeText = _jsonTextAssetLocales[i];
            TextAsset textAsset = localeText.asset;
            if (textAsset != null)
            {
                LocaleRegistry.LoadLanguageAsJSON(localeText.key, textAsset.text);
            }
            else
            {
                Debug.LogWarning("Skipping language '" + localeText.key + "', invalid asset reference.", gameObject);
            }
        }

        // The switch happens only after both bundled sources are registered, so the saved language
        // is checked against them; if it has no table, ChangeLanguage falls back to the default
        // language.
        Debug.Log("changing language to " + LocaleRegistry.systemLanguage, this);
        LocaleRegistry.ChangeLanguage(LocaleRegistry.systemLanguage);
    }

    /// <summary>
    /// Starts the async url loader, Locale Registry will ensure double entries are not created..
    /// </summary>
    public IEnumerator Start()
    {
        for (int i = 0; i < _jsonUrlLocales.Count; i++)
        {
            LocaleURL urlLocale = _jsonUrlLocales[i];
            var loader = AssetDownloader.LoadText(this, urlLocale.url, ThreadPriority.Normal, isDebug, urlLocale.key.ToString());
            // Yields one frame at a time until the download finishes or fails; a failed download
            // registers nothing and the loop moves on.
            while (!loader.isDone && !loader.isError) { yield return null; }
            if (loader.isSuccess) {
                LocaleRegistry.LoadLanguageAsJSON(urlLocale.key, loader.GetAsset<string>());
            }
        }
    }

}

[Serializable]
public class LocaleAsset
{
    public SystemLanguage key;
    public TextAsset asset;
}

[Serializable]
public class LocaleURL
{
    public SystemLanguage key;
    public string url;
}
