using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;


/// <summary>
/// One overlay at a time, found by its GameObject name; Show returns early while an instance
/// exists.
/// </summary>
public class WKParentalGate : MonoBehaviour
{
    private static WKParentalGate instance;
    public static WKParentalGate Instance
    {
        get
        {
            // Attempt to load an instance of the PG
            if (null == instance)
            {
                // Lookup is by name, so Show must keep renaming the clone to "WKParentalGate" or
                // this returns null and more gates can stack.
                GameObject gateObject = GameObject.Find("WKParentalGate");
                if (gateObject != null) {
                    instance = gateObject.GetComponent<WKParentalGate>();
                }
            }
            return instance;
        }
    }

    private IParentalGateBehaviour parentalGateBehaviour;

    public static event Action onHide = delegate { };
    public static event Action onShow = delegate { };

    private Action _blockAction;
    private Action _blockFailureAction;

    [SerializeField]
    private RectTransform container;
    [SerializeField]
    private GameObject bgImage;
    [SerializeField]
    private Text mainTitle;
    [SerializeField]
    private Text secondaryTitle;
    [SerializeField]
    private Text operationTitle;
    [SerializeField]
    private Transform buttonGrid;
    [SerializeField]
    private Selectable firstButton;
    private static float PG_DELAY_FOR_BLOCK = 1f;

    private Vector3 startPosition;
    private Vector3 endPosition;
    public bool isVisible;

    /// <summary>
    /// Builds the parental gate behaviour based on the remote config.
    /// </summary>
    /// <param name="mainTitle">Main title</param>
    /// <param name="secondaryTitle">Secondary title</param>
    /// <param name="operationTitle">Operation title</param>
    /// <param name="buttonGrid">Grid array</param>
    /// <param name="onCheckResultCallback">On check result callback</param>
    /// <returns>Returns the behaviour</returns>
    private static IParentalGateBehaviour CreateBehaviour(Text mainTitle, Text secondaryTitle, Text operationTitle, Transform buttonGrid, Action<bool> onCheckResultCallback)
    {
        IParentalGateBehaviour parentGateBehaviour;
        // Only "multi" and "birth" are recognised; any other stored value, including empty,
        // selects the addition test.
        if (ChildProtectionSettings.getChildProtectionSettings(ChildProtectionSettings.CP_REMOTE_VERSION).Equals("multi")) {
            parentGateBehaviour = new ParentalGateBehaviourMultiplication(mainTitle, secondaryTitle, operationTitle, buttonGrid, onCheckResultCallback);
        } else if (ChildProtectionSettings.getChildProtectionSettings(ChildProtectionSettings.CP_REMOTE_VERSION).Equals("birth")) {
            parentGateBehaviour = new ParentalGateBehaviourBirthdate(mainTitle, secondaryTitle, operationTitle, buttonGrid, onCheckResultCallback);
        } else {
            parentGateBehaviour = new ParentalGateBehaviourAddition(mainTitle, secondaryTitle, operationTitle, buttonGrid, onCheckResultCallback);
        }
        return parentGateBehaviour;
    }

    void Awake()
    {
    }

    /// <summary>
    /// The behaviour is built in Start, after Show has already set the titles in Setup, so a test
    /// that writes its own titles overrides the caller's text.
    /// </summary>
    IEnumerator Start() {
        setParentalGate();

        startPosition = new Vector3(Screen.width / 2f, -Screen.height);
        endPosition = new Vector3(Screen.width / 2f, Screen.height / 2f);

        container.position = startPosition;
        StartCoroutine(StartCo());
        // Waits one frame so the buttons are active before one is selected.
        yield return null;
        SelectFirstButton();
    }

    public void SelectFirstButton() {
        if (firstButton != null && firstButton.isActiveAndEnabled) {
            EventSystem.current.SetSelectedGameObject(firstButton.gameObject);
        }
    }

    IEnumerator StartCo()
    {
        // Initial animation of PG.
        Color c = bgImage.GetComponent<Image>().color;
        bgImage.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0f);
        DOTween.ToAlpha(() => bgImage.GetComponent<Image>().color, x => bgImage.GetComponent<Image>().color = x, 0.45f, 0.8f).SetDelay(0f).SetEase(Ease.OutQuint);
        // Slides in over half of PG_DELAY_FOR_BLOCK after a 0.3 s delay.
        Tween t = container.DOMove(endPosition, PG_DELAY_FOR_BLOCK / 2f, false).SetEase(Ease.OutElastic).SetDelay(0.3f);
        t.easeOvershootOrAmplitude = 0.6f;
        t.easePeriod = 1f;
        yield return null;
    }

    void Update() {
        //If back button pressed close the PG window.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            closeParentalGate();
        }
    }

    // The call flow is 
    // WKParentalGate.Show -> WKParentalGate.setParentalGate 
    // -> WKParentalGate.checkResult -> WKParentalGate.moveOutParentalGate 

    /// <summary>
    /// Show a parental gate.
    /// </summary>
    public static void Show(string _type, string canvasName, string _mainText, string _secondaryText, Action _block, Action _failure) {
        // Prevent the parental gate to show up in the following cases:
        // 1. A parental gate is already shown.
        if (Instance != null) {
            return;
        }

        // 2. The parental gate type is disabled remotely ('no'); the _block action is executed directly.
        if (ChildProtectionSettings.getChildProtectionSettings(_type).Equals("no")) {
            if (_block != null) {
                _block();
            }
            return;
        }

        // Otherwise show the parental gate
        GameObject parental = Instantiate(Resources.Load<GameObject>("ralrenix/ParentalGate/WKParentalGate"));
        parental.name = "WKParentalGate";
        var pg = parental.GetComponent<WKParentalGate>();
        parental.transform.localScale = Vector3.one;
        pg.Setup(_mainText, _secondaryText, _block, _failure);
        pg.isVisible = true;
        onShow();
    }

    private void Setup(string _mainText, string _secondaryText, Action _block, Action _failure) {

        //Set texts and functions.
        mainTitle.text = _mainText;
        secondaryTitle.text = _secondaryText;
        _blockAction = _block;
        _blockFailureAction = _failure;
    }

    /// <summary>
    /// Show a parental gate giving a callback.
    /// </summary>
    public static void Show(string _type, string canvasName, string _mainText, string _secondaryText, Action _block) {
        Show(
            _type,
            canvasName,
            _mainText,
            _secondaryText, _block, () => {
                Debug.Log("ChildProtection failure block.");
            });
    }

    public static void Show(string _type, string canvasName, Action _block, Action _failure) {
        Show(
            _type,
            canvasName,
            TextLocalization.GetText("popup.parental_gate.title"),
            TextLocalization.GetText("popup.parental_gate.description"),
            _block,
            _failure);
    }

    /// <summary>
    /// Show a parental gate with default texts giving a callback.
    /// </summary>
    public static void Show(string _type, string canvasName, Action _block) {
        Show(_type, canvasName, _block, () => { Debug.Log("ChildProtection failure block."); });
    }

    public void OnButtonClickCallback(Button sender) {

        if (WK_Sounds_Menu.Instance != null) {
            WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Menu.ButtonTabSmall);
        }
        parentalGateBehaviour.ButtonClick(sender);
        
    }

    /// <summary>
    /// A wrong answer closes the gate instead of offering another try.
    /// </summary>
    public void checkResult(bool success) {
        if (!isVisible) {
            return;
        }
        if (success) {
            moveOutParentalGate(true);
        } else {
            moveOutParentalGate(false);
            // The failure action runs one frame later, not after the delay value.
            delayActionFor(_blockFailureAction, PG_DELAY_FOR_BLOCK);
        }
    }

    public void closeParentalGate() {
        if (!isVisible) {
            return;
        }
        // Back or Escape counts as a failure.
        moveOutParentalGate(false);
        delayActionFor(_blockFailureAction, PG_DELAY_FOR_BLOCK);
    }

    /// <summary>
    /// Moves the parental gate out.
    /// </summary>
    /// <param name="success">If set to true successful operation.</param>
    private void moveOutParentalGate(bool success = false) {
        // Guards against a second answer or Escape during the exit animation firing the actions
        // twice.
        if (!isVisible) {
            return;
        }
        isVisible = false;
        onHide();

        DOTween.ToAlpha(() => bgImage.GetComponent<Image>().color, x => bgImage.GetComponent<Image>().color = x, 0, 1f);

        
        if (success) {
            if (WK_Sounds_Menu.Instance != null) {
                WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Notifications.Success);
            }
            container.transform.DOPunchScale(Vector3.one * 0.1f, 0.4f, 2).OnComplete(() => {
                // The success action runs after the punch and before the slide-out, while this
                // object still exists.
                if (_blockAction != null) {
                    _blockAction();
                }
                container.transform.DOMove(new Vector3(Screen.width / 2f, Screen.height * 2), PG_DELAY_FOR_BLOCK / 2f, true).SetEase(Ease.InOutQuint).OnComplete(() => {
                    Destroy(gameObject);
                });
            });
        } else {

            if (WK_Sounds_Menu.Instance != null) {
                WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Notifications.Error);
            }
            
            container.transform.DOShakeRotation(0.3f, 30f, 8, 25, true).OnComplete(() => {

                // The failure slide-out takes a third of PG_DELAY_FOR_BLOCK, about 0.33 s.
                container.transform.DOMove(new Vector3(Screen.width / 2f, -Screen.height), PG_DELAY_FOR_BLOCK / 3f, true).SetEase(Ease.InOutQuint).OnComplete(() => {
                    Destroy(gameObject);
                });
            });
        }
    }

    /// <summary>
    /// Sets the parental gate based on the ChildProtectionSettings.CP_REMOTE_VERSION and invokes the Behaviour's Set Parental gate.
    /// </summary>
    private void setParentalGate() {
        // Initialize parental gate settings
        parentalGateBehaviour = CreateBehaviour(mainTitle, secondaryTitle, operationTitle, buttonGrid, checkResult);
        parentalGateBehaviour.SetParentalGate();
    }

    /// <summary>
    /// Delays the execution of the passed action using a coroutine.
    /// </summary>
    /// <param name="block">Block.</param>
    /// <param name="_delay">Delay.</param>
    private void delayActionFor(Action block, float _delay) {

        StartCoroutine(delayFor(block, _delay));
    }

    /// <summary>
    /// Executes the passed action after waiting one frame using Unity coroutines.
    /// </summary>
    /// <returns>The for.</returns>
    /// <param name="block">Block.</param>
    /// <param name="_delay">Delay.</param>
    private IEnumerator delayFor(Action block, float _delay) {
        yield return null;
        // Throws if block is null.
        block();
    }
}
