// Stand-in for the INIParser plug-in: a plain [section] / key=value file held in memory and written on flush.
using System.Collections.Generic;
using System.IO;
using System.Text;

public class INIParser
{
    string path;
    Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

    public void Open(string path)
    {
        this.path = path;
        sections.Clear();
        if (!File.Exists(path))
            return;
        Dictionary<string, string> section = null;
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                string name = line.Substring(1, line.Length - 2).Trim();
                if (!sections.TryGetValue(name, out section))
                    sections[name] = section = new Dictionary<string, string>();
            }
            else if (section != null && line.IndexOf('=') > 0)
            {
                int equals = line.IndexOf('=');
                section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1);
            }
        }
    }

    public string ReadValue(string section, string key, string defaultValue)
    {
        if (sections.TryGetValue(section, out Dictionary<string, string> keys) && keys.TryGetValue(key, out string value))
            return value;
        return defaultValue;
    }

    public void WriteValue(string section, string key, string value)
    {
        if (!sections.TryGetValue(section, out Dictionary<string, string> keys))
            sections[section] = keys = new Dictionary<string, string>();
        keys[key] = value;
    }

    public void SectionDelete(string section)
    {
        sections.Remove(section);
    }

    public void KeyDelete(string section, string key)
    {
        if (sections.TryGetValue(section, out Dictionary<string, string> keys))
            keys.Remove(key);
    }

    public void PerformFlush()
    {
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
        {
            text.Append('[').Append(section.Key).Append("]\n");
            foreach (KeyValuePair<string, string> entry in section.Value)
                text.Append(entry.Key).Append('=').Append(entry.Value).Append('\n');
            text.Append('\n');
        }
        File.WriteAllText(path, text.ToString());
    }
}
