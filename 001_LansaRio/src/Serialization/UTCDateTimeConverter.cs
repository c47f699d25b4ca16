using System;
using System.Globalization;
using Newtonsoft.Json;

namespace LansaRio.Serialization
{
    /// <summary>
    /// Converts <see cref="DateTime"/> values from and to their UTC representation in JSON
    /// </summary>
    public class UTCDateTimeConverter : JsonConverter
    {
        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>Always <c>false</c>.</returns>
        public override bool CanConvert(Type objectType)
        {
            // Because this returns false, JSON.NET never picks the converter from a serializer's
            // Converters list. It only takes effect where attached explicitly, e.g. through
            // JsonConverterAttribute.
            return false;
        }

        /// <summary>
        /// Reads a UTC date from the JSON.
        /// </summary>
        /// <param name="reader">The JSON reader.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns>The parsed date, or <c>null</c> if no value is given.</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return null;
            }
            if (reader.Value is DateTime)
            {
                return ((DateTime)reader.Value).ToUniversalTime();
            }
            // The text must match exactly: seven fractional digits and a trailing Z, as WriteJson
            // produces. Anything else throws FormatException. The result has Kind Utc.
            return DateTime.ParseExact(reader.Value.ToString(), "yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// Writes the date as UTC in round-trip format to the JSON.
        /// </summary>
        /// <param name="writer">The JSON writer.</param>
        /// <param name="value">The date to write.</param>
        /// <param name="serializer">The serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            DateTime date = (DateTime)value;
            date = date.ToUniversalTime();
            // The "o" format of a Utc value has seven fractional digits and ends in Z, matching
            // the ReadJson pattern. ToUniversalTime treats a value of Kind Unspecified as local
            // time.
            writer.WriteValue(date.ToString("o"));
        }
    }
}
