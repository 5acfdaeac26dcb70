/*
 * Reads and writes values in the device's secure storage asynchronously, dispatching on the static
 * type argument T the same way for reads and writes. Every read goes through
 * GetSecureStringValueAsync, which turns an absent key into an empty string. Each getter then only
 * has to decide when stored text counts as missing and fall back to defaultVal. JSON is written by
 * the static type T with the injected serializer options, and a key must be read with the same T
 * it was stored under.
 */
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using Serilog;
using Xamarin.Essentials;

namespace SylaLia.V2.Services
{
    /// <summary>
    /// Keeps values in secure storage as strings: bools as their ToString text and other types as
    /// JSON.
    /// </summary>
    public class SecureStorageProvider
    {
        /// <summary>
        /// The same options serialize and deserialize, so writes and reads agree on property naming
        /// and other settings.
        /// </summary>
        private JsonSerializerOptions serializerOptions;

        public SecureStorageProvider(JsonSerializerOptions serializerOptions)
        {
            this.serializerOptions = serializerOptions;
        }

        public async Task<T> GetAsync<T>(string propertyName,
                                         T      defaultVal = default)
        {
            switch (typeof(T))
            {
                // The { } pattern only adds a non-null check, which typeof(T) always passes; the
                // when clause does the real match.
                case { } t when t == typeof(string):
                    // A missing or empty value yields defaultVal.
                    return (T) (object) await GetAsString(propertyName, defaultVal as string);
                case { } t when t == typeof(bool):
                    // Example: stored "True" returns true, while stored "yes" or an absent key
                    // returns defaultVal.
                    return (T) (object) await GetAsBool(propertyName, (bool) (object) defaultVal);

                default:
                    return await GetAsSerialized(propertyName, defaultVal);
            }
        }

        public async Task SetAsync<T>(string propertyName,
                                      T      val)
        {
            switch (typeof(T))
            {
                case { } t when t == typeof(string):
                    await SetAsString(propertyName, val as string);
                    break;
                case { } t when t == typeof(bool):
                    await SetAsBool(propertyName, (bool) (object) val);
                    break;

                default:
                    await SetAsSerialized(propertyName, val);
                    break;
            }
        }

        /// <summary>
        /// Nothing here is awaited and SecureStorage.Remove runs synchronously, so the returned
        /// task is already complete.
        /// </summary>
        public async Task RemoveAsync(string propertyName)
        {
            Log.Logger.Debug("Removing {Preference}", propertyName);

            SecureStorage.Remove(propertyName);
        }

        private async Task<string> GetAsString(string propertyName,
                                               string defaultVal)
        {
            var val = await GetSecureStringValueAsync(propertyName);

            // Because empty and absent look the same, a stored "" is read back as defaultVal, e.g.
            // "x" when that is the default.
            return val.IsNullOrEmpty() ? defaultVal : val;
        }

        private static async Task SetAsString(string propertyName,
                                              string val)
        {
            await SetSecureStringValueAsync(propertyName, val);
        }

        private async Task<bool> GetAsBool(string propertyName,
                                           bool   defaultVal)
        {
            // A missing or unparsable value yields defaultVal.
            return bool.TryParse(await GetSecureStringValueAsync(propertyName), out bool val) ? val : defaultVal;
        }

        private static async Task SetAsBool(string propertyName,
                                            bool   val)
        {
            // bool.ToString writes "True" or "False", which the bool.TryParse in GetAsBool reads
            // back.
            await SetSecureStringValueAsync(propertyName, val.ToString());
        }

        private async Task<T> GetAsSerialized<T>(string propertyName,
                                                 T      defaultVal)
        {
            var serialVal = await GetSecureStringValueAsync(propertyName);

            // An empty value gives defaultVal; malformed JSON throws from Deserialize.
            return serialVal.IsNullOrEmpty()
                ? defaultVal
                : JsonSerializer.Deserialize<T>(serialVal, serializerOptions);
        }

        private async Task SetAsSerialized<T>(string propertyName,
                                              T      val)
        {
            // Unlike PreferencesProvider, this serializes by the static type T, so members that
            // only a derived runtime type declares are not written when T is a base type.
            var serialVal = JsonSerializer.Serialize(val, serializerOptions);

            await SecureStorage.SetAsync(propertyName, serialVal);
        }

        private static async Task<string> GetSecureStringValueAsync(string propertyName)
        {
            // Maps a missing key (null) to an empty string so callers test only for empty.
            return await SecureStorage.GetAsync(propertyName)
                ?? string.Empty;
        }

        private static async Task SetSecureStringValueAsync(string propertyName,
                                                            string value)
        {
            await SecureStorage.SetAsync(propertyName, value);
        }
    }
}
