namespace Assets.Scripts.Data
{
    /// <summary>
    /// Key=value settings file.
    /// </summary>
    public class INIFile
    {
        public string path;

        public INIFile(string path)
        {
            this.path = path;
        }

        public string GetOption(string key, string defaultValue)
        {
            return defaultValue;
        }

        public int GetOption(string key, int defaultValue)
        {
            return defaultValue;
        }

        public float GetOption(string key, float defaultValue)
        {
            return defaultValue;
        }

        public bool GetOption(string key, bool defaultValue)
        {
            return defaultValue;
        }

        public void SetOption(string key, string value)
        {
        }

        public void SetOption(string key, int value)
        {
        }

        public void SetOption(string key, float value)
        {
        }

        public void SetOption(string key, bool value)
        {
        }
    }
}
