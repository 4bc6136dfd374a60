/*
 * Watches for taps in the four screen corners. When all four are hit within a chain of five-second
 * windows, it calls IAPController.PurchaseTemporaly and plays a success sound.
 */
using UnityEngine;
using DG.Tweening;

public class WK_FreeIAP : MonoBehaviour
{
    bool countDownRunning = false;
    Tween countDown;
    bool ul, ur, lr, ll = false;
    float rWidth, rHeight;
    Rect rUL, rUR, rLR, rLL;

    void Start()
    {
        // Each corner zone is a sixth of the screen in each direction, e.g. a 1200×600 screen
        // gives 200×100 zones. Screen coordinates start at the bottom-left, so the upper zones sit
        // at y = height − rHeight.
        rWidth = Screen.width / 6f;
        rHeight = Screen.height / 6f;

        rUL = new Rect(0, Screen.height - rHeight, rWidth, rHeight);
        rUR = new Rect(Screen.width - rWidth, Screen.height - rHeight, rWidth, rHeight);
        rLR = new Rect(Screen.width - rWidth, 0, rWidth, rHeight);
        rLL = new Rect(0, 0, rWidth, rHeight);
    }

    void Update()
    {
        Vector2 p;

        // A key or mouse press uses the pointer position. Otherwise the first touch is checked on
        // every frame that it is held.
        if (Input.anyKeyDown)
        {
            p = Input.mousePosition;
        }
        else if (Input.touchCount > 0)
        {
            p = Input.touches[0].position;
        }
        else
        {
            return;
        }

        if (rUL.Contains(p))
        {
            OnTouchUL();
        }
        else if (rUR.Contains(p))
        {
            OnTouchUR();
        }
        else if (rLR.Contains(p))
        {
            OnTouchLR();
        }
        else if (rLL.Contains(p))
        {
            OnTouchLL();
        }
    }

    void OnDestroy()
    {
        if (countDown != null)
            countDown.Kill();
    }

	public void OnTouchUL()
    {
        ul = true;
        StartCountDown();
    }
	public void OnTouchUR()
	{
        ur = true;
        StartCountDown();
    }
	public void OnTouchLR()
	{
        lr = true;
        StartCountDown();
    }
	public void OnTouchLL()
	{
        ll = true;
        StartCountDown();
    }

    /// <summary>
    /// Each touch restarts a 5 s unscaled timer without firing its OnComplete, so the corner flags
    /// persist. If the timer runs out, all flags reset. The touch that completes all four corners
    /// while the timer runs unlocks, and Kill(true) completes the tween, which also resets the
    /// flags.
    /// </summary>
    void StartCountDown()
    {
        if (ul && ur && lr && ll && countDownRunning)
        {
            UnlockIAPs();

            if (countDown != null)
                countDown.Kill(true);
        }
        else
        {
            if (countDownRunning && countDown != null)
            { 
                countDown.Kill();
            }
            countDownRunning = true;
            countDown = DOVirtual.DelayedCall(5, () => { },ignoreTimeScale: true)
                .OnComplete(() =>
                {
                    countDownRunning = false;
                    ul = false; ur = false; lr = false; ll = false;
                });
        }
    }

    void UnlockIAPs()
    {
        IAPController.Instance.PurchaseTemporaly();
        WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Notifications.Success);
    }
}
