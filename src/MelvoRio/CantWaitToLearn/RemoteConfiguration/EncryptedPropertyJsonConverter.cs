/*
 * Passed to DeserializeObject, Newtonsoft asks CanConvert for each string target and reads those
 * values through ReadJson. Because CanWrite is false, serialization uses the default writer and
 * WriteJson is not reached.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace MelvoRio.CantWaitToLearn.RemoteConfiguration
{
    /// <summary>
    /// Reads the config format's encrypted properties: a string value "encrypted:BASE64" is the
    /// RSA (OAEP SHA-256) cipher text of the property's value; other values read as they are.
    /// </summary>
    public class EncryptedPropertyJsonConverter : JsonConverter
    {
        public const string Prefix = "encrypted:";

        private readonly RSA privateKey;

        public EncryptedPropertyJsonConverter(RSA privateKey)
        {
            this.privateKey = privateKey;
        }

        public override bool CanConvert(Type objectType) => objectType == typeof(string);

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null stays null and skips the prefix check.
            if (reader.TokenType == JsonToken.Null) return null;
            // A number or boolean read into a string property comes back as invariant-culture
            // text, for example 1.5 as "1.5".
            var value = Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            if (value == null || !value.StartsWith(Prefix, StringComparison.Ordinal)) return value;
            // Without a key, any encrypted value fails the whole deserialization, while plain
            // values still read.
            if (privateKey == null) throw new JsonSerializationException($"Encrypted property at {reader.Path} but no key is set.");
            // Bad Base64 throws FormatException here, and a wrong key or damaged cipher makes
            // Decrypt throw CryptographicException.
            var cipher = Convert.FromBase64String(value.Substring(Prefix.Length));
            return Encoding.UTF8.GetString(privateKey.Decrypt(cipher, RSAEncryptionPadding.OaepSHA256));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
