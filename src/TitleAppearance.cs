/*
 * Animates a title made of child letters: Awake hides them, StartAppear fades in the clouds and
 * drops each letter in with a staggered delay, and StartDisAppear moves them back out and hides
 * them. The enterTweens counter, shared by the entry tweens and StartDisAppear, tells whether an
 * entry is still under way.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TitleAppearance : MonoBehaviour
{
    RectTransform[] letters = null;
    public GameObject clouds = null;

	public float delayUntilNextAppear = 0.02f;
    public float delayUntilNextDisappear = 0.02f;
	public float letterAppearDuration = 0.2f;
    public float cloudsAppearDuration = 0.5f;
	public float letterDisAppearDuration = 0.2f;
    public float yVal = 500f;

	Coroutine animate;

    int enterTweens = 0;
    
    private void Awake()
    {
        // The true argument includes inactive children, so letters hidden here are still found on
        // later calls.
        letters = GetComponentsInChildren<RectTransform>(true);
        foreach (var letter in letters)
        { letter.gameObject.SetActive(false); }
    }

    public void StartAppear(float startDelay)
    {
        float delay = startDelay;

        // Turn on clouds object and fade in.
        CloudsAppear();

        foreach (RectTransform letter in letters)
        {
            letter.gameObject.SetActive(true);
            // Delays accumulate per letter: with startDelay 0.5 and 0.02 spacing, letters start at
            // 0.52, 0.54, 0.56 and so on.
            delay += delayUntilNextAppear;
            MoveIn(letter, delay);
        }
    }

    private void MoveIn(RectTransform r, float delay)
    {
        // From() starts each letter at yVal and tweens it back to its current local y; the counter
        // rises when a tween actually starts and falls on completion.
        r.DOLocalMoveY(yVal, letterAppearDuration).From().SetDelay(delay).SetEase(Ease.OutQuint).
            OnStart(() => { enterTweens++; }).
            OnComplete(() => { enterTweens--; });
    }

    public void StartDisAppear(float _startDelay)
    {
        // A positive count means entry tweens are still running, so the exit skips _startDelay and
        // uses a tight 0.007 stagger from zero.
        if (enterTweens > 0)
        {
            float delay = 0;
            foreach (var letter in letters)
            {
                letter.DOKill();
                MoveOut(letter, delay);
                delay += 0.007f;
            }
            CloudsDisappear();
            // Killed tweens never run their OnComplete, so the counter is zeroed by hand.
            enterTweens = 0;
        }
        else
        {
            CloudsDisappear();
            foreach (RectTransform letter in letters)
            {
                // An entry tween still waiting for its start delay is killed too.
                letter.DOKill();
                _startDelay += delayUntilNextDisappear;
                MoveOut(letter, _startDelay);
            }
        }
    }

    private void MoveOut(RectTransform r, float delay)
    {
        r.DOLocalMoveY(yVal, letterDisAppearDuration).SetDelay(delay).SetEase(Ease.OutQuint).
            OnComplete(() => { r.gameObject.GetComponent<InitialRectVals>().ResetElement();
                r.gameObject.SetActive(false); });
    }

    private void CloudsAppear()
    {
        clouds.SetActive(true);
        // Kills a pending fade-out so its OnComplete cannot deactivate the clouds after they
        // reappear.
        clouds.GetComponent<Image>().DOKill();
        clouds.GetComponent<Image>().DOFade(1f, cloudsAppearDuration).SetDelay(1.1f);
    }

    private void CloudsDisappear()
    {
        clouds.GetComponent<Image>().DOKill();
        clouds.GetComponent<Image>().
            DOFade(0f, letterDisAppearDuration).
            OnComplete(() => { clouds.SetActive(false); });
    }

    public GameObject[] Letters()
    {
        List<GameObject> children = new List<GameObject>();
        foreach (RectTransform rect in GetComponentsInChildren<RectTransform>(true))
        {
            // Skips this object itself, which GetComponentsInChildren also returns.
            if (rect.gameObject.GetInstanceID() != gameObject.GetInstanceID())
            { children.Add(rect.gameObject); }
        }
        return children.ToArray();
    }
}
