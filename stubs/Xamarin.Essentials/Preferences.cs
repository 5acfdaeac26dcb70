// Stand-in for Xamarin.Essentials.Preferences: the app's settings kept in a file under EssentialsHost.DataDirectory.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly StoredValues Store = new StoredValues("preferences.json", false);

        public static string Get(string key, string defaultValue)
        {
            var node = Store.Read(key) as JsonValue;
            return node != null && node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            var node = Store.Read(key) as JsonValue;
            return node?.GetValueKind() switch
            {
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                _ => defaultValue,
            };
        }

        /// <summary>A null value removes the key, as on the phone.</summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Store.Remove(key);
                return;
            }

            Store.Write(key, JsonValue.Create(value));
        }

        public static void Set(string key, bool value) => Store.Write(key, JsonValue.Create(value));

        public static void Remove(string key) => Store.Remove(key);
    }
}
