/*
 * Deactivates its GameObject once, on the first frame it runs.
 */
using UnityEngine;

public class HideOnStartComponent : MonoBehaviour {

    void Start()
    {
        // Child objects also become inactive in the hierarchy.
        this.gameObject.SetActive(false);
    }

}
