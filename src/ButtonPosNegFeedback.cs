using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Answers a tap on a button: a happy punch for a right one, a shake for a wrong one.
/// </summary>
public class ButtonPosNegFeedback : MonoBehaviour
{
    [SerializeField] private ParticleSystem particles;

    public async UniTask PositiveFeedback(bool showParticles, float duration)
    {
        if (showParticles && particles != null) particles.Play();
        transform.DOKill();
        transform.localScale = Vector3.one;
        await transform.DOPunchScale(Vector3.one * 0.2f, Mathf.Min(duration, 0.5f), 3, 0.7f).ToUniTask();
        await UniTask.Delay(System.TimeSpan.FromSeconds(Mathf.Max(0f, duration - 0.5f)));
    }

    public void NegativeFeedback()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        transform.DOPunchScale(Vector3.one * -0.1f, 0.4f, 6, 0.5f);
    }
}
