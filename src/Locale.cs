/*
 * Serializable data types for localization content. A settings asset holds per-language tables of
 * key/value lines, icon labels and keyword tags. A helper maps a Unity SystemLanguage to a short
 * code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocaleSettings : ScriptableObject
{
    public const string ID = "LocaleSettings";
    public List<LocalizedIconLabel> localizedIconLabels = new List<LocalizedIconLabel>();
    public List<Locale> locales = new List<Locale>();
    public List<LocaleKeywordTags> keywordTags = new List<LocaleKeywordTags>();
    public List<string> tags = new List<string>();

    /// <summary>
    /// Returns a code only for Danish, English, German and Norwegian; any other language, including
    /// Unknown, yields an empty string.
    /// </summary>
    public static string SystemLanguageShort(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.Danish:
                return "dk";
            case SystemLanguage.English:
                return "en";
            case SystemLanguage.German:
                return "de";
            case SystemLanguage.Norwegian:
                return "nb";
            default:
                return string.Empty;
        }
    }
}

[Serializable]
public class LocaleKeywordTags
{
    public List<string> tags = new List<string>();
}

[Serializable]
public class LocalizedIconLabel
{
    public SystemLanguage language;
    public string name;
}

[Serializable()]
public class Locale
{
    /// <summary>
    /// Defaults to English, so a locale whose language was never set is registered as English.
    /// </summary>
    public SystemLanguage key = SystemLanguage.English;
    public List<LocaleLine> values = new List<LocaleLine>();
}

[Serializable()]
public class LocaleLine
{
    /// <summary>
    /// Keys should be unique within one Locale; LoadLanguageAsLocale logs duplicates and keeps the
    /// first value.
    /// </summary>
    public string key = string.Empty;
    public string value = string.Empty;

    /// <summary>
    /// Creates a line from a key and its value
    /// </summary>
    public LocaleLine(string key, string value)
    {
        this.key = key;
        this.value = value;
    }

    /// <summary>
    /// A clone contructor (copies one)
    /// </summary>
    public LocaleLine(LocaleLine localeLine)
    {
        key = localeLine.key;
        value = localeLine.value;
    }
}
