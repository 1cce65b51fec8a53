// Stand-in for the engine's UnityEngine.Events: UnityEvent with scene-wired (persistent) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A call wired in a scene definition; Instantiate re-points target at the copy.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;

        // The method takes the fixed arguments when there are any, else the event's argument, else none.
        public void Invoke(object[] eventArgs)
        {
            if (target == null || (target is Component c && c.gameObject == null)) return;
            object[] args = arguments != null && arguments.Length > 0 ? arguments : eventArgs;
            MethodInfo method = Find(args);
            if (method == null && args == eventArgs && args.Length > 0) method = Find(args = new object[0]);
            if (method == null) throw new MissingMethodException(target.GetType().Name, methodName);
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // The first method of that name (here or in a base class) whose parameters take args.
        MethodInfo Find(object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != methodName || ps.Length != args.Length) continue;
                    int i = 0;
                    while (i < ps.Length && (args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]))) i++;
                    if (i == ps.Length) return m;
                }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        // Instantiate does not copy runtime listeners, as in the engine.
        [NonSerialized] List<Delegate> runtimeCalls;

        public void AddPersistentListener(Object target, string methodName, params object[] args)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = args });
        }

        protected void AddCall(Delegate call) => (runtimeCalls ??= new List<Delegate>()).Add(call);

        // Persistent calls run first, then a snapshot of the runtime listeners (a listener may add others).
        protected Delegate[] InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in persistentCalls.ToArray()) call.Invoke(eventArgs);
            return runtimeCalls == null ? new Delegate[0] : runtimeCalls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in InvokePersistent(new object[0])) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in InvokePersistent(new object[] { arg0 })) call(arg0);
        }
    }
}
