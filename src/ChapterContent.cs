using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A chapter button in the parent area: shows the chapter's logo, progress and state, and after a
/// full hold starts the chapter, or opens the paywall for a chapter that is not paid.
/// </summary>
public class ChapterContent : UIButtonPressDelay
{
    [SerializeField] private Image logoImage;
    [SerializeField] private Image progressFill;
    [SerializeField] private GameObject finishedMark;
    [SerializeField] private GameObject onceFinishedMark;
    [SerializeField] private GameObject lockIcon;
    [SerializeField] private GameObject[] difficultyMarks;

    private string chapterName;
    private int stage;
    private bool paid;
    private bool finished;

    public void SetChapterContent(string _chapterName, float _progress, bool _paid, bool _finished, Sprite _logo, int _stage, bool _onceFinished, int _difficulty)
    {
        chapterName = _chapterName;
        stage = _stage;
        paid = _paid;
        finished = _finished;

        logoImage.sprite = _logo;
        progressFill.fillAmount = Mathf.Clamp01(_progress);
        finishedMark.SetActive(_finished);
        onceFinishedMark.SetActive(_onceFinished);
        lockIcon.SetActive(!_paid);
        // One mark per difficulty level, the first _difficulty of them shown.
        for (int i = 0; i < difficultyMarks.Length; i++)
        {
            difficultyMarks[i].SetActive(i < _difficulty);
        }
    }

    public void UnlockButton()
    {
        paid = true;
        lockIcon.SetActive(false);
    }

    public void AppearSmoothly()
    {
        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }

    public void DisAppearSmoothly()
    {
        transform.DOKill();
        transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack);
    }

    /// <summary>
    /// A finished chapter starts again from its first stage.
    /// </summary>
    protected override void TMinusZero()
    {
        if (MenuManager.Instance == null)
        {
            return;
        }

        if (!paid)
        {
            MenuManager.Instance.OpenPaywall();
            return;
        }

        if (finished)
        {
            ChapterLoadManager.Instance.ResetCurrentChapter(chapterName);
            stage = 0;
        }
        MenuManager.Instance.ToGame(chapterName, stage);
    }
}
