/// <summary>
/// Texts of the chosen language by key.
/// </summary>
public static class Translator
{
    public static string getTranslation(string key)
    {
        return key;
    }

    public static string getMiscTranslation(string key)
    {
        return key;
    }

    public static string getTranslationSection(string section, string key)
    {
        return key;
    }
}
