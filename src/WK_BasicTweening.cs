/*
 * Plays a simple looping effect chosen by tweenType. Rotate spins the transform each physics step,
 * Flash_Simple tweens light intensity and material alpha up and back with DOTween, and Pulse
 * punches the transform's scale. StartTweening starts the effect once, guarded by _running, and
 * can cascade to descendant tweeners. StopTweening completes and kills the recorded tweens and the
 * transform's tweens, then TurnOff zeroes the lights and fades the materials to transparent.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class WK_BasicTweening : MonoBehaviour
{
  public enum TweenType
  {
    Rotate, Flash_Simple, Flash_Double, Flash_Advanced, Pulse
  }
  public TweenType tweenType = TweenType.Flash_Simple;

  [SerializeField]
  List<Light> targetLights;
  [SerializeField]
  List<Renderer> targetMaterials;
  [SerializeField]
  List<Transform> targetTransforms;

  WK_BasicTweening[] childTweener; //the basic tweener is able to invoke the "StartTweening" command on its children

  bool _running;

  [Header("Rotation Tween Settings")]
  [SerializeField]
  Space RotationSpace = Space.Self;
  [SerializeField]
  public Vector3 RotationSpeed = new Vector3(0, 0, 0);

  [Header("General Tween Settings")]
  [SerializeField]
  float duration = 2f;

  [Header("Pulse Tween Settings")]
  [SerializeField]
  int vibration = 2;
  [SerializeField]
  float elasticity = 2;
  [SerializeField]
  float strength = 0.05f;

  [Header("Flash  Settings")]
  [SerializeField]
  float maxIntensity = 1.45f;

  [Header("Misc Settings")]
  [SerializeField]
  bool playOnStart = true;
  [SerializeField]
  float startDelay = 0.1f;
  [SerializeField]
  int loops = -1;

  /// <summary>
  /// Holds the light and material tweens from SimpleFlash so StopTweening can kill them; the Pulse
  /// tween lives on the transform and is killed by DOKill instead.
  /// </summary>
  List<Tweener> lightTweens = new List<Tweener>();

  void Start()
  {
    // GetComponentsInChildren returns every descendant tweener and this component too; the cascade
    // back into this one returns at the _running check.
    childTweener = GetComponentsInChildren<WK_BasicTweening>();

    if (playOnStart)
    {
      StartTweening(false);
    }
    else
    {
      TurnOff();
    }
  }

  public void StartTweening(bool _includeChildren = false)
  {
    if (_running)
    {
      return;
    }

    _running = true;

    switch (tweenType)
    {
      // Rotate needs no tween; FixedUpdate reads _running and turns the transform.
      case TweenType.Rotate:
        break;
      case TweenType.Flash_Simple:
        SimpleFlash();
        break;
      case TweenType.Pulse:
        Pulse();
        break;
    }

    if (_includeChildren && childTweener != null)
    {
      foreach (WK_BasicTweening _tweener in childTweener)
      {
        _tweener.StartTweening(_includeChildren);
      }
    }
  }

  public void StopTweening(bool _includeChildren = false)
  {
    foreach (Tweener _tween in lightTweens)
    {
      // Kill(true) completes each tween before killing it, jumping it to its end value before
      // TurnOff resets it.
      _tween.Kill(true);
    }
    lightTweens.Clear();

    _running = false;

    if (_includeChildren && childTweener != null)
    {
      foreach (WK_BasicTweening _tweener in childTweener)
      {
        _tweener.StopTweening();
      }
    }

    transform.DOKill(true);

    TurnOff();
  }

  void FixedUpdate()
  {
    if (_running && tweenType == TweenType.Rotate)
    {
      // Inside FixedUpdate, Time.deltaTime is the fixed step, so RotationSpeed is in degrees per
      // second.
      transform.Rotate(RotationSpeed * Time.deltaTime, RotationSpace);
    }
  }

  void Pulse()
  {
    // Completing any running transform tween first keeps punches from stacking on a scale left
    // mid-punch.
    transform.DOKill(true);

    transform.DOPunchScale(new Vector3(1, 1, 1) * strength, duration, vibration, elasticity).SetDelay(startDelay).SetUpdate(UpdateType.Fixed).SetEase(Ease.InOutCirc).SetLoops(loops);
  }

  void SimpleFlash()
  {
    if (targetLights == null && targetMaterials == null && targetLights == null && targetTransforms == null)
    {
      Debug.LogError("TargetObjects shouldn't be Null when Tweening");
      return;
    }

    foreach (Light _light in targetLights)
    {
      // Starting from zero, each Yoyo loop climbs to maxIntensity over duration and back.
      _light.intensity = 0;

      Tweener _tween = DOTween.To
      (
        () => { return _light.intensity; },
        x => { _light.intensity = x; },
        maxIntensity,
        duration
      ).SetLoops(loops, LoopType.Yoyo).SetDelay(startDelay).SetEase(Ease.InOutCirc);

      lightTweens.Add(_tween);
    }

    foreach (Renderer _renderer in targetMaterials)
    {
      Material _mat = _renderer.material;

      Tweener _tween = _mat.DOFade(1.0f * maxIntensity, duration).OnKill
      (
        () =>
        {
        }
      ).SetLoops(loops, LoopType.Yoyo).SetDelay(startDelay).SetEase(Ease.InOutCirc);

      lightTweens.Add(_tween);
    }
  }

  void TurnOff()
  {
    foreach (Light _light in targetLights)
    {
      _light.intensity = 0;
    }

    foreach (Renderer _renderer in targetMaterials)
    {
      // A zero-duration fade sets the material alpha to 0 at once.
      _renderer.material.DOFade(0, 0);
    }
  }
}
