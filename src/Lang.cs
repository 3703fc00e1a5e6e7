using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, in the selected language. Each dictionary is a tab-separated table
/// loaded from Resources: a header "key en zh es ..." and then one line a key.
/// </summary>
public class Lang
{
    public enum LanguageCode
    {
        NONE,
        EN,
        ZH,
        ES,
        JA,
        PT,
        DE,
        AR,
        FR,
        RU,
        KO
    }

    public static event Action<LanguageCode> OnLanguageChange;

    private static LanguageCode _selectedLanguage = LanguageCode.NONE;

    /// <summary>
    /// Dictionaries in the order they were added, by alias; each maps a key to its texts by
    /// language.
    /// </summary>
    private static Dictionary<string, Dictionary<string, Dictionary<LanguageCode, string>>> _dictionaries =
        new Dictionary<string, Dictionary<string, Dictionary<LanguageCode, string>>>();

    public static LanguageCode selectedLanguage
    {
        get { return _selectedLanguage; }
        set
        {
            // Listeners hear only real changes.
            if (_selectedLanguage != value)
            {
                _selectedLanguage = value;
                if (OnLanguageChange != null)
                {
                    OnLanguageChange(value);
                }
            }
        }
    }

    /// <summary>
    /// Loads the table at assetPath under aliasName; adding the same alias again replaces it.
    /// </summary>
    public static void AddDictionary(string aliasName, string assetPath)
    {
        var asset = Resources.Load<TextAsset>(assetPath);
        var table = new Dictionary<string, Dictionary<LanguageCode, string>>();
        if (asset == null)
        {
            Debug.Log("Language table not found: " + assetPath);
        }
        else
        {
            string[] lines = asset.text.Replace("\r", string.Empty).Split('\n');
            string[] header = lines[0].Split('\t');
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split('\t');
                if (cells[0] == string.Empty)
                {
                    continue;
                }
                var texts = new Dictionary<LanguageCode, string>();
                for (int column = 1; column < cells.Length && column < header.Length; column++)
                {
                    if (cells[column] != string.Empty)
                    {
                        texts[(LanguageCode)Enum.Parse(typeof(LanguageCode), header[column], true)] = cells[column];
                    }
                }
                table[cells[0]] = texts;
            }
        }
        _dictionaries[aliasName] = table;
    }

    /// <summary>
    /// The selected language's text, else the English one, else the key itself.
    /// </summary>
    public static string GetText(string key)
    {
        foreach (var table in _dictionaries.Values)
        {
            Dictionary<LanguageCode, string> texts;
            if (table.TryGetValue(key, out texts))
            {
                string text;
                if (texts.TryGetValue(_selectedLanguage, out text) || texts.TryGetValue(LanguageCode.EN, out text))
                {
                    return text;
                }
            }
        }
        return key;
    }

    /// <summary>
    /// The code for the machine's language, EN where none fits.
    /// </summary>
    public static LanguageCode GetOSLanguageCode()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese: return LanguageCode.ZH;
            case SystemLanguage.Spanish: return LanguageCode.ES;
            case SystemLanguage.Japanese: return LanguageCode.JA;
            case SystemLanguage.Portuguese: return LanguageCode.PT;
            case SystemLanguage.German: return LanguageCode.DE;
            case SystemLanguage.Arabic: return LanguageCode.AR;
            case SystemLanguage.French: return LanguageCode.FR;
            case SystemLanguage.Russian: return LanguageCode.RU;
            case SystemLanguage.Korean: return LanguageCode.KO;
            default: return LanguageCode.EN;
        }
    }
}
