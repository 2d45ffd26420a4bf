/*
 * Maps an interaction type name to a bubble category: one name gives "Video", three give "Book",
 * and any other string, null included, falls through to "Minigames".
 */
using UnityEngine;

public class BubbleTypeClassifier : MonoBehaviour
{
    public static string GetBubbleTypeFromInteractionType(string interactionType)
    {
        switch (interactionType)
        {
            case "WatchVideoInteraction":
                return "Video";
            case "MG110Interaction":
            case "MG111Interaction":
            case "MG380Interaction":
                return "Book";
            default:
                return "Minigames";
        }
    }
}
