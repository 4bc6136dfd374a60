/*
 * Pins the attached Scrollbar's handle size to zero on Awake and every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollBarSizeOverride : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<Scrollbar>().size = 0;
    }

    private void Update()
    {
        GetComponent<Scrollbar>().size = 0;
    }
}
