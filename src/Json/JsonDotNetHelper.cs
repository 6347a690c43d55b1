using Newtonsoft.Json;

namespace Lanvivia.Json
{
    /// <summary>
    /// Reads and writes JSON with Json.NET.
    /// </summary>
    public static class JsonDotNetHelper
    {
        public static string SerialiseObject(object value, bool indented, JsonTypeHandling typeHandling, bool ignoreNullValues)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = (TypeNameHandling)typeHandling,
                NullValueHandling = ignoreNullValues ? NullValueHandling.Ignore : NullValueHandling.Include
            };

            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None, settings);
        }

        /// <summary>
        /// With errorOnMissingMembers, a JSON member the type does not have throws instead of being
        /// skipped.
        /// </summary>
        public static TData DeserialiseObject<TData>(string json, bool errorOnMissingMembers, JsonTypeHandling typeHandling)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = (TypeNameHandling)typeHandling,
                MissingMemberHandling = errorOnMissingMembers ? MissingMemberHandling.Error : MissingMemberHandling.Ignore
            };

            return JsonConvert.DeserializeObject<TData>(json, settings);
        }
    }
}
