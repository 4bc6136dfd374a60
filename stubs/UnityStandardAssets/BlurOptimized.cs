// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.BlurOptimized camera effect (draws nothing).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
