/*
 * Drives one puzzle piece's reactions once a dragged copy is matched onto it. Each match pops the
 * piece, and when its remaining match count reaches zero it jumps, sends out confetti and slides
 * off stage, or on the final stage may later be brought back to dance. DOTween delayed calls wait
 * out the dragged object's shrinkDuration before that object is destroyed and the piece reacts.
 * Template pieces instead run a per-frame loop that turns, reports and shrinks elements handed
 * over by AddMatchingElement. Visuals come from PuzzleElementFactory, and rebuild pieces read
 * their material colour so a coroutine can pulse it until SetRebuildDone stops it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PuzzleElement : MonoBehaviour
{

    /// <summary>
    /// Holds colour, size, shape and number; the read-only properties near the end read straight
    /// from it, so it has to be assigned before they are used.
    /// </summary>
    [SerializeField] private PuzzleElementSetup elementSetup;
    /// <summary>
    /// Set through RebuildDone or SetRebuildDone; only SetRebuildDone also stops the pulsing
    /// indicator.
    /// </summary>
    bool rebuildDone = false;

    public PuzzleElementSetup ElementSetup
    {
        get
        {
            return elementSetup;
        }
        set
        {
            elementSetup = value;
        }
    }

    /// <summary>
    /// Only a template piece starts the matching loop, and only in Start, so setting this later
    /// does not start it.
    /// </summary>
    public bool isTemplate = false;

    public bool IsTemplate { get { return isTemplate; } }

    public bool isRebuild;

    public bool IsRebuild
    {
        get
        {
            return isRebuild;
        }
    }

    public bool RebuildDone
    {
        get
        {
            return rebuildDone;
        }
        set
        {
            rebuildDone = value;
        }
    }

    /// <summary>
    /// Link to the piece above this one; GetUpmostElement follows these links until it reaches a
    /// piece with none.
    /// </summary>
    PuzzleElement upperElement;

    /// <summary>
    /// Matches still needed; CasualMatch, FinishingCurrentCasualStage and FinishingCurrentChapter
    /// each take one off, and the starting value is set from outside through MatchCount.
    /// </summary>
    private int matchCount = 0;


    public int MatchCount
    {
        get
        {
            return matchCount;
        }
        set
        {
            matchCount = value;
        }
    }

    [HideInInspector]
    public PuzzleElementAttachmentHelper relatedElementAttachmentHelper;

    /// <summary>
    /// Pending elements added by AddMatchingElement and taken by the matching loop, which runs only
    /// on template pieces.
    /// </summary>
    List<GameObject> elementsToMatch = new List<GameObject>();

    Coroutine matching;

    void Start()
    {
        if (isTemplate)
        {
            StartMatchingRoutine();
        }
    }

    public void AddMatchingElement(GameObject other)
    {
        elementsToMatch.Add(other);
    }

    void StartMatchingRoutine()
    {
        if (matching != null)
        {
            StopCoroutine(matching);
        }

        matching = StartCoroutine(MatchingRoutine());

    }

    /// <summary>
    /// Runs for the life of the coroutine and makes at most one Dequeue call after each rendered
    /// frame, so a burst of matches is spread over several frames.
    /// </summary>
    IEnumerator MatchingRoutine()
    {
        while (true)
        {

            yield return new WaitForEndOfFrame();

            if (elementsToMatch.Count > 0)
            {
                MatchCalcs(elementsToMatch.Dequeue());
            }

        }

    }

    /// <summary>
    /// LookAt points the element's forward axis at the ortho camera, and the 180 degree turn about
    /// its own up axis then faces it the other way. The element is reported to the scene manager
    /// along with this template, then shrunk to nothing over shrinkDuration with a back ease.
    /// </summary>
    void MatchCalcs(GameObject _matchedElement)
    {
        
        _matchedElement.transform.LookAt(PuzzleSceneManager.Instance.OrthoCam.transform);
        _matchedElement.transform.Rotate(Vector3.up, 180f, Space.Self);

        PuzzleSceneManager.Instance.AddMatchElements(_matchedElement.GetComponent<PuzzleElement>());
        PuzzleSceneManager.Instance.AddCoherentElements(gameObject);

        _matchedElement.transform.DOScale(Vector3.zero, shrinkDuration).SetEase(Ease.InBack);

    }

    /// <summary>
    /// Pop size, dragged-object shrink time and pop duration; the delayed calls below wait exactly
    /// shrinkDuration so that destruction lines up with the end of the shrink.
    /// </summary>
    const float scaleMult = 1.15f;
    const float shrinkDuration = 0.3f;
    const float growDuration = 0.5f;

    public void DestroyDragObjectAfterShrink(GameObject _dragObject)
    {
        DOVirtual.DelayedCall(shrinkDuration, () =>
        {

            Destroy(_dragObject);

        });
    }

    /// <summary>
    /// Counts one match and picks the outcome. With matchCount 2 it drops to 1 and, after the
    /// shrink, the piece pops and a chain combo is reported. With matchCount 1 it drops to 0 and
    /// the piece finishes, taking the final-stage path when lastStage is true. A count already at
    /// or below 0 also finishes.
    /// </summary>
    public void CasualMatch(GameObject _dragObject, bool lastStage)
    {
        matchCount -= 1;
    
        if (matchCount <= 0)
        {
            if (!lastStage)
            {
                FinishCurrentElementOnCasualStage(_dragObject);
            }
            else
            {
                FinishingCurrentOnFinalStage(_dragObject);
                // The piece is handed to the scene manager right away, while its own finish waits
                // for the shrink delay.
                PuzzleSceneManager.Instance.AddFinalStageElements(gameObject);
            }
        }
        else
        {
            DOVirtual.DelayedCall(shrinkDuration, () =>
            {
                Destroy(_dragObject);
                ElementCasualMatch();
                PuzzleSceneManager.Instance.MatchChainCombo();
            });
        }
    }

    /// <summary>
    /// Leaves matchCount alone; after the shrink the piece pops, jumps in place and leaves the
    /// stage, which ends in its destruction.
    /// </summary>
    public void FinishCurrentElementOnCasualStage(GameObject _dragObject)
    {
        DOVirtual.DelayedCall(shrinkDuration, () =>
        {
            Destroy(_dragObject);
            ElementCasualMatch();
            ShortJump(0);
            MoveFromStage(0);

            if (WK_Sounds_Scene.Instance != null)
            {
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.SoftDoneTwo);
            }
        });
    }

    /// <summary>
    /// Unlike CasualMatch, this takes one off matchCount without checking the result, and the piece
    /// stays in place with a following confetti burst instead of leaving.
    /// </summary>
    public void FinishingCurrentCasualStage(GameObject _dragObject)
    {
        matchCount -= 1;

        DOVirtual.DelayedCall(shrinkDuration, () =>
        {
            
            Destroy(_dragObject);

            ElementCasualMatch();
            InitiateLastParticle();
            ShortJump(0);

            if (WK_Sounds_Scene.Instance != null)
            {
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.CasualStageDone);
            }
        });
    }

    /// <summary>
    /// Adds InitialObjectVals and calls SetVals before the jump and slide change the transform;
    /// MoveToDanceLocation only brings back pieces that carry that component.
    /// </summary>
    public void FinishingCurrentOnFinalStage(GameObject _dragObject)
    {
        DOVirtual.DelayedCall(shrinkDuration, () =>
        {
            Destroy(_dragObject);
            gameObject.AddComponent<InitialObjectVals>().SetVals();
            ShortJump(0);
            ElementCasualMatch();
            MoveFromStageFinal(0);

            if (WK_Sounds_Scene.Instance != null)
            {
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.SoftDoneTwo);
            }
        });
    }

    /// <summary>
    /// Takes one off matchCount and, after the shrink, only plays the stage-done music, with no pop
    /// or movement.
    /// </summary>
    public void FinishingCurrentChapter(GameObject _dragObject)
    {

        matchCount -= 1;

        DOVirtual.DelayedCall(shrinkDuration, () =>
        {

            Destroy(_dragObject);

            if (WK_Sounds_Scene.Instance != null)
            {
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.StageDoneMusic);
            }
        });

    }

    Tween casualMatchPop;

    public void ElementCasualMatch()
    {
        // From() means the tween starts at the enlarged scale and settles on the current one; a
        // pop still running is completed first, so repeated matches never make the piece grow for
        // good.
        if (casualMatchPop != null)
            casualMatchPop.Complete();
        casualMatchPop = transform.DOScale(transform.localScale * scaleMult, growDuration).From().SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Slides the piece along world x to ten units out on its own side. At x = -3, Mathf.Sign gives
    /// -1 and the target is -10; at x = 0, Sign gives 1, so it goes right. On start the piece is
    /// unparented and a confetti trail is attached as a child; on completion the trail stops
    /// emitting, and five seconds later the piece is destroyed, trail included.
    /// </summary>
    public void MoveFromStage(float delay)
    {
        transform.DOMoveX(Mathf.Sign(transform.position.x) * 10, 0.75f).SetDelay(delay).SetEase(Ease.InBack).OnStart(() =>
        {
            transform.parent = null;
            
            particle = Instantiate(PuzzleElementFactory.Instance.ConfettiTrail);
            particle.transform.SetParent(transform);
            var pos = transform.position;
            pos.y += 0.3f;
            particle.transform.position = pos ;

            ParticleSystem.EmitParams parameter = new ParticleSystem.EmitParams();
            var velocity = 1f;
            parameter.velocity = new Vector3(velocity, velocity, velocity);

            particle.GetComponent<ParticleSystem>().Emit(parameter, 150);

            // This places the trail half a unit past child 0 in local z, overriding the raised
            // position set just above.
            particle.transform.localPosition = new Vector3(transform.GetChild(0).localPosition.x, transform.GetChild(0).localPosition.y, transform.GetChild(0).localPosition.z + 0.5f);

        }).OnComplete(() =>
        {
            ParticleSystem.EmissionModule emission = particle.GetComponent<ParticleSystem>().emission;
            // Zero rateOverDistance stops new trail particles while those already emitted live out
            // their lifetime.
            emission.rateOverDistance = 0;

            DOVirtual.DelayedCall(5, () =>
            {
                Destroy(gameObject);
            });
        });
    }

    /// <summary>
    /// Latest confetti instance made by any of the spawning methods; each new one replaces the
    /// reference.
    /// </summary>
    GameObject particle;
    Coroutine lastParticle;

    /// <summary>
    /// Restarts the follow loop; stopping the old coroutine leaves the old confetti where it was
    /// until it removes itself.
    /// </summary>
    public void InitiateLastParticle()
    {
        if (lastParticle != null)
        {
            StopCoroutine(lastParticle);
        }

        lastParticle = StartCoroutine(LastParticlePos());
    }

    /// <summary>
    /// The confetti is not parented, so this loop moves it every frame to child 0 plus half a unit
    /// in z; the loop stops when the confetti is gone, or it is replaced or this object is
    /// disabled or destroyed.
    /// </summary>
    IEnumerator LastParticlePos()
    {
        particle = Instantiate(PuzzleElementFactory.Instance.ConfettiTrail);
        var pos = transform.position;
        pos.y += 0.3f;
        particle.transform.position = pos;

        ParticleSystem.EmitParams parameter = new ParticleSystem.EmitParams();
        var velocity = 1f;
        parameter.startLifetime = 1;
        parameter.velocity = new Vector3(velocity, velocity, velocity);

        particle.GetComponent<ParticleSystem>().Emit(parameter, 150);

        // The particle object removes itself after six seconds, which ends the follow loop.
        particle.gameObject.AddComponent<DestroyYourselfInSecs>().DestroyInSec(6);

        while (particle != null)
        {

            particle.transform.position = transform.TransformPoint(new Vector3(transform.GetChild(0).localPosition.x, transform.GetChild(0).localPosition.y, transform.GetChild(0).localPosition.z + 0.5f)) ;

            yield return null;
        }

    }

    /// <summary>
    /// Fires one burst of 150 particles with a 0.5 s lifetime, 0.45 above the piece and parented to
    /// it; zero rateOverDistance means moving the piece adds no trail.
    /// </summary>
    public void FireParticleOnly()
    {
        particle = Instantiate(PuzzleElementFactory.Instance.ConfettiTrail);
        particle.transform.SetParent(transform);
        var pos = transform.position;
        pos.y += 0.45f;
        particle.transform.position = pos;

        ParticleSystem.EmitParams parameter = new ParticleSystem.EmitParams();
        var velocity = 1f;
        parameter.startLifetime = 0.5f;
        ParticleSystem.EmissionModule emission = particle.GetComponent<ParticleSystem>().emission;
        emission.rateOverDistance = 0;
        parameter.velocity = new Vector3(velocity, velocity, velocity);

        particle.GetComponent<ParticleSystem>().Emit(parameter, 150);
    }


    /// <summary>
    /// Jumps back onto its current local position with height 0.5, two jumps in 0.4 s; the dance
    /// jumps below use height 1 and three jumps in 2 s.
    /// </summary>
    public void ShortJump(float delay)
    {
        transform.DOLocalJump(transform.localPosition, 0.5f, 2, 0.4f).SetDelay(delay);
    }

    public void DanceJumping(float delay)
    {
        transform.DOLocalJump(transform.localPosition, 1, 3, 2f).SetDelay(delay);
    }

    public void DanceJumpingNewParticle(float delay)
    {
        transform.DOLocalJump(transform.localPosition, 1, 3, 2f).SetDelay(delay);
    }

    public void DanceJumpingRebuild()
    {
        transform.DOLocalJump(transform.localPosition, 1, 3, 2f);
    }

    /// <summary>
    /// DOKill stops every tween on this transform, such as a slide still running, and SetParent
    /// keeps the world position. Only pieces carrying InitialObjectVals move on: their local
    /// transform is reset, then From() starts them at five times that local position, so (1, 0, 2)
    /// starts at (5, 0, 10), and brings them in over 0.1 to 0.3 s before the dance jumps.
    /// </summary>
    public void MoveToDanceLocation()
    {
        Debug.Log("You should be Dancing");
        transform.DOKill();
        gameObject.transform.SetParent(PuzzleSceneManager.Instance.puzzleTemplateParent, true);

        if (particle != null)
        {
            ParticleSystem.EmissionModule emission = particle.GetComponent<ParticleSystem>().emission;
            emission.rateOverDistance = 0;
        }

        if (GetComponent<InitialObjectVals>())
        {
            GetComponent<InitialObjectVals>().ResetLocalTransforms();
            
            transform.DOLocalMove(transform.localPosition * 5, Random.Range(0.1f, shrinkDuration)).From().OnComplete(() =>
            {
                DanceJumping(0);
            });
        }
    }

    /// <summary>
    /// Same slide and trail as MoveFromStage, but the piece is not destroyed afterwards, so
    /// MoveToDanceLocation can still bring it back.
    /// </summary>
    public void MoveFromStageFinal(float delay)
    {
        transform.DOMoveX(Mathf.Sign(transform.position.x) * 10, 0.75f).SetDelay(delay).SetEase(Ease.InBack).OnStart(() =>
        {
            transform.parent = null;

            particle = Instantiate(PuzzleElementFactory.Instance.ConfettiTrail);
            particle.transform.SetParent(transform);
            var pos = transform.position;
            pos.y += 0.3f;
            particle.transform.position = pos;

            ParticleSystem.EmitParams parameter = new ParticleSystem.EmitParams();
            var velocity = 1f;
            parameter.velocity = new Vector3(velocity, velocity, velocity);

            particle.GetComponent<ParticleSystem>().Emit(parameter, 150);

            particle.transform.localPosition = new Vector3(transform.GetChild(0).localPosition.x, transform.GetChild(0).localPosition.y, transform.GetChild(0).localPosition.z + 0.5f);

        }).OnComplete(() =>
        {
            ParticleSystem.EmissionModule emission = particle.GetComponent<ParticleSystem>().emission;
            emission.rateOverDistance = 0;
        });
    }


	/// <summary>
	/// Builds the look through the factory. Only in rebuild dragging mode and for rebuild pieces
	/// does it switch to the rebuild material and read that material's tint and transparency, the
	/// base values the indicator pulse needs.
	/// </summary>
	public void SetVisuals()
    {
        PuzzleElementFactory.Instance.SetElement(gameObject, elementSetup);
        
        if (PuzzleSceneManager.Instance.draggingMode == PuzzleSceneManager.DraggingMode.rebuild && isRebuild)
        {
            PuzzleElementFactory.Instance.SetRebuildMaterial(gameObject);
            SetColorVals(GetComponentInChildren<MeshRenderer>().material);
        }
    }

    public void SetVisuals(bool val)
    {
        PuzzleElementFactory.Instance.SetElement(gameObject, elementSetup, val);
        if (PuzzleSceneManager.Instance.draggingMode == PuzzleSceneManager.DraggingMode.rebuild && isRebuild)
        {
            PuzzleElementFactory.Instance.SetRebuildMaterial(gameObject);
            SetColorVals(GetComponentInChildren<MeshRenderer>().material);
        }
    }

    Coroutine rebuildIndicator;

    /// <summary>
    /// Needs SetColorVals to have run through SetVisuals in rebuild mode; otherwise the pulse
    /// scales a default black tint and zero transparency.
    /// </summary>
    public void StartRebuildIndicatorAnimation()
    {
        if (rebuildIndicator != null)
        {
            StopCoroutine(rebuildIndicator);
        }

        rebuildIndicator =  StartCoroutine(IndicatorRoutine());
    }

    /// <summary>
    /// Stops the pulse where it is, so the material keeps the last pulsed values.
    /// </summary>
    void StopIndicatorAnimation()
    {
        if(rebuildIndicator != null)
        {
            StopCoroutine(rebuildIndicator);
        }

    }

    /// <summary>
    /// Pulse range and speed; b_bright chooses whether the tint's saturation pulses along with the
    /// transparency.
    /// </summary>
    float min = 0.3f;
    float max = 1.05f;
    float speed = 0.9f;
    bool b_bright = true;

    IEnumerator IndicatorRoutine()
    {

        // Reading .material gives this renderer its own material instance, so the pulse changes
        // only this piece.
        Material mat = GetComponentInChildren<MeshRenderer>().material;
        float f = min;
        float offset = 0f;
        float val = f;

        while (true)
        {

            // PingPong over a length of max - min keeps f between 0.3 and 1.05; at speed 0.9, one
            // sweep up takes about 0.83 s. The Lerp moves val about 13 percent of the gap toward f
            // per frame at 60 fps, which smooths the pulse.
            f = min + Mathf.PingPong((offset + Time.time) * speed, max - min);
            val = Mathf.Lerp(val, f, Time.deltaTime * 8);
            mat = SetMatVals(mat, val);

            yield return null;

        }

    }

    Color bright;
    float transparency;

    /// <summary>
    /// Writes the same colour to both tint properties and scales the base transparency: with a base
    /// of 0.8 and val 0.5, the shader gets 0.4.
    /// </summary>
    Material SetMatVals(Material mat, float val)
    {
        Color c = (b_bright) ? MultiplyColorVals(bright, val) : bright;
        float t = transparency * val;
        mat.SetColor("_LightTint", c);
        mat.SetColor("_LightmapColor", c);
        mat.SetFloat("_Transparency", t);
        return mat;
    }

    void SetColorVals(Material mat)
    {
        bright = mat.GetColor("_LightTint");
        transparency = mat.GetFloat("_Transparency");
    }

    /// <summary>
    /// Scales only saturation in HSV, keeping hue and value: saturation 0.6 times 0.5 gives 0.3, a
    /// paler tint of the same hue.
    /// </summary>
    Color MultiplyColorVals(Color c, float mult)
    {
        float h = 0;
        float s = 0;
        float v = 0;

        UnityEngine.Color.RGBToHSV(c, out h, out s, out v);

        return UnityEngine.Color.HSVToRGB(h, s * mult, v);

    }

    public void SetUpperElement(PuzzleElement element)
    {
        upperElement = element;
    }

    public void SetElementSetup(PuzzleElementSetup newSetup)
    {
        elementSetup = newSetup;
    }

    /// <summary>
    /// Moves every GameObject in the hierarchy that holds a Renderer, this one included if it has
    /// one, to the named layer; objects without a renderer keep their layer.
    /// </summary>
    public void ChangeRendererLayer(string newLayerName)
    {
        var layer = LayerMask.NameToLayer(newLayerName);
        var rends = GetComponentsInChildren<Renderer>();
        foreach (var r in rends)
        {
            r.gameObject.layer = layer;
        }


    }

    public bool GetRebuildDone()
    {
        return rebuildDone;
    }

    /// <summary>
    /// The indicator keeps pulsing for shrinkDuration after the flag is set, so it stops just as
    /// the dragged copy finishes shrinking.
    /// </summary>
    public void SetRebuildDone(bool value)
    {
        rebuildDone = value;
        DOVirtual.DelayedCall(shrinkDuration, () =>
        {
            StopIndicatorAnimation();
        });
    }

    public PuzzleElementSetup.ElementColor Color
    {
        get { return elementSetup.color; }
    }

    public PuzzleElementSetup.ElementSize Size
    {
        get { return elementSetup.size; }
    }

    public PuzzleElementSetup.ElementShape Shape
    {
        get { return elementSetup.shape; }
    }

    public int Number
    {
        get { return elementSetup.number; }
    }

    /// <summary>
    /// Follows upperElement links recursively; a piece with no upper element returns itself, so a
    /// lone piece is its own top.
    /// </summary>
    public PuzzleElement GetUpmostElement()
    {
        if(upperElement == null)
        {
            return this;
        }
        else
        {
            return upperElement.GetUpmostElement();
        }
    }

}
