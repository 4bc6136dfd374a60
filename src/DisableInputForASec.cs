using UnityEngine;

/// <summary>
/// Lets a button ignore touches for a second after it fired, through its CanvasGroup.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class DisableInputForASec : MonoBehaviour
{
    public void DisableForASecond()
    {
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        CancelInvoke("EnableAgain");
        Invoke("EnableAgain", 1f);
    }

    public void EnableAgain()
    {
        CancelInvoke("EnableAgain");
        GetComponent<CanvasGroup>().blocksRaycasts = true;
    }
}
