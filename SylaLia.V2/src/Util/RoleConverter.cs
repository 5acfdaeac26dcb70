/*
 * Deserializes a UserOrganizationRole JSON object as a Student or Parent, chosen by its integer
 * role type, and writes any role through the same copied options. Read walks a copy of the reader
 * to find the role type, so the real reader stays at the object's start for the final deserialize.
 * The copied options are built once, on the first Read or Write that passes options, and are
 * reused afterward.
 */
using System;
using Campus.API.V2.RestClient.DTOs;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SylaLia.V2.Util
{
    // https://docs.microsoft.com/en-us/dotnet/standard/serialization/system-text-json-polymorphism
    public class RoleConverter : JsonConverter<UserOrganizationRole>
    {
        /// <summary>
        /// Holds the caller's options without this converter, so the nested Deserialize and
        /// Serialize calls do not come back into this converter.
        /// </summary>
        private JsonSerializerOptions serializerOptions;

        public override UserOrganizationRole Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // Utf8JsonReader is a struct, so this copy can move ahead while the original still
            // points at the object's start token.
            var readerClone = reader;
            var roleType = UserRoleType.Unknown;
            var storedDepth = readerClone.CurrentDepth;
            // Scanning stops once a role type other than Unknown is read, or at the EndObject
            // whose depth equals the start depth.
            while (roleType == UserRoleType.Unknown && !IsFinished(storedDepth, ref readerClone))
            {
                readerClone.Read();
                if (readerClone.TokenType == JsonTokenType.PropertyName)
                {
                    if (readerClone.GetString()?.Equals(nameof(UserOrganizationRole.RoleType),
                            StringComparison.OrdinalIgnoreCase) ?? false)
                    {
                        readerClone.Read();
                        roleType = (UserRoleType)readerClone.GetInt32();
                    }
                }
            }

            CopyOptionsIfNotYet(options);

            return roleType switch
            {
                UserRoleType.Student => JsonSerializer.Deserialize<Student>(ref reader, serializerOptions),
                UserRoleType.Parent => JsonSerializer.Deserialize<Parent>(ref reader, serializerOptions),
                _ => JsonSerializer.Deserialize<UserOrganizationRole>(ref reader, serializerOptions)
            };
        }

        public override void Write(Utf8JsonWriter writer,
            UserOrganizationRole value,
            JsonSerializerOptions options)
        {
            CopyOptionsIfNotYet(options);
            JsonSerializer.Serialize(writer, value, serializerOptions);
        }

        private void CopyOptionsIfNotYet(JsonSerializerOptions options)
        {
            if (serializerOptions != null || options == null) return;
            serializerOptions = new JsonSerializerOptions(options);
            serializerOptions.Converters.Remove(this);
        }

        private bool IsFinished(int storedDepth, ref Utf8JsonReader reader)
        {
            return reader.TokenType == JsonTokenType.EndObject && reader.CurrentDepth == storedDepth;
        }
    }
}
