/*
 * Switches between locked and unlocked visuals: SetUnlocked shows one list of objects and hides
 * the other, and skips a list that is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class NeighborhoodBorderView : MonoBehaviour
{

    #region Serialize Fields
    [SerializeField] protected List<GameObject> lockElements;

    [SerializeField] protected List<GameObject> unlockElements;
    #endregion


    public void SetUnlocked(bool isUnlocked)
    {
        lockElements?.ForEach(g => g.SetActive(!isUnlocked));
        unlockElements?.ForEach(g => g.SetActive(isUnlocked));
    }
}
