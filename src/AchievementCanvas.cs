using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows the gift crate with a reward inside; a tap on the crate (a direct child with a collider)
/// opens it, shows the reward, then hides the canvas and calls back.
/// </summary>
public class AchievementCanvas : OnTap_Anim
{
    [SerializeField] private GiftBoxSetup crate;

    private Vector3 crateScale;
    private GameObject content;
    private Action done;

    public void Init()
    {
        crateScale = crate.transform.localScale;
        content = null;
        done = null;
    }

    /// <summary>
    /// The crate looks the same before a stage and after it.
    /// </summary>
    public void ShowCrate(bool before, GameObject content, Action done)
    {
        this.content = content;
        this.done = done;
        content.transform.SetParent(transform, true);
        content.transform.position = crate.transform.position;
        content.SetActive(false);

        gameObject.SetActive(true);
        crate.transform.DOKill();
        crate.transform.localScale = crateScale;
        crate.transform.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Runs on a tap on the crate; further taps wait until the crate is hidden again.
    /// </summary>
    public override void BaseAnimCalcs()
    {
        if (content == null)
        {
            ReactivateAnimation();
            return;
        }

        crate.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
        content.SetActive(true);
        content.transform.DOScale(Vector3.zero, 0.5f).From().SetDelay(0.2f).SetEase(Ease.OutBack);
        DOVirtual.DelayedCall(2f, Hide);
    }

    private void Hide()
    {
        Destroy(content);
        content = null;
        gameObject.SetActive(false);
        ReactivateAnimation();

        Action callback = done;
        done = null;
        if (callback != null)
            callback();
    }
}
