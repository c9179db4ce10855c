/*
 * Serializes and deserializes JSON through Newtonsoft.Json with one list of converters. The list
 * is a bool converter that every instance applies, plus any converters handed to the constructor.
 * Each public method asks ObtenerConverters for the merged list before calling into the library,
 * so converters given at construction apply to strings, tokens and output alike. The date and
 * time-span converters defined below are not in the base list, so callers must pass them in.
 * TimespanConverter and DateTimenConverter both take their date-time pattern from
 * FormatoFechaHoraJson.
 */
using MoreLinq;
using Devices = Microsoft.Maui.Controls.Device;
using JsonConverter = Newtonsoft.Json.JsonConverter;

namespace RenleZa.Nucleo.Utilidades
{
    public class ConversorJson
    {
        /// <summary>
        /// Static and mutable. The converters below copy it into their own format field when each
        /// instance is created, so changing it later only affects converters built afterwards.
        /// </summary>
        public static string FormatoFechaHoraJson = "dd/MM/yyyy HH:mm:ss";
       
        /// <summary>
        /// Built once when the type initializes, so every ConversorJson shares this single
        /// BooleanConverter instance.
        /// </summary>
        public static JsonConverter[] BaseConverters = new[] { BooleanJsonConverter };

        /// <summary>
        /// Each of these getters returns a new converter on every access, so format fields changed
        /// on one instance don't carry over to the next.
        /// </summary>
        public static DateTimenConverter DateTimeJsonConverter => new DateTimenConverter();
        public static TimespanConverter TimeSpanToDateJsonConverter => new TimespanConverter();
        public static BooleanConverter BooleanJsonConverter => new BooleanConverter();
        /// <summary>
        /// Stays empty unless the constructor receives a non-null array. An empty or null value
        /// here makes ObtenerConverters fall back to the base list alone.
        /// </summary>
        public JsonConverter[] Converters = new JsonConverter[0];

        public ConversorJson(params JsonConverter[] converters)
        {
            if (converters != null)
            {
                Converters = converters;
            }
        }

        private JsonConverter[] ObtenerConverters()
        {
            JsonConverter[] converters;
            // With no custom converters, the shared base array itself is returned, not a copy.
            if (Converters == null || Converters.Length == 0)
            {
                converters = BaseConverters;
            }
            else
            {
                // Base converters go first. With one base and two custom converters the result has
                // three entries, with the custom ones at indexes 1 and 2.
                converters = new JsonConverter[BaseConverters.Length + Converters.Length];
                BaseConverters.CopyTo(converters, 0);
                Converters.CopyTo(converters, BaseConverters.Length);
            }

            return converters;
        }

        /// <summary>
        /// A parse failure, whether invalid JSON or JSON that isn't an object, yields default(T)
        /// instead of an exception. A missing property does the same. Only the conversion of a
        /// property that is found can still throw.
        /// </summary>
        public T FromJsonObject<T>(string nombrePropiedad, string stringJsonObject)
        {
            Newtonsoft.Json.Linq.JObject jObject;

            try
            {
                jObject = Newtonsoft.Json.Linq.JObject.Parse(stringJsonObject);
            }
            catch (Exception)
            {
                jObject = null;
            }

            // A property whose value is JSON null is still a token, not C# null, so it goes on to
            // FromJson.
            if (jObject == null || jObject[nombrePropiedad] == null)
            {
                return default(T);
            }

            return FromJson<T>(jObject[nombrePropiedad]);
        }

        public T FromJson<T>(string stringJson)
        {
            JsonConverter[] converters = ObtenerConverters();

            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(stringJson, converters);
        }

        public T FromJson<T>(Newtonsoft.Json.Linq.JToken tokenJson)
        {
            JsonConverter[] converters = ObtenerConverters();
            // ToObject takes a serializer rather than a converter list, so a fresh serializer with
            // default settings gets the merged converters added in order.
            var serializer = new Newtonsoft.Json.JsonSerializer();
            converters.ForEach((converter) =>
            {
                serializer.Converters.Add(converter);
                return;
            });

            return tokenJson.ToObject<T>(serializer);
        }

        public string ToJson(object value)
        {
            JsonConverter[] converters = ObtenerConverters();

            return Newtonsoft.Json.JsonConvert.SerializeObject(value, converters);
        }
    }

    /// <summary>
    /// Reads and writes nullable time spans as strings. It prefers the date-time pattern and falls
    /// back to a day-based time-span pattern.
    /// </summary>
    public class TimespanConverter : Newtonsoft.Json.JsonConverter<TimeSpan?>
    {
        public string TimeSpanFormat = "d\\.hh\\:mm\\:ss\\:FFF";
        public string DateTimeFormat = ConversorJson.FormatoFechaHoraJson;

        public override TimeSpan? ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, TimeSpan? existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            try
            {
                // The date-time pattern is tried first, and only the time of day is kept: a value
                // whose time part is 08:30:00 gives 08:30:00 and the date part is dropped. A
                // non-string token makes the cast throw, and the empty catch turns that into the
                // next attempt.
                DateTime date = DateTime.ParseExact((string)reader.Value, DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);

                return new TimeSpan?(date.TimeOfDay);
            }
            catch
            {
            }

            try
            {
                // The fallback pattern is d.hh:mm:ss:FFF, so "1.02:03:04:5" parses as 1 day
                // 2:03:04.500. If both attempts fail, the result is null rather than an exception.
                return new TimeSpan?(TimeSpan.ParseExact((string)reader.Value, TimeSpanFormat, null));
            }
            catch
            {
            }
            return default(TimeSpan?);
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, TimeSpan? value, Newtonsoft.Json.JsonSerializer serializer)
        {
            try
            {
                // The span is added to the first day of DateTime.MinValue, so whole days show up
                // in the date part. A span of 1 day 2:03:04 is written with day 02 and time
                // 02:03:04.
                DateTime fecha = DateTime.MinValue.Date;
                fecha = fecha.Add(value.Value);
                string dateString = fecha.ToString(DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);

                writer.WriteValue(dateString);
                return;
            }
            catch
            {
            }

            // Reached only when the date attempt throws, for example for a negative span that
            // can't be added to DateTime.MinValue. It writes the time-span pattern instead.
            try
            {
                string timespanString = value.Value.ToString(TimeSpanFormat) ?? "";

                writer.WriteValue(timespanString);
            }
            catch
            {
            }

            return;
        }
    }

    public class BooleanConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool) || objectType == typeof(bool?);
        }

        /// <summary>
        /// Accepts "true/s/1" and "false/n/0", ignoring case and surrounding spaces. A null token
        /// goes to the default branch.
        /// </summary>
        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            switch (reader.Value?.ToString().ToLower().Trim())
            {
                case "true":
                case "s":
                case "1":
                    return true;

                case "false":
                case "n":
                case "0":
                    return false;

                default:
                    // Any other value, null included, goes to a fresh serializer with no custom
                    // converters, so this converter is not re-entered. For bool?, a JSON null
                    // comes back as null.
                    return new Newtonsoft.Json.JsonSerializer().Deserialize(reader, objectType);
            }
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            // A null value is written as JSON null and a bool as true or false, never as the "s"
            // or "1" forms accepted on read.
            writer.WriteValue((bool?)value);
        }
    }

    public class DateTimenConverter : Newtonsoft.Json.JsonConverter
    {
        public string DateTimeFormat = ConversorJson.FormatoFechaHoraJson;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Parses with the current culture. A null token gives null.
            if (reader.Value == null)
            {
                return null;
            }
            // A string that doesn't match the pattern throws FormatException, which reaches the
            // caller of FromJson. Unlike TimespanConverter, there is no fallback here.
            return DateTime.ParseExact(reader.Value.ToString(), DateTimeFormat, null);
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Formats with the current culture, whose date and time separators replace '/' and
            // ':'. A null value writes JSON null.
            writer.WriteValue(((DateTime?)value)?.ToString(DateTimeFormat));
        }
    }
}
