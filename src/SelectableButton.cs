/*
 * Base for buttons that track a selected flag. Awake passes the initial flag through the virtual
 * SetSelected, so subclasses apply their styling at startup.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class SelectableButton : UIBehaviour
{
    protected bool isSelected;

    protected override void Awake()
    {
        SetSelected(isSelected);
    }

    public virtual void SetSelected(bool selected)
    {
        isSelected = selected;
    }
}
