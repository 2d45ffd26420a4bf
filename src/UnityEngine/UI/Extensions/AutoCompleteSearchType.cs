/*
 * Autocomplete search method: array sort or LINQ.
 */
namespace UnityEngine.UI.Extensions
{
    public enum AutoCompleteSearchType
    {
        ArraySort,
        Linq
    }
}
