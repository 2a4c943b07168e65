// Stand-in for Plugin.Settings (Plugin.Settings, Plugin.Settings.Abstractions): key/value settings
// kept as JSON in one file, so they survive a restart of the app.
using System;
using System.Collections.Generic;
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
        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        private static readonly Lazy<ISettings> _current = new Lazy<ISettings>(() => new FileSettings());

        /// <summary>
        /// The settings file. The Android host points it into the app's files folder; by default it
        /// lies under the user's local application data.
        /// </summary>
        public static string FilePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Plugin.Settings", "settings.json");

        public static ISettings Current => _current.Value;
    }

    /// <summary>Reads and writes <see cref="CrossSettings.FilePath"/> on every call.</summary>
    internal class FileSettings : ISettings
    {
        private static readonly object _lock = new object();

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) && value != null ? value.ToObject<T>() : defaultValue;
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (_lock)
            {
                var values = Load();
                var token = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                if (values.TryGetValue(key, out var old) && JToken.DeepEquals(old, token))
                    return false;
                values[key] = token;
                Save(values);
                return true;
            }
        }

        public void Remove(string key)
        {
            lock (_lock)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        private static Dictionary<string, JToken> Load()
        {
            var path = CrossSettings.FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, JToken>();
            return JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path))
                   ?? new Dictionary<string, JToken>();
        }

        private static void Save(Dictionary<string, JToken> values)
        {
            var path = CrossSettings.FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented));
            File.Move(temp, path, true);
        }
    }
}
