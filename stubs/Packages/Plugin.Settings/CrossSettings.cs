// Replacement of the Xam.Plugins.Settings package (not served): CrossSettings.Current keeps the
// app's settings as one JSON file, settings.json, in the app's data folder (APP_DATA_DIR when set,
// else the folder the app's Cache<T> files use), read on every call so another process sees them.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    /// <summary>
    /// Values are stored as JSON tokens under their key; enums go in as their number, other
    /// objects as their JSON form. Storing null removes the key.
    /// </summary>
    class FileSettings : ISettings
    {
        readonly object _gate = new object();

        static string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("APP_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return Path.Combine(folder, "settings.json");
            }
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (_gate)
            {
                var token = Load()[key];
                if (token == null || token.Type == JTokenType.Null)
                    return defaultValue;
                return token.ToObject<T>();
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (_gate)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = JToken.FromObject(value);
                Save(values);
                return true;
            }
        }

        static JObject Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new JObject();
            return JObject.Parse(File.ReadAllText(path));
        }

        static void Save(JObject values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Written beside the file, then moved over it, so a reader never sees half a file.
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, values.ToString(Formatting.Indented));
            File.Move(temporary, path, true);
        }
    }
}
