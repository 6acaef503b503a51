// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent with runtime and persistent listeners).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener set up as in a scene file: method by name on target, with an optional fixed argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Stand-in only: what the inspector would store in the scene.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public abstract void RemoveAllListeners();

        protected void InvokePersistent(bool hasValue, object value)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                var arg = call.argument ?? (hasValue ? value : null);
                var method = Find(call.target.GetType(), call.methodName, arg != null ? 1 : 0) ?? Find(call.target.GetType(), call.methodName, 0);
                if (method == null)
                {
                    Debug.LogWarning("UnityEvent: no method " + call.methodName + " on " + call.target.GetType().Name);
                    continue;
                }
                var parameters = method.GetParameters();
                try
                {
                    method.Invoke(call.target, parameters.Length == 0 ? null : new[] { Convert(arg, parameters[0].ParameterType) });
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        static MethodInfo Find(Type type, string name, int count)
        {
            for (; type != null; type = type.BaseType)
            {
                var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count);
                if (method != null)
                    return method;
            }
            return null;
        }

        static object Convert(object arg, Type type)
        {
            if (arg == null || type.IsInstanceOfType(arg))
                return arg;
            return type.IsEnum ? Enum.ToObject(type, System.Convert.ToInt64(arg)) : System.Convert.ChangeType(arg, type);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls;

        public void AddListener(UnityAction call) => (calls ?? (calls = new List<UnityAction>())).Add(call);
        public override void RemoveAllListeners() => calls?.Clear();

        public void Invoke()
        {
            InvokePersistent(false, null);
            foreach (var call in calls?.ToArray() ?? new UnityAction[0])
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls;

        public void AddListener(UnityAction<T0> call) => (calls ?? (calls = new List<UnityAction<T0>>())).Add(call);
        public override void RemoveAllListeners() => calls?.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, arg0);
            foreach (var call in calls?.ToArray() ?? new UnityAction<T0>[0])
                call(arg0);
        }
    }
}
