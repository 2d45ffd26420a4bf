using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        /// <summary>Gives each input field the Outline and the "Hint" child with a ValidationHint that the forms look up.</summary>
        private static void Inputs(Component root)
        {
            foreach (var input in root.GetComponentsInChildren<TMP_InputField>(true))
            {
                if (input.GetComponent<Outline>() == null) input.gameObject.AddComponent<Outline>();
                if (input.transform.Find("Hint") == null) Child<ValidationHint>(input, "Hint");
            }
        }
    }
}
