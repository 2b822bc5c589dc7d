// Stand-in for the Unity engine: UnityEvent with listeners wired as the editor wires them (target, method, argument).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        /// <summary>A call set in the inspector: a method on an object, with a fixed argument or the event's own.</summary>
        [Serializable]
        internal sealed class PersistentCall
        {
            public Object target; public string method; public object argument; public bool fixedArgument;
        }

        internal List<PersistentCall> persistent = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> runtime = new List<Delegate>();

        /// <summary>Wires the event as the editor does: target's method, with a fixed argument where one is given.</summary>
        public void AddPersistentListener(Object target, string method, params object[] argument)
        {
            persistent.Add(new PersistentCall { target = target, method = method, fixedArgument = argument.Length > 0, argument = argument.FirstOrDefault() });
        }

        public void RemoveAllListeners() { runtime.Clear(); }

        protected void InvokeAll(object[] args)
        {
            foreach (var call in persistent.ToList())
            {
                if (!call.target) continue;
                object[] callArgs = call.fixedArgument ? new[] { call.argument } : args;
                var target = call.target as Component;
                var m = Engine.FindMethod(call.target.GetType(), call.method, callArgs.Length);
                if (m == null && !call.fixedArgument)
                {
                    // The editor also wires parameterless handlers to events that carry a value.
                    m = Engine.FindMethod(call.target.GetType(), call.method, 0);
                    callArgs = new object[0];
                }
                if (m == null) throw new MissingMethodException(call.target.GetType().Name, call.method);
                m.Invoke(target ?? (object)call.target, callArgs);
            }
            foreach (var d in runtime.ToList()) d.DynamicInvoke(args);
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = persistent.Select(p => new PersistentCall
            {
                target = (Object)Engine.CloneValue(p.target, map), method = p.method,
                argument = Engine.CloneValue(p.argument, map), fixedArgument = p.fixedArgument
            }).ToList();
            copy.runtime = new List<Delegate>();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { runtime.Add(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
