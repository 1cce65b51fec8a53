/*
 * Looks up UI texts in the INI file for Userdata's language. It falls back to en-US when that file
 * does not exist or when Userdata is not yet set. The parsed file is cached and read again only
 * after the language changes. A key with no entry comes back as the key itself, and a backslash
 * followed by n in a value becomes a line break.
 */
using System.IO;

/// <summary>
/// Texts of the chosen language by key, read from data/lang/&lt;language&gt;.ini; a missing key shows as itself.
/// </summary>
public static class Translator
{
    static INIParser texts;
    static string loadedLanguage;

    static string get(string section, string key)
    {
        string language = Userdata.current != null ? Userdata.current.language : "en-US";
        if (texts == null || loadedLanguage != language)
        {
            string file = "data/lang/" + language + ".ini";
            texts = new INIParser();
            texts.Open(File.Exists(file) ? file : "data/lang/en-US.ini");
            loadedLanguage = language;
        }
        return texts.ReadValue(section, key, key).Replace("\\n", "\n");
    }

    public static string getTranslation(string key)
    {
        return get("translation", key);
    }

    public static string getMiscTranslation(string key)
    {
        return get("misc", key);
    }

    public static string getTranslationSection(string section, string key)
    {
        return get(section, key);
    }
}
