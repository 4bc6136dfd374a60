/*
 * Drives a 3D button that moves between a title layout and a play layout, each set by a fixed
 * local position, world rotation, scale, child sprite and material texture offset. SetTitleButton
 * and SetPlayButton snap straight to a layout. TransToTitleScreen and TransToPlayScreen tween
 * there with DOTween and swap the sprites halfway through in a coroutine. The inPlayScreen flag,
 * shared by all four, decides whether a tap handled through the OnTap_Anim base plays a sound and
 * asks MenuManager for a new hint object. SetSprites reskins the button with another sprite and a
 * colored solid material.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class RebuildElementStartPlaying : OnTap_Anim
{
    #region cached variables

    /// <summary>
    /// Set as soon as a transition toward play starts and cleared as soon as one toward title
    /// starts, so taps during a tween follow the destination layout.
    /// </summary>
    private bool inPlayScreen;

    private readonly Vector3 PLAY_LOCALPOS = new Vector3(0, 0.55f, -0.728f);
    private readonly Vector3 PLAY_EULER = new Vector3(-6, -180, 0);
    private readonly Vector3 PLAY_SCALE = new Vector3(1.2f, 1.2f, 1.2f);

    /// <summary>
    /// Texture offset of the child mesh material as loaded, captured in Awake so the title layout
    /// can restore it after playMatOffset was applied.
    /// </summary>
    private Vector2 titleMatOffset;
    private readonly Vector3 titleSpriteScale = new Vector3(0.22f, 0.22f, 1f);
    private readonly Vector3 titleSpriteParentPos = new Vector3(0.051f, 0f, 0f);
    public Sprite titleSprite;

    private readonly Vector3 playSpriteScale = new Vector3(0.155f, 0.155f, 1f);
    private readonly Vector3 playSpriteParentPos = new Vector3(-0.02f, 0.01f, 0f);
    public Sprite playSprite;

    public float animDurationToPlay;
    public float animDurationToTitle;

    public float animDelay = 0.0f;

    private readonly Vector3 TITLE_LOCALPOS = new Vector3(0, 0.195f, -0.728f);
    private readonly Vector3 TITLE_EULER = new Vector3(19.516f, -11.822f, -1.61f);
    private readonly Vector3 TITLE_SCALE = Vector3.one;

    private readonly Vector2 playMatOffset = new Vector2(0, 1);
    private SpriteRenderer[] spriteRends;
    private Coroutine spriteSwitch;

    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Reading .material gives this renderer its own material instance, so the offset changes
        // made later touch only this button.
        titleMatOffset = GetComponentInChildren<MeshRenderer>().material.mainTextureOffset;
        spriteRends = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer s in spriteRends)
            s.color = Color.white;
        titleMatOffset = GetComponentInChildren<MeshRenderer>().material.mainTextureOffset;
    }

    /// <summary>
    /// Snaps straight to the title layout with no tween and disables tap handling.
    /// </summary>
    public void SetTitleButton()
    {
        inPlayScreen = false;

        transform.localPosition = TITLE_LOCALPOS;
        transform.localScale = TITLE_SCALE;
        transform.rotation = Quaternion.Euler(TITLE_EULER);

        foreach (SpriteRenderer s in spriteRends)
        {
            s.color = Color.white;
            s.sprite = titleSprite;
            s.gameObject.transform.localScale = titleSpriteScale;
            s.transform.parent.localPosition = titleSpriteParentPos;
        }
        GetComponentInChildren<MeshRenderer>().material.mainTextureOffset = titleMatOffset;
    }

    public void SetPlayButton()
    {
        transform.localPosition = PLAY_LOCALPOS;
        transform.localScale = PLAY_SCALE;
        transform.rotation = Quaternion.Euler(PLAY_EULER);

        foreach (SpriteRenderer s in spriteRends)
        {
            s.color = Color.white;
            s.sprite = playSprite;
            s.gameObject.transform.localScale = playSpriteScale;
            s.transform.parent.localPosition = playSpriteParentPos;
        }
        GetComponentInChildren<MeshRenderer>().material.mainTextureOffset = playMatOffset;

        inPlayScreen = true;
    }

    /// <summary>
    /// Acts only in the play layout. The sound is skipped when no WK_Sounds_Scene instance exists,
    /// but the hint request to MenuManager is still made.
    /// </summary>
    protected override void ActionOnTap()
    {
        if (inPlayScreen)
        {
            if (WK_Sounds_Scene.Instance != null)
            {
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing05);
            }
            MenuManager.Instance.CreateAndStartNewHintObject();
        }
    }

    public void TransToPlayScreen()
    {
        inPlayScreen = true;

        // Kills tweens still running on this transform, such as an unfinished move to title, so
        // the two transitions do not fight over the same values.
        transform.DOKill();
        transform.DOScale(PLAY_SCALE, animDurationToPlay).SetEase(Ease.InOutBack);
        transform.DORotate(PLAY_EULER, animDurationToPlay).SetEase(Ease.InOutBack);
        transform.DOLocalMove(PLAY_LOCALPOS, animDurationToPlay).SetEase(Ease.InOutQuint);

        // Stops a pending sprite swap from an earlier transition so it cannot land after this one
        // and show the wrong sprite.
        if (spriteSwitch != null)
            StopCoroutine(spriteSwitch);
        spriteSwitch = StartCoroutine(SpriteSwitchToPlay());
    }

    IEnumerator SpriteSwitchToPlay()
    {
        // Swaps at the midpoint of the tween: with animDurationToPlay 0.8, the sprites change
        // after 0.4 seconds.
        yield return new WaitForSeconds(animDurationToPlay * 0.5f);

        foreach (SpriteRenderer s in spriteRends)
        {
            s.sprite = playSprite;
            s.gameObject.transform.localScale = playSpriteScale;
            s.transform.parent.localPosition = playSpriteParentPos;
        }
        GetComponentInChildren<MeshRenderer>().material.mainTextureOffset = playMatOffset;
    }

    public void TransToTitleScreen()
    {
        transform.DOKill();

        inPlayScreen = false;

        transform.DOScale(TITLE_SCALE, animDurationToTitle).SetEase(Ease.InOutBack);
        transform.DORotate(TITLE_EULER, animDurationToTitle).SetEase(Ease.InOutBack);
        transform.DOLocalMove(TITLE_LOCALPOS, animDurationToTitle).SetEase(Ease.InOutQuint);

        if (spriteSwitch != null)
            StopCoroutine(spriteSwitch);
        spriteSwitch = StartCoroutine(SpriteSwitchToTitle());
    }
    IEnumerator SpriteSwitchToTitle()
    {
        yield return new WaitForSeconds(animDurationToTitle * 0.5f);

        foreach (SpriteRenderer s in spriteRends)
        {
            s.sprite = titleSprite;
            s.gameObject.transform.localScale = titleSpriteScale;
            s.transform.parent.localPosition = titleSpriteParentPos;
        }
        GetComponentInChildren<MeshRenderer>().material.mainTextureOffset = titleMatOffset;
    }

    /// <summary>
    /// Reskins every child sprite with newSprite at a fixed 0.3 scale. It then replaces the mesh
    /// material with the factory's base material before the factory applies the solid material for
    /// color.
    /// </summary>
    public void SetSprites(Sprite newSprite, PuzzleElementSetup.ElementColor color)
    {
        foreach (SpriteRenderer s in spriteRends)
        {
            s.sprite = newSprite;
            s.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        }

        GetComponentInChildren<MeshRenderer>().material = PuzzleElementFactory.Instance.BaseMaterial3D;
        PuzzleElementFactory.Instance.SetSolidMaterial(gameObject, color);
    }
}
