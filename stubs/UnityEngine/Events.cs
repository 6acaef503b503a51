// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent with runtime and persistent listeners).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // A listener set up as in a scene file: method by name on target, with an optional fixed argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> calls;

        // Stand-in only: what the inspector would store in the scene.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public void AddListener(UnityAction call) => (calls ?? (calls = new List<UnityAction>())).Add(call);

        // Removes runtime listeners only, as in Unity.
        public void RemoveAllListeners() => calls?.Clear();

        public void Invoke()
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target != null)
                    InvokePersistent(call);
            }
            foreach (var call in calls?.ToArray() ?? new UnityAction[0])
                call();
        }

        static void InvokePersistent(PersistentCall call)
        {
            MethodInfo method = null;
            for (var type = call.target.GetType(); type != null && method == null; type = type.BaseType)
            {
                // Methods match by name and parameter count only. Unity also matches the parameter
                // type stored with the call.
                method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == call.methodName && m.GetParameters().Length == (call.argument == null ? 0 : 1));
            }
            if (method == null)
            {
                Debug.LogWarning("UnityEvent: no method " + call.methodName + " on " + call.target.GetType().Name);
                return;
            }
            try
            {
                method.Invoke(call.target, call.argument == null ? null : new[] { Convert(call.argument, method.GetParameters()[0].ParameterType) });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static object Convert(object arg, Type type)
        {
            if (type.IsInstanceOfType(arg))
                return arg;
            return type.IsEnum ? Enum.ToObject(type, System.Convert.ToInt64(arg)) : System.Convert.ChangeType(arg, type);
        }
    }
}
