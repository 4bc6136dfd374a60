/*
 * Counts blur requests: each EnabledBlur turns the effect on, and it goes off only once
 * DisableBlur calls bring the count back to zero, which it never drops below.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(BlurOptimized))]
public class WK_BlurController : MonoBehaviour
{
  BlurOptimized blurEffect;

  int blurStack = 0;

  void Awake()
  {
    blurEffect = GetComponent<BlurOptimized>();
  }

  public void EnabledBlur()
  {
    blurStack++;
    blurEffect.enabled = true;
  }

  public void DisableBlur()
  {
    blurStack--;
    if(blurStack <= 0)
    {
      blurStack = 0;
      blurEffect.enabled = false;
    }
  }
}
