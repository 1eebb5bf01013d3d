/*
 * Makes System.Text.Json treat a SerializableVersion as a plain JSON string, parsed on read and
 * taken from Version on write.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace IXVEVO.Manageability.Data.ComplexDataClasses
{
    public class SerializableVersionJsonConverter : JsonConverter<SerializableVersion>
    {
        public override SerializableVersion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null token yields null here, which the constructor rejects with
            // ArgumentNullException.
            return (SerializableVersion)reader.GetString();
        }

        public override void Write(Utf8JsonWriter writer, SerializableVersion value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.Version);
        }
    }
}
