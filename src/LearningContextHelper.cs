/*
 * Turns LearningContext values into the labels sent to analytics, and turns the older localization
 * keys back into the enum.
 */
using System;

public class LearningContextHelper
{
    public static string ToAnalyticsString(LearningContext learningContext)
    {
        switch (learningContext)
        {
            case LearningContext.HOME: return "Home";
            case LearningContext.NON_FORMAL: return "Non formal learning centre";
            case LearningContext.FORMAL: return "Formal school";
            case LearningContext.OTHER: return "Other";
            case LearningContext.UNKNOWN: return "Not set";
            // Reached only by values outside the named members, such as an integer cast to the
            // enum; these report "Unknown", whereas UNKNOWN reports "Not set".
            default: return "Unknown";
        }
    }

    [Obsolete("Please resort to use the LearningContext directly.")]
    public static LearningContext FromLocalizationKeyToEnum(string localizationKey)
    {
        // Trimming and lower-casing let " Context-Information-Option-Home " match the home case; a
        // null key throws here before any comparison.
        switch (localizationKey.Trim().ToLower())
        {
            case "context-information-option-home":
                return LearningContext.HOME;
            case "context-information-option-nonformal":
                return LearningContext.NON_FORMAL;
            case "context-information-option-formal":
                return LearningContext.FORMAL;
            case "context-information-option-other":
                return LearningContext.OTHER;
        }

        // Any unmatched key maps to UNKNOWN, which ToAnalyticsString then reports as "Not set".
        return LearningContext.UNKNOWN;
    }

}
