/*
 * Declares an empty component that also runs in edit mode, with no behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoSelectPuzzleManager : MonoBehaviour
{
}
