using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Privotec.Util.Converter
{
    /// <summary>
    /// Reads an int that the server sends as a number, as a numeric string, or as an empty string
    /// (read as 0).
    /// </summary>
    public class EmptyStringToZeroIntConverter : JsonConverter<int>
    {
        public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                var text = reader.GetString();
                return string.IsNullOrWhiteSpace(text) ? 0 : int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            return reader.GetInt32();
        }

        public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }
}
