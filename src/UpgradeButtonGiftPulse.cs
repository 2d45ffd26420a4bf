/*
 * Holds inspector references to a button and its graphic object, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeButtonGiftPulse : MonoBehaviour
{
    [SerializeField]
    public Button button;

    [SerializeField]
    public GameObject graphicGO;
}
