/*
 * Wraps INIParser to read and write typed options, all kept under one settings section of a single
 * file. Numbers go through the invariant culture in both directions, so a file written under one
 * locale parses the same under another. Bools use the framework's True and False text.
 */
using System.Globalization;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// Key=value settings file; every SetOption is written to the file at once.
    /// </summary>
    public class INIFile
    {
        const string section = "settings";
        INIParser ini = new INIParser();

        public INIFile(string path)
        {
            ini.Open(path);
        }

        public string GetOption(string key, string defaultValue)
        {
            return ini.ReadValue(section, key, defaultValue);
        }

        public int GetOption(string key, int defaultValue)
        {
            // Any text that does not parse as an integer, such as 1.5 or a value past the int
            // range, gives defaultValue.
            return int.TryParse(GetOption(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public float GetOption(string key, float defaultValue)
        {
            return float.TryParse(GetOption(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
        }

        public bool GetOption(string key, bool defaultValue)
        {
            // bool.TryParse accepts true or false in any letter case, with surrounding spaces;
            // anything else, including 1 or yes, gives defaultValue.
            return bool.TryParse(GetOption(key, ""), out bool value) ? value : defaultValue;
        }

        public void SetOption(string key, string value)
        {
            ini.WriteValue(section, key, value);
            ini.PerformFlush();
        }

        public void SetOption(string key, int value)
        {
            SetOption(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetOption(string key, float value)
        {
            SetOption(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetOption(string key, bool value)
        {
            SetOption(key, value.ToString());
        }
    }
}
