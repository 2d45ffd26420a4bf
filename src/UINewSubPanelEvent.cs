/*
 * Event that carries a UI sub-panel and its default active state; Clone builds a new event with
 * the same sub-panel reference and flag.
 */
using Syvovo;
using Syvovo.Events;
using UIPanel = Syvovo.UIPanel;

public class UINewSubPanelEvent : AbstractEvent
{
    public UIPanel.UISubPanel SubPanel;
    public bool DefaultIsActive;

    public UINewSubPanelEvent(UIPanel.UISubPanel subpanel, bool defaultIsActive)
    {
        this.SubPanel = subpanel;
        this.DefaultIsActive = defaultIsActive;
    }

    public override AbstractEvent Clone()
    {
        return new UINewSubPanelEvent(this.SubPanel, this.DefaultIsActive);
    }
}
