/*
 * Slides a back button along X with DOTween, and returns to the menu through PuzzleSceneManager
 * either on a direct call or on the Escape key. It also passes tapped objects on to a
 * StageRotation when one is assigned.
 */
using DG.Tweening;
using UnityEngine;

public class UICanvasHandler : MonoBehaviour
{
    [SerializeField] private StageRotation stageRotation;
    [SerializeField] private GameObject backButton;
    [SerializeField] private float confirmBackTimeWindow = 0.5f;

    private float dampingFactor = 0.5f;
    private float time = 0.5f;  // Move back button IN
    private float animDistance = -300f;
    private float startDelay = 0.5f;

    public GameObject BackButton
    {
        get { return backButton; }
    }

    public void Init()
    {
        // From() makes the button start at x = -300 and travel to its current position after a 0.5
        // s delay, overshooting slightly because of OutBack.
        backButton.transform.DOMoveX(animDistance, time).From().SetDelay(startDelay).SetEase(Ease.OutBack, dampingFactor);
    }

    private void Update()
    {
        // Escape is ignored while the button is still moving, so it can't cut the slide-in short,
        // and repeated presses during the slide-out don't call ExitChapter again.
        if (DOTween.IsTweening(backButton.transform)) return;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ForceBackToMenu();
        }
    }

    public void RotStageToTappedElement(Transform tappedObject)
    {
        if (stageRotation != null)
        {
            stageRotation.StartAutoRot(tappedObject);
        }
    }

    public void MoveBackButtonOut()
    {
        // Without From(), this tween sends the button to x = -300, off to the left.
        backButton.transform.DOMoveX(animDistance, time).SetEase(Ease.InBack, dampingFactor);
    }

    public void ForceBackToMenu()
    {
        backButton.transform.DOMoveX(animDistance, time).SetEase(Ease.InBack, dampingFactor);
        PuzzleSceneManager.Instance.ExitChapter();
    }
}
