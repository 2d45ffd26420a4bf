namespace ALVERIX.Utils
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// The first element of type T, or null when there is none.
        /// </summary>
        public static T FirstOfType<T>(this object[] items) where T : class
        {
            foreach (var item in items)
            {
                if (item is T match) return match;
            }
            return null;
        }
    }
}
