using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Hold-to-confirm button. A press starts a countdown of holdTime seconds with a progress fill and
/// a whole-second hint. TMinusZero fires when the countdown reaches zero with the pointer still
/// down. Releasing or leaving early cancels the countdown and hides the button.
/// </summary>
public class UIButtonPressDelay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [Range(0f, 5.0f)]
    [SerializeField] private float holdTime;
    private float currentTime;
    private bool countdownFinished;
    private bool setted;
    private GameObject hintParent;

    public Image[] images;
    public Image progressBar;
    public Text hint;
    public Image[] overlays;

    /// <summary>
    /// Hold is subscribed to Calcs only from pointer down until release, exit or completion, so
    /// Update does nothing while the button is idle.
    /// </summary>
    private delegate void Delegate();
    private Delegate Calcs;

    //MonoBehaviour Methods

    private void Awake()
    {
        // The elements start hidden and only appear once the button is pressed.
        MakeInvisible();
    }

    //Sorta an Update Method, but we use a delegate method that allows us to choose when this is called and
    //when it's not supposed to be called
    private void Update()
    {
        if (Calcs != null)
        {
            Calcs();
        }
    }

    /// <summary>
    /// Override point for the confirmed action. It runs at most once per press because
    /// countdownFinished is set before it is called.
    /// </summary>
    protected virtual void TMinusZero() //Called when the timer hits zero
    {

    }

    public void SetUp() //Seeding Default Vals
    {
        // Every new press restarts the full countdown, so progress from a cancelled hold is not
        // kept.
        currentTime = holdTime;
        countdownFinished = false;
        FadeIn();
        setted = true;
    }

    public void Hold() //Called once the user has activated the button and continuously called until the hold timer hits zero
    {
        currentTime -= Time.deltaTime;
        // The fill grows from 0 to 1 as time runs down, so holdTime 2 with 0.5 s left gives 0.75.
        // The hint rounds up, so 1.2 s left shows "2".
        if(progressBar != null) progressBar.fillAmount = 1f-(currentTime / holdTime);
        if(hint != null) hint.text = Mathf.CeilToInt(currentTime).ToString();

        // The flag keeps TMinusZero from firing again until SetUp clears it on the next press.
        if (currentTime <= 0f && !countdownFinished)
        {
            countdownFinished = true;
            if(hint!=null) hint.text = "0";
            ClearCalcsDelegate();
            ClearCalcsDelegate();//We call it twice just to be safe
            setted = false;
            MakeInvisible();
            // When a MenuManager exists and allows it, this button is registered with it before
            // the action fires. Without a MenuManager the action fires without registering; when
            // one exists and refuses, it does not fire.
            if (MenuManager.Instance != null && MenuManager.Instance.AllowedToTrigger() == true)
            {
                MenuManager.Instance.SetLastDelayButton(gameObject);
                StopCoroutine(soundinterval);
                TMinusZero();
            }
            else
            {
                if (MenuManager.Instance == null) TMinusZero();
                StopCoroutine(soundinterval);
            }

            if (GetComponent<DisableInputForASec>())
            {
                GetComponent<DisableInputForASec>().DisableForASecond();
            }
        }
    }

    private void ClearCalcsDelegate() //Disabling the Update method
    {
        Calcs -= Hold;
    }

    public void Release() // Dis-activate button
    {
        FadeOut();
    }

    /// <summary>
    /// MakeVisible must come first. CrossFadeAlpha only scales the CanvasRenderer alpha, so a color
    /// alpha left at 0 by MakeInvisible would keep the element hidden whatever the fade does.
    /// </summary>
    private void FadeIn() //Setting the visualized elements of the button
    {
        MakeVisible();
        foreach (Image i in overlays)
        {
            if(i != null)
                i.CrossFadeAlpha(1f, 0.25f, false);
        }
        foreach (Image i in images)
        {
            if(i!=null)
            {
                i.CrossFadeAlpha(1f, 0.25f, false);
                // Kill the earlier drop-in so repeated presses don't stack tweens. The reset runs
                // before From() reads the current position as the end point.
                i.transform.DOKill();
                if (i.GetComponent<InitialRectVals>())
                {
                    i.GetComponent<InitialRectVals>().ResetElement();
                }
                // Each image drops into place from local y 0.25 over 0.25 s.
                i.transform.DOLocalMoveY(0.25f, 0.25f).From().SetEase(Ease.OutQuint);
            }
        }
        if (progressBar != null)
            progressBar.CrossFadeAlpha(1f, 0.25f, false);
        if (hint != null)
            hint.CrossFadeAlpha(1f, 0.25f, false);
    }

    /// <summary>
    /// This fades only the CanvasRenderer alpha and leaves the color alpha at 1, and the next
    /// FadeIn fades it back up.
    /// </summary>
    private void FadeOut()//Hiding the visualized elments of the button
    {
        foreach (Image i in overlays)
        {
            if (i!=null)
                i.CrossFadeAlpha(0f, 0.25f, false);
        }
        foreach (Image i in images)
        {
            if (i != null)
            {
                i.CrossFadeAlpha(0f, 0.25f, false);
            }
        }
        if (progressBar != null)
            progressBar.CrossFadeAlpha(0f, 0.25f, false);
        if (hint != null)
            hint.CrossFadeAlpha(0f, 0.25f, false);
    }

    private void QuickFadeOut() //Hiding the elements quickly
    {
        foreach (Image i in overlays)
        {
            if (i!=null)
                i.CrossFadeAlpha(0f, 0.1f, false);
        }
        foreach (Image i in images)
        {
            if (i != null)
            {
                i.CrossFadeAlpha(0f, 0.1f, false);
            }
        }
        if (progressBar != null)
            progressBar.CrossFadeAlpha(0f, 0.1f, false);
        if (hint != null)
            hint.CrossFadeAlpha(0f, 0.1f, false);
    }

    private void MakeVisible() //same as above just making the elements visible
    {
        foreach (Image i in overlays)
        {
            if (i != null)
                i.color = Solid(i.color);
        }
        foreach (Image i in images)
        {
            if (i != null)
            {
                i.color = Solid(i.color);
            }
        }
        if (progressBar != null)
            progressBar.color = Solid(progressBar.color);
        if (hint != null)
            hint.color = Solid(hint.color);
    }

    private void MakeInvisible() //same as above just making the elements invisible
    {
        foreach (Image i in overlays)
        {
            if (i != null)
                i.color = Transparent(i.color);
        }
        foreach (Image i in images)
        {
            if (i != null)
            {
                i.color = Transparent(i.color);
            }
        }
        if (progressBar != null)
            progressBar.color = Transparent(progressBar.color);
        if (hint != null)
            hint.color = Transparent(hint.color);
    }

    /// <summary>
    /// setted stops a second pointer-down during the same hold from reseeding the countdown.
    /// Release, exit and completion clear it so the next press starts fresh.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!setted)
        {
            SetUp();
            setted = true;
        }
        StartSoundIntervalRoutine();//Starting the sound interval routine
        ClearCalcsDelegate();//Clearing the delegate first in case the player has clicked during a prior hold
        Calcs += Hold;//Adding the method to the delegate
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ClearCalcsDelegate();//Clears delegate
        setted = false; //allows for seedings variables again to make it hideable again
        StopSoundIntervalRoutine();//Stopping the sound interval
        // After completion MakeInvisible has already hidden everything, so there is nothing to
        // fade.
        if (!countdownFinished)
        {
            FadeOut();//Smoothly makes it disappear
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ClearCalcsDelegate();//Stoping Button
        setted = false;//allows for seedings variables again to make it hideable again
        StopSoundIntervalRoutine();//Stopping the sound interval
        // Unlike release, leaving the button hides it at once instead of fading.
        if (!countdownFinished)
            MakeInvisible();//A Direct way to hide the button once the player has pointer exited
    }

    private Color Transparent(Color _col) //get a color and return that color with an alpha of 0
    {
        return new Color(_col.r, _col.g, _col.b, 0f);
    }
    private Color Solid(Color _col)//get a color and return that color with an alpha of 1
    {
        return new Color(_col.r, _col.g, _col.b, 1f);
    }

    #region SOUND INTERVAL STUFF

    // CONTAINS ROUTINE TO PLAY " CLICK " SOUND CONTINUOUSLY AT AN ACCELERATING INTERVAL

    private Coroutine soundinterval;
    private void StartSoundIntervalRoutine()
    {
        // Stopping the previous routine keeps only one click loop running per button.
        if (soundinterval != null)
        {
            StopCoroutine(soundinterval);
        }
        soundinterval = StartCoroutine(SoundIntervalRoutine());
    }
    private void StopSoundIntervalRoutine()
    {
        if (soundinterval != null)
        {
            StopCoroutine(soundinterval);
        }
    }
    /// <summary>
    /// The wait between clicks shrinks by 0.025 s each time: 0.25, 0.225, 0.2 and so on, until it
    /// is clamped at 0.1 s. The first seven waits total about 1.225 s, then clicks come ten per
    /// second. The loop runs until release, exit or completion stops it, and clicks are skipped
    /// when there is no WK_Sounds_Scene instance.
    /// </summary>
    private IEnumerator SoundIntervalRoutine()
    {
        float d = 0.25f;
        float reducing = 0.025f;
        float min = 0.1f;
        while (true)
        {
            if (WK_Sounds_Scene.Instance != null)
            {
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Click);
            }

            yield return new WaitForSeconds(d);
            d -= reducing;
            if (d < min)
            {
                d = min;
            }
        }
    }
    #endregion SOUND INTERVAL STUFF

    //PUBLIC BUTTON INTERFACE
    public void KeepOverlaysDisplayed()
    {        
        // This restores only the color alpha of the overlays. An overlay faded with CrossFadeAlpha
        // keeps its CanvasRenderer alpha.
        foreach (Image i in overlays)
        {
            if (i != null)
                i.color = Solid(i.color);
        }
    }

}
