// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T>, UnityAction): listeners kept as delegates,
// each one invoked under the engine's guard; a copied event points its listeners at the copy's components.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase : IInstantiateCopy
    {
        protected List<Delegate> calls = new List<Delegate>();

        protected void Add(Delegate call)
        {
            if (call != null) calls.Add(call);
        }

        protected Delegate[] Snapshot()
        {
            return calls.ToArray();
        }

        // A copied event calls the copy's components.
        object IInstantiateCopy.InstantiateCopy(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.calls = new List<Delegate>();
            foreach (Delegate d in calls) copy.calls.Add((Delegate)remap(d));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                UnityAction call = (UnityAction)d;
                Host.Guard(() => call());
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                UnityAction<T0> call = (UnityAction<T0>)d;
                Host.Guard(() => call(arg0));
            }
        }
    }
}
