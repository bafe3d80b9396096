/*
 * Wraps System.Text.Json behind a lazily created shared instance. Reads are case-insensitive,
 * accept numbers written as strings, skip comments and allow trailing commas, and a custom
 * converter lets JSON numbers and booleans fill string members. Writes use relaxed escaping or,
 * through a separate option set, also allow NaN and infinities. Each method catches failures, logs
 * them, and returns default or an empty string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;

namespace Privotec.Util
{
    /// <summary>
    /// Lenient JSON helper. Its methods log errors and return a default instead of throwing.
    /// </summary>
    public class JsonParser
    {
        /// <summary>
        /// volatile lets the double-checked lock in Instanse publish a fully constructed object to
        /// other threads.
        /// </summary>
        private static volatile JsonParser _instanse = null;

        public static JsonParser Instanse
        {
            get
            {
                if (_instanse == null)
                {
                    lock (_sync)
                    {
                        if (_instanse == null)
                        {
                            _instanse = new JsonParser();
                        }
                    }
                }
                return _instanse;
            }
        }

        /// <summary>
        /// Public and mutable: changes made through it affect every later DeserializeToStr call on
        /// the shared instance.
        /// </summary>
        public JsonSerializerOptions DeserializerOptions { get; } = new JsonSerializerOptions
        {
            //默认不区分大小写
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            //支持注释
            ReadCommentHandling = JsonCommentHandling.Skip,
            //允许多余的 “,”
            AllowTrailingCommas = true,
            //支持fields
            IncludeFields = true
        };
        private JsonSerializerOptions SerializerOptions { get; } = new JsonSerializerOptions
        {
            //默认不区分大小写
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            //支持注释
            ReadCommentHandling = JsonCommentHandling.Skip,
            //允许多余的 “,”
            AllowTrailingCommas = true,
            //支持fields
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// As SerializerOptions, but NaN and infinities are written as "NaN", "Infinity".
        /// </summary>
        private JsonSerializerOptions NaNSerializerOptions { get; } = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        public JsonParser()
        {
            // The converter is added only to the reading options, so it affects deserialization
            // only.
            DeserializerOptions.Converters.Add(new JsonStringConverter());
        }

        public T DeserializeToStr<T>(string json)
        {
            try
            {
                // Both null and "" return default without logging. Malformed JSON logs the text
                // and error and also returns default.
                if (string.IsNullOrEmpty(json))
                    return default(T);
                return JsonSerializer.Deserialize<T>(json, DeserializerOptions);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"DeserializeToStr.JsonParser, Json String Convert Error：{json},error:{ex}");
                return default(T);
            }
        }

        public string Serialize(object value)
        {
            try
            {
                return JsonSerializer.Serialize(value, SerializerOptions);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Serialize.JsonParser, Json String Convert Error And Class Name：" + value.GetType().Name);
                return string.Empty;
            }
        }

        /// <summary>
        /// Serialize for values that may hold NaN or infinite doubles, which Serialize refuses.
        /// </summary>
        public string AllowNaNSerialize(object value)
        {
            try
            {
                return JsonSerializer.Serialize(value, NaNSerializerOptions);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("AllowNaNSerialize.JsonParser, Json String Convert Error And Class Name：" + value?.GetType().Name + "," + ex);
                return string.Empty;
            }
        }

        private static object _sync { get; } = new object();
    }
    public class JsonStringConverter : JsonConverter<string>
    {
        /// <summary>
        /// Maps any scalar token to a string: {"id":123} gives "123", true gives "True" in
        /// bool.ToString casing, and a string is returned unchanged. Numbers try int, then long,
        /// then double, and the double is formatted with the current culture. Objects, arrays, and
        /// numbers that fit none of the three throw JsonException, which DeserializeToStr turns
        /// into default.
        /// </summary>
        public override string Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }
            if (reader.TokenType == JsonTokenType.Number)
            {
                if (reader.TryGetInt32(out int intValue))
                {
                    return intValue.ToString();
                }
                else if (reader.TryGetInt64(out long longValue))
                {
                    return longValue.ToString();
                }
                else if (reader.TryGetDouble(out double doubleValue))
                {
                    return doubleValue.ToString();
                }
            }
            else if (reader.TokenType == JsonTokenType.String)
            {
                return reader.GetString();
            }
            else if (reader.TokenType == JsonTokenType.True
                || reader.TokenType == JsonTokenType.False)
            {
                return reader.GetBoolean().ToString();
            }
            throw new JsonException();
        }

        public override void Write(
            Utf8JsonWriter writer,
            string value,
            JsonSerializerOptions options)
        {
            // Strings are always written back as JSON strings, whatever token they were read from.
            writer.WriteStringValue(value);
        }
    }
}
