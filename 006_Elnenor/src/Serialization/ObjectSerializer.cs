/*
 * Parses JSON into a requested type with Json.NET: the four generic methods take text or a stream
 * and apply identical settings, built anew on every call. The non-generic members, along with
 * Serialize, Stringify and SaveObject, return null or do nothing.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Serialization
{
    internal static class ObjectSerializer
    {
        public static string Serialize(object value)
        {
            return null;
        }

        public static object Deserialize(string json, System.Type type)
        {
            return null;
        }

        public static T DeserializeAs<T>(string json)
        {
            // JSON properties with no matching member are skipped, and null JSON values leave
            // members at their defaults. Date-like strings read into untyped values become
            // DateTimeOffset, and DateTime values are converted to local time.
            // IsoDateTimeConverter reads DateTime and DateTimeOffset members written as ISO 8601
            // text.
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Converters = new JsonConverter[] {new IsoDateTimeConverter()},
                DefaultValueHandling = DefaultValueHandling.Include,
                DateParseHandling = DateParseHandling.DateTimeOffset,
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            });
        }

        public static string Stringify(object value)
        {
            return null;
        }

        public static void SaveObject(string path, object value)
        {
        }

        public static object LoadObject(string path, System.Type type)
        {
            return null;
        }

        /// <summary>
        /// Parses the given text, not a file, with the same settings as DeserializeAs.
        /// </summary>
        public static T LoadObjectAs<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Converters = new JsonConverter[] {new IsoDateTimeConverter()},
                DefaultValueHandling = DefaultValueHandling.Include,
                DateParseHandling = DateParseHandling.DateTimeOffset,
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            });
        }

        public static object ReadObjectFromStream(System.IO.Stream stream, System.Type type)
        {
            return null;
        }

        public static T ReadObjectFromStreamAs<T>(System.IO.Stream stream)
        {
            // The whole stream is read to its end as text first; the StreamReader is not disposed,
            // so the caller's stream stays open, positioned at its end.
            return JsonConvert.DeserializeObject<T>(new StreamReader(stream).ReadToEnd(),
                new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    Converters = new JsonConverter[] {new IsoDateTimeConverter()},
                    DefaultValueHandling = DefaultValueHandling.Include,
                    DateParseHandling = DateParseHandling.DateTimeOffset,
                    DateTimeZoneHandling = DateTimeZoneHandling.Local
                });
        }

        public static object ReadObjectFromFile(string path, System.Type type)
        {
            return null;
        }

        /// <summary>
        /// Applies the same parsing and settings as DeserializeAs and LoadObjectAs to the text
        /// passed in.
        /// </summary>
        public static T ReadObjectAs<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Converters = new JsonConverter[] {new IsoDateTimeConverter()},
                DefaultValueHandling = DefaultValueHandling.Include,
                DateParseHandling = DateParseHandling.DateTimeOffset,
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            });
        }
    }
}
