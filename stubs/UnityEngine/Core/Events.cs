// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners (AddListener) and persistent ones (wired in a scene,
// copied by Instantiate with their target remapped), plus UnityEditor.Events.UnityEventTools that the scene builders use to wire them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;     // a fixed argument, as text; null when the event's own argument is passed on
        public string argumentType;
        public Object objectArgument;  // a fixed object argument
        public bool useObjectArgument;
        public bool noArgument;        // the event's arguments are dropped (a void method)
        internal void Invoke(object[] aArgs)
        {
            if (!target) return;
            // Picks the method by name and parameter count alone, where Unity also matches the
            // stored argument type, so among overloads with the same count the first one that
            // reflection lists wins.
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == (argument != null || useObjectArgument ? 1 : noArgument ? 0 : aArgs.Length));
            if (m == null) { Debug.LogError("Persistent call " + methodName + " not found on " + target); return; }
            object[] tArgs = noArgument ? new object[0] : useObjectArgument ? new object[] { objectArgument } : argument != null ? new[] { Convert.ChangeType(argument, Type.GetType(argumentType), System.Globalization.CultureInfo.InvariantCulture) } : aArgs;
            Engine.Safe(() => { try { m.Invoke(target, tArgs); } catch (TargetInvocationException e) { throw e.InnerException; } });
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        readonly List<Delegate> _listeners = new List<Delegate>();
        public void RemoveAllListeners() => _listeners.Clear();
        internal void Add(Delegate d) => _listeners.Add(d);
        internal void Remove(Delegate d) => _listeners.Remove(d);
        protected void InvokeAll(params object[] aArgs)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke(aArgs);
            foreach (Delegate d in _listeners.ToArray()) Engine.Safe(() => { try { d.DynamicInvoke(aArgs); } catch (TargetInvocationException e) { throw e.InnerException; } });
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        /// <summary>
        /// This generic event has no RemoveListener, unlike Unity's UnityEvent&lt;T0&gt;, so its
        /// runtime listeners can only be dropped through RemoveAllListeners.
        /// </summary>
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}

namespace UnityEditor.Events
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>What the editor does when a scene wires an event to a method of an object in the scene.</summary>
    public static class UnityEventTools
    {
        static void Add(UnityEventBase e, Delegate d, object aArg, bool aFixed)
        {
            if (!(d.Target is Object o)) throw new ArgumentException("A persistent listener needs a UnityEngine.Object target");
            e.m_PersistentCalls.Add(new PersistentCall { target = o, methodName = d.Method.Name,
                argument = aFixed ? Convert.ToString(aArg, System.Globalization.CultureInfo.InvariantCulture) : null, argumentType = aArg?.GetType().FullName });
        }
        public static void AddPersistentListener(UnityEvent e, UnityAction call) => Add(e, call, null, false);
        public static void AddPersistentListener<T0>(UnityEvent<T0> e, UnityAction<T0> call) => Add(e, call, null, false);
        public static void AddVoidPersistentListener(UnityEventBase e, UnityAction call) =>
            e.m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, noArgument = true });
        public static void AddIntPersistentListener(UnityEventBase e, UnityAction<int> call, int argument) => Add(e, call, argument, true);
        public static void AddBoolPersistentListener(UnityEventBase e, UnityAction<bool> call, bool argument) => Add(e, call, argument, true);
        public static void AddStringPersistentListener(UnityEventBase e, UnityAction<string> call, string argument) => Add(e, call, argument, true);
        public static void AddObjectPersistentListener<T>(UnityEventBase e, UnityAction<T> call, T argument) where T : Object =>
            e.m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, objectArgument = argument, useObjectArgument = true });
    }
}
