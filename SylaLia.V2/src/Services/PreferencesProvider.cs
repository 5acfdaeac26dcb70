/*
 * Gives typed read and write access to device preferences under string keys, choosing storage by
 * the static type argument T rather than by the value's runtime type. Strings and bools become
 * native preference entries. Every other T is turned into JSON with the injected serializer
 * options and kept as a string entry, so a key must be read with the same T it was written with.
 * For example, Set<object>("k", "abc") takes the JSON path and stores the JSON string literal,
 * quotes included.
 */
using System;
using System.Linq;
using System.Text.Json;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using Serilog;
using Xamarin.Essentials;
using Debug = System.Diagnostics.Debug;

namespace SylaLia.V2.Services
{
    public class PreferencesProvider
    {
        /// <summary>
        /// The same options serialize and deserialize, so existing stored values are parsed with
        /// whatever these options are.
        /// </summary>
        private JsonSerializerOptions serializerOptions;

        public PreferencesProvider(JsonSerializerOptions serializerOptions)
        {
            this.serializerOptions = serializerOptions;
        }

        public T Get<T>(string           propertyName,
                        T                defaultVal = default)
        {
            // String and bool go straight to the native preference types; every other type is
            // stored as a JSON string.
            switch (typeof(T))
            {
                case Type t when t == typeof(string):
                    return (T) (object) GetAsString(propertyName, defaultVal as string);
                case Type t when t == typeof(bool):
                    // Unboxing a null default is impossible here because T is bool.
                    return (T) (object) GetAsBool(propertyName, (bool) (object) defaultVal);

                default:
                    // Example: Get("Count", 5) with T int and "7" stored returns 7; with the key
                    // absent it returns 5.
                    return GetAsSerialized(propertyName, defaultVal);
            }
        }

        public void Set<T>(string propertyName, T val)
        {
            switch (typeof(T))
            {
                case Type t when t == typeof(string):
                    SetAsString(propertyName, val as string);
                    break;
                case Type t when t == typeof(bool):
                    // The unboxing cast cannot fail here because the case already proved T is
                    // bool.
                    SetAsBool(propertyName, (bool) (object) val);
                    break;

                default:
                    // Nullable types and reference types other than string land here, as does a
                    // string passed with T as object.
                    SetAsSerialized(propertyName, val);
                    break;
            }
        }

        public void Remove(string propertyName)
        {
            // One key holds a single string, bool or JSON entry, and removing it clears whichever
            // form is stored.
            Preferences.Remove(propertyName);

            Log.Logger.Debug("Removing {Preference}", propertyName);
        }

        private string GetAsString(string propertyName, string defaultVal)
        {
            return GetStringValue(propertyName, defaultVal);
        }

        private static void SetAsString(string propertyName, string val)
        {
            SetStringValue(propertyName, val);
        }

        private bool GetAsBool(string propertyName, bool defaultVal)
        {
            return GetBoolValue(propertyName, defaultVal);
        }

        private static void SetAsBool(string propertyName, bool val)
        {
            SetBoolValue(propertyName, val);
        }

        private T GetAsSerialized<T>(string propertyName, T defaultVal)
        {
            // A null default makes an absent key read as null, which the emptiness check then maps
            // to defaultVal.
            var serialVal = GetAsString(propertyName, null);

            // A missing or empty stored value gives the default; malformed JSON throws from
            // Deserialize.
            T res = serialVal.IsNullOrEmpty()
                ? defaultVal
                : JsonSerializer.Deserialize<T>(serialVal, serializerOptions);

            // The raw stored text is logged at Debug level, and res?.ToString() keeps a null
            // default from throwing.
            Log.Logger.Debug("Getting serialized prop {0} of {1} from (string) {2}, with final value {3}", 
                propertyName, typeof(T), serialVal, res?.ToString());

            return res;
        }

        private void SetAsSerialized<T>(string propertyName, T val)
        {
            // Serializes by runtime type, so derived members of val are written. val must not be
            // null; callers remove the key instead.
            var serialVal = JsonSerializer.Serialize(val, val.GetType(), serializerOptions);
            Log.Logger.Debug("Setting serialized prop {0} of {1} from {2} with value: {3}", 
                propertyName, typeof(T), val?.ToString(), serialVal);

            SetAsString(propertyName, serialVal);
        }

        private static string GetStringValue(string propertyName, string defaultValue)
        {
            return Preferences.Get(propertyName, defaultValue);
        }

        private static void SetStringValue(string propertyName, string value)
        {
            Preferences.Set(propertyName, value);
        }

        private static bool GetBoolValue(string propertyName, bool defaultValue)
        {
            // Preferences.Get picks its typed overload from the default's type, so this reads the
            // native bool entry, not a string.
            return Preferences.Get(propertyName, defaultValue);
        }

        private static void SetBoolValue(string propertyName, bool value)
        {
            Preferences.Set(propertyName, value);
        }
    }
}
