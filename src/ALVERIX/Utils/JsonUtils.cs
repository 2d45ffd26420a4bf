using System;
using Newtonsoft.Json;

namespace ALVERIX.Utils
{
    public static class JsonUtils
    {
        /// <summary>
        /// False, with the default value, when the text is empty or is not JSON of type T.
        /// </summary>
        public static bool TryFromJson<T>(string json, out T result)
        {
            result = default;
            if (string.IsNullOrWhiteSpace(json)) return false;
            try
            {
                result = JsonConvert.DeserializeObject<T>(json);
                return result != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
