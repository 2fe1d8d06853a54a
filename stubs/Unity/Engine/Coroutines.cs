// Stand-in for the game engine's coroutine types (Coroutine, YieldInstruction, CustomYieldInstruction, WaitForSeconds, WaitUntil).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine holds the scheduler's state for one running routine, WaitForSeconds only stores
    /// its delay, and WaitUntil keeps waiting while its predicate is false.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal double resumeAt;
        internal long lastFrame = -1;
        internal bool done;
        internal Coroutine() { }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
}
