/*
 * A static store of per-language string tables keyed by SystemLanguage, with the chosen language
 * saved in PlayerPrefs. The Load methods build a dictionary and pass it to AddLanguage, which
 * keeps the first table for a language and refuses later ones. Most entry points call Initialize
 * first, which makes sure a LocaleManager exists so its unknown and default fallback languages are
 * available. Lookups resolve the active language through currentLanguageId. ChangeLanguage saves a
 * new choice and raises onLanguageChanged.
 */
using ValneZo.JSON;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class LocaleRegistry
{
    const string systemlanguageId = "systemLanguage";
    static Dictionary<SystemLanguage, Dictionary<string, string>> _languages = new Dictionary<SystemLanguage, Dictionary<string, string>>();
    /// <summary>
    /// Seeded from the saved preference on first use of the class; currentLanguageId and
    /// ChangeLanguage replace it when it has no table.
    /// </summary>
    static SystemLanguage _currentLanguageId = systemLanguage;

    /// <summary>
    /// The language selected by the user, saved to prefs.
    /// </summary>
    public static SystemLanguage systemLanguage
    {
        get
        {
            //reason for initialize at this level, is that prefs are used to determine language.
            Initialize();
            return (SystemLanguage)PlayerPrefs.GetInt(systemlanguageId, (int)Application.systemLanguage);
        }
        private set { PlayerPrefs.SetInt(systemlanguageId, (int)value); }
    }

    static bool _isInitialized = false;

    public static event System.Action<SystemLanguage> onLanguageChanged;


    /// <summary>
    /// Reading this can rewrite the stored id. Unknown is first mapped to the manager's unknown
    /// language, then any id without a table is replaced by the default language. For example, if
    /// the id is Unknown and unknownLanguage is German but only English is loaded, the default
    /// language is returned. This rewrite neither saves the preference nor raises
    /// onLanguageChanged.
    /// </summary>
    public static SystemLanguage currentLanguageId
    {
        get
        {
            Initialize();

            if (IsLanguageUnknown(_currentLanguageId))
            {
                Debug.Log(_currentLanguageId + " language is unknown..");
                _currentLanguageId = ChangeToUnknownLanguage(_currentLanguageId);
            }

            if (!IsLanguageValid(_currentLanguageId))
            {
                Debug.Log(_currentLanguageId + " language is not valid..");
                _currentLanguageId = ChangeToDefaultLanguage(_currentLanguageId);
            }

            return _currentLanguageId;
        }
        set { ChangeLanguage(value); }
    }

    /// <summary>
    /// The flag is set only once a LocaleManager instance exists, so a failed load is tried again
    /// on the next call.
    /// </summary>
    private static void Initialize()
    {
        if (!_isInitialized)
        {
            LocaleManager.LoadFromResources();

            if (LocaleManager.IsInstanced)
            {
                _isInitialized = true;
            }
        }
    }

    private static Dictionary<string, string> currentLanguage
    {
        get
        {
            Initialize();

            // Reading currentLanguageId here applies the fallbacks and updates _currentLanguageId
            // before the lookup; if no table matches, an error is logged and null is returned.
            if (currentLanguageId != SystemLanguage.Unknown && _languages.ContainsKey(_currentLanguageId))
            {
                return _languages[_currentLanguageId];
            }

            Debug.LogError("Language registry does not contain " + _currentLanguageId);
            return null;
        }
    }

    /// <summary>
    /// Returns false and leaves the existing table untouched when the language is already
    /// registered.
    /// </summary>
    public static bool AddLanguage(SystemLanguage key, Dictionary<string,string> language)
    {
        Initialize();

        if (!_languages.ContainsKey(key))
        {
            _languages.Add(key, language);
            return true;
        }

        return false;
    }

    public static bool LoadLanguageAsLocale(Locale locale)
    {
        Dictionary<string,string> language = new Dictionary<string,string>();

        List<LocaleLine> lines = locale.values;
        foreach (var line in lines)
        {
            if (language.ContainsKey(line.key))
            {
                Debug.LogError("Multiple locale line keys: '" + line.key + "' Lang: " + locale.key);
            }
            else
            {
                language.Add(line.key, line.value);
            }
        }

        return AddLanguage(locale.key, language);
    }

    public static bool LoadLanguageAsJSONFile(SystemLanguage key, string path)
    {
        if (File.Exists(path))
        {
            return LoadLanguageAsJSON(key, File.ReadAllText(path));
        }

        Debug.LogError("Could not load language (" + key + ") from '" + path + "'");
        return false;
    }

    public static bool LoadLanguageAsJSON(SystemLanguage key, string json)
    {
        Dictionary<string,string> language = new Dictionary<string,string>();

        if (!string.IsNullOrEmpty(json))
        {
            // Each JSON member becomes one entry; a value that is not a string is stored as null.
            var jsonObject = JSONSerializer.DeserializeObject(json) as Dictionary<string, object>;
            foreach (var item in jsonObject)
            {
                language.Add(item.Key, item.Value as string);
            }
        }
        else
        {
            Debug.LogError("Could not parse '" + json + "' as JSON.");
        }

        // Even for empty text an empty table is added, which claims the language so later tables
        // for it are refused.
        return AddLanguage(key, language);
    }

    public static bool LoadLanguageAsCSVFile(SystemLanguage key, string path)
    {
        if (File.Exists(path))
        {
            return LoadLanguageAsCSV(key, File.ReadAllText(path));
        }

        Debug.LogError("Could not load language (" + key + ") from '" + path + "'");
        return false;
    }

    public static bool LoadLanguageAsCSV(SystemLanguage key, string csv)
    {
        Dictionary<string, string> language = new Dictionary<string, string>();

        if (!string.IsNullOrEmpty(csv))
        {
            string[] pairs = csv.Split(',');
            // The text is read as alternating key,value items, two at a time through the loop's
            // i++ and the one inside the call. For example, "a,b,c,d" gives a→b and c→d. An odd
            // trailing item is ignored, and a repeated key makes Dictionary.Add throw.
            for (int i = 0; i + 1 < pairs.Length; i++)
            {
                language.Add(pairs[i++], pairs[i]);
            }
        }
        else
        {
            Debug.LogError("Could not parse '" + csv + "' as CSV.");
        }

        return AddLanguage(key, language);
    }

    public static bool ContainsKey(string key)
    {
        return currentLanguage != null && currentLanguage.ContainsKey(key);
    }

    /// <summary>
    /// Returns the key if language is not found
    /// </summary>
    public static string GetText(string key)
    {
        Initialize();

        // A missing key or missing table returns the key itself, so callers get the raw key rather
        // than an exception.
        if (ContainsKey(key))
        {
            return currentLanguage[key];
        }

        Debug.LogError("current language " + currentLanguage + " does not contain '" + key + "'");
        return key;
    }

    /// <summary>
    /// Resolves the request through the same Unknown and default fallbacks as currentLanguageId.
    /// Only if the result differs from the current id does it store it, save it to PlayerPrefs and
    /// raise onLanguageChanged, returning true only then.
    /// </summary>
    public static bool ChangeLanguage(SystemLanguage key)
    {
        Initialize();

        if (IsLanguageUnknown(key))
        {
            key = ChangeToUnknownLanguage(key);
        }

        if (!IsLanguageValid(key))
        {
            Debug.LogWarning("Could not change language to '" + key + "' as it was not valid.");
            key = ChangeToDefaultLanguage(key);
        }

        if (!_currentLanguageId.Equals(key))
        {
            _currentLanguageId = key;
            systemLanguage = key;
            FireLanguageChanged();
            return true;
        }

        return false;
    }

    private static SystemLanguage ChangeToUnknownLanguage(SystemLanguage key)
    {
        if (LocaleManager.IsInstanced)
        {
            key = LocaleManager.Instance.unknownLanguage;
        }
        return key;
    }

    private static SystemLanguage ChangeToDefaultLanguage(SystemLanguage key)
    {
        if (LocaleManager.IsInstanced)
        {
            key = LocaleManager.Instance.defaultLanguage;
        }
        return key;
    }

    private static bool IsLanguageUnknown(SystemLanguage key)
    {
        return key == SystemLanguage.Unknown;
    }

    private static bool IsLanguageValid(SystemLanguage key)
    {
        return _languages.ContainsKey(key);
    }

    /// <summary>
    /// Invokes the event Action for OnLanguageChanged()
    /// </summary>
    public static bool FireLanguageChanged()
    {
        if (onLanguageChanged != null)
        {
            onLanguageChanged(_currentLanguageId);
            return true;
        }

        return false;
    }
}
