// Stand-in for Xamarin.Essentials.SecureStorage: secrets (the login tokens) kept in a file readable only by this
// user (mode 600) under EssentialsHost.DataDirectory. This machine has no key store, so they are not encrypted.
using System;
using System.Threading.Tasks;
using System.Text.Json.Nodes;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly StoredValues Store = new StoredValues("secure_storage.json", true);

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            return Task.Run(() => (Store.Read(key) as JsonValue)?.GetValue<string>());
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            return Task.Run(() => Store.Write(key, JsonValue.Create(value)));
        }

        public static bool Remove(string key) => Store.Remove(key);
    }
}
