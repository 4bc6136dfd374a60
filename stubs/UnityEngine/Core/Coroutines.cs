// Stand-in for Unity's coroutine yield types: Coroutine, WaitForSeconds, WaitForEndOfFrame (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;

        internal Coroutine() { }
    }

    /// <summary>
    /// Unity's WaitForSeconds derives from YieldInstruction; this one has no base but object.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
