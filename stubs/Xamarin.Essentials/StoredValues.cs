// Stand-in for Xamarin.Essentials: the file behind Preferences and SecureStorage on this machine (a JSON object of
// key and value in the data folder that the start sets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xamarin.Essentials.Host;

namespace Xamarin.Essentials
{
    internal sealed class StoredValues
    {
        private static readonly object FileLock = new object();
        private readonly string fileName;
        private readonly bool privateFile;

        internal StoredValues(string fileName, bool privateFile)
        {
            this.fileName = fileName;
            this.privateFile = privateFile;
        }

        private string FilePath => Path.Combine(EssentialsHost.EnsureDirectory("shared_prefs"), fileName);

        /// <summary>Reads the stored value under the key, or null when absent.</summary>
        internal JsonNode Read(string key)
        {
            lock (FileLock)
            {
                var all = Load();
                return all.TryGetPropertyValue(key, out var node) ? node?.DeepClone() : null;
            }
        }

        internal void Write(string key, JsonNode value)
        {
            lock (FileLock)
            {
                var all = Load();
                all[key] = value;
                Save(all);
            }
        }

        internal bool Remove(string key)
        {
            lock (FileLock)
            {
                var all = Load();
                if (!all.Remove(key))
                {
                    return false;
                }

                Save(all);
                return true;
            }
        }

        private JsonObject Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new JsonObject();
            }

            var text = File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(text))
            {
                return new JsonObject();
            }

            return JsonNode.Parse(text) as JsonObject ?? new JsonObject();
        }

        private void Save(JsonObject all)
        {
            var path = FilePath;
            var temp = path + ".tmp";
            File.WriteAllText(temp, all.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            if (privateFile && !OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(temp, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }

            File.Move(temp, path, true);
        }
    }
}
