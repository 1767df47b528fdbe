// Stand-in for Unity's Behaviour and MonoBehaviour (messages, coroutines, Invoke) and the yield
// instructions (WaitForSeconds, Coroutine, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool awoken, enableSent, started;

        public bool enabled
        {
            get => enabledField;
            set { if (enabledField == value) return; enabledField = value; Refresh(); }
        }

        // Awake the first time the object is live, then OnEnable/OnDisable when live-and-enabled changes.
        internal override void Refresh()
        {
            if (EngineLoop.suspend > 0 || destroyed) return;
            bool live = gameObject.IsLive;
            if (live && !awoken)
            {
                awoken = true;
                EngineLoop.Call(this, "Awake");
                if (destroyed) return;
                live = gameObject.IsLive;
            }
            bool on = live && enabledField;
            if (on && !enableSent) { enableSent = true; EngineLoop.Call(this, "OnEnable"); }
            else if (!on && enableSent) { enableSent = false; EngineLoop.Call(this, "OnDisable"); }
            if (!live && this is MonoBehaviour mb) mb.StopAllCoroutines();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(c);
            EngineLoop.Step(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.coroutines) if (c.owner == this) c.done = true;
        }

        /// <summary>
        /// An Invoke whose method is not found ends silently when it falls due; Unity logs an error
        /// that the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time) =>
            EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, at = Time.timeAsDouble + Math.Max(0, time) });
        public void CancelInvoke() => EngineLoop.invokes.RemoveAll(i => i.target == this);
        public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(i => i.target == this && i.method == methodName);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone starts true and nothing here sets it false, so a coroutine yielding an
        /// AsyncOperation resumes the next frame; Unity's isDone stays false until the operation
        /// finishes.
        /// </summary>
        public bool isDone { get; internal set; } = true;
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested on top) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal double wakeAt;
        internal int lastFrame = -1;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }
}
