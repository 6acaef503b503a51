// Stand-in for Unity's player loop (stand-in only API for the host): start, frames, lifecycle messages, scenes, destruction.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneSlot
    {
        internal string name;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Queue<(Action run, AsyncOperation op)> sceneOps = new Queue<(Action, AsyncOperation)>();
        static readonly Dictionary<(Type, string), (MethodInfo method, int parameters)> messages = new Dictionary<(Type, string), (MethodInfo, int)>();
        static RenderTexture source, destination;
        static SceneSlot activeScene = new SceneSlot { name = "" }, buildingScene;
        internal static SceneSlot keptScene = new SceneSlot { name = "DontDestroyOnLoad" };
        internal static int frameCount;

        public static event Action<string> Log;

        internal static SceneSlot CurrentScene => buildingScene ?? activeScene;

        public static void Start(string dataFolder)
        {
            for (int i = 0; i < 3 && objects.Count > 0; i++)
                foreach (var g in RootObjects())
                    DestroyNow(g);
            pendingDestroy.Clear();
            coroutines.Clear();
            sceneOps.Clear();
            activeScene = new SceneSlot { name = "" };
            frameCount = 0;
            Time.Reset();
            Input.Reset();
            dataFolder = Directory.CreateDirectory(dataFolder).FullName;
            Application.persistentDataPath = dataFolder;
            Application.streamingAssetsPath = Path.Combine(dataFolder, "StreamingAssets");
            PlayerPrefs.Load(dataFolder);
        }

        public static void Frame()
        {
            frameCount++;
            Time.Advance();
            Input.NextFrame();
            // All queued scene loads finish together at the start of the next frame, while Unity
            // spreads an async load over as many frames as loading needs.
            while (sceneOps.Count > 0)
            {
                var op = sceneOps.Dequeue();
                op.run();
                op.op.isDone = true;
            }
            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in behaviours.ToArray())
                    if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                    {
                        b.started = any = true;
                        Call(b, "Start");
                    }
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Each("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Each("Update");
            foreach (var c in coroutines.ToArray())
                if (!c.finished && !c.stopped && c.frame < frameCount && (c.ready == null || c.ready()))
                    Step(c);
            coroutines.RemoveAll(c => c.finished || c.stopped);
            Each("LateUpdate");
            foreach (var camera in ActiveComponents<Camera>())
                if (camera.enabled)
                    foreach (var b in camera.GetComponents<MonoBehaviour>())
                        if (b.enabled)
                        {
                            // Each image effect gets the same two blank textures, made once at the
                            // first screen size; Unity passes the camera's rendered image and
                            // chains one effect's output into the next.
                            source = source ?? new RenderTexture(Screen.width, Screen.height, 24);
                            destination = destination ?? new RenderTexture(Screen.width, Screen.height, 24);
                            Call(b, "OnRenderImage", source, destination);
                        }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list)
                    DestroyNow(o);
            }
        }

        public static List<T> ActiveComponents<T>()
        {
            var found = new List<T>();
            foreach (var g in objects)
                if (g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (c is T t)
                            found.Add(t);
            return found;
        }

        public static void SendMessageTo(GameObject go, string method, object arg)
        {
            foreach (var b in go.GetComponents<MonoBehaviour>())
                Call(b, method, arg);
        }

        public static List<GameObject> RootObjects() => objects.FindAll(g => g.transform.parentTransform == null);

        internal static void Write(string text)
        {
            Console.Out.WriteLine(text);
            Log?.Invoke(text);
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                    Call(b, message);
        }

        // Message methods: the first type up the chain that declares the name, public or not.
        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = key.Item1; m.method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m.method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                m.parameters = m.method?.GetParameters().Length ?? 0;
                messages[key] = m;
            }
            if (m.method == null)
                return;
            try
            {
                m.method.Invoke(b, m.parameters == 0 ? null : args);
            }
            catch (Exception e)
            {
                Debug.LogError((e is TargetInvocationException ? e.InnerException : e).ToString());
            }
        }

        // Called when go's activeInHierarchy has just changed to on.
        internal static void Propagate(GameObject go, bool on)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    if (on)
                    {
                        if (!go.activeInHierarchy)
                            return;
                        Wake(b);
                    }
                    else
                    {
                        if (b.awake && b.enabled)
                            Call(b, "OnDisable");
                        StopCoroutines(b);
                    }
                }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Propagate(child.gameObject, on);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awake)
            {
                b.awake = true;
                Call(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy)
                Call(b, "OnEnable");
        }

        internal static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                c.stopped = true;
                return;
            }
            if (c.stopped)
                return;
            if (!more)
            {
                c.finished = true;
                foreach (var w in coroutines.ToArray())
                    if (w.waitingOn == c && !w.stopped)
                        Step(w);
                return;
            }
            c.frame = frameCount;
            var y = c.routine.Current;
            c.waitingOn = y as Coroutine;
            if (y is WaitForSeconds s)
            {
                double until = Time.now + s.seconds - 1e-6;
                c.ready = () => Time.now >= until;
            }
            else if (y is WaitForSecondsRealtime r)
            {
                double until = Time.real + r.seconds - 1e-6;
                c.ready = () => Time.real >= until;
            }
            else if (y is AsyncOperation op)
                c.ready = () => op.isDone;
            else
                c.ready = c.waitingOn == null ? (Func<bool>)null : () => c.waitingOn.finished;
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (var c in coroutines)
                if (c.owner == b)
                    c.stopped = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (!o)
                return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy)
                    Propagate(go, false);
                var all = go.GetComponentsInChildren<Transform>(true);
                foreach (var t in all)
                    foreach (var b in t.GetComponents<MonoBehaviour>())
                        if (b.awake)
                            Call(b, "OnDestroy");
                go.transform.parentTransform?.children.Remove(go.transform);
                foreach (var t in all)
                {
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                    foreach (var c in t.gameObject.components)
                        Forget(c);
                }
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b && b.awake)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy)
                        Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else if (!(o is Component))
                o.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                behaviours.Remove(b);
                StopCoroutines(b);
            }
        }

        internal static AsyncOperation Queue(Action run)
        {
            var op = new AsyncOperation();
            sceneOps.Enqueue((run, op));
            return op;
        }

        internal static void LoadScene(string name, Action build, bool additive)
        {
            Debug.Log("Loading scene " + name + (additive ? " (additive)" : ""));
            if (!additive)
            {
                foreach (var g in RootObjects())
                    if (g.scene != keptScene)
                        DestroyNow(g);
            }
            var scene = new SceneSlot { name = name };
            if (!additive)
                activeScene = scene;
            buildingScene = scene;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            finally
            {
                buildingScene = null;
            }
        }

        internal static void UnloadScene(string name)
        {
            Debug.Log("Unloading scene " + name);
            foreach (var g in RootObjects())
                if (g.scene.name == name && g.scene != keptScene)
                    DestroyNow(g);
        }
    }
}
