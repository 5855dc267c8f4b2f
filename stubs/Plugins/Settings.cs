// Stand-in for the Xam.Plugins.Settings package (Plugin.Settings): a key/value store kept as a JSON
// file in the app's data folder (APP_DATA_DIR, else the user's local application data), so values
// outlast a relaunch as they do on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static SettingsImplementation Current { get; } = new SettingsImplementation();
    }

    public class SettingsImplementation
    {
        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("APP_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MultiEventsApp"), "settings.json");

        Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            return Load().TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
        }

        public void AddOrUpdateValue<T>(string key, T value)
        {
            var values = Load();
            values[key] = Convert.ToString(value);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }
}
