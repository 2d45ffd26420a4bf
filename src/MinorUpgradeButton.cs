/*
 * Upgrade button view whose Image sprite is loaded by name from the injected
 * MinorUpgradesImageProvider.
 */
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Gameworld;
using Zenject;

public class MinorUpgradeButton : MonoBehaviour
{
    [SerializeField]
    public GameObject graphicGO;

    [SerializeField]
    private Image image;

    [Inject]
    private MinorUpgradesImageProvider minorUpgradesImageProvider;

    /// <summary>
    /// Being async void, callers cannot await it, and the sprite changes only when the provider's
    /// lookup completes.
    /// </summary>
    public async void ProvideSprite(string sprName)
    {
        image.sprite = await minorUpgradesImageProvider.GetItemImage(sprName);
    }
}
