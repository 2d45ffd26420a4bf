namespace MelvoRio.CantWaitToLearn.Utils
{
    public static class UrlUtils
    {
        /// <summary>
        /// Joins URL parts with exactly one slash between each pair; empty parts are skipped.
        /// </summary>
        public static string UrlCombine(params string[] parts)
        {
            var url = "";
            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part)) continue;
                url = url.Length == 0 ? part : url.TrimEnd('/') + "/" + part.TrimStart('/');
            }
            return url;
        }
    }
}
