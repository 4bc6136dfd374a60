using UnityEngine;

namespace Ralrenix
{
    /// <summary>
    /// A component of a pooled object that is told which pool it belongs to.
    /// </summary>
    public interface IPooling<T> where T : MonoBehaviour
    {
        void SetOwnPool(Pool<T> pool);
    }
}
