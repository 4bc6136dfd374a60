using UnityEngine;
using DG.Tweening;

/// <summary>
/// The paywall's exit button: each time the paywall appears it is hidden and grows back in after a
/// short wait.
/// </summary>
public class PaywallExitButtonAnim : MonoBehaviour
{
    private Vector3 startScale;
    private bool scaleRecorded;

    public void ReleaseAnim()
    {
        if (!scaleRecorded)
        {
            startScale = transform.localScale;
            scaleRecorded = true;
        }

        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(startScale, 0.4f).SetDelay(2f).SetEase(Ease.OutBack).SetUpdate(true);
    }
}
