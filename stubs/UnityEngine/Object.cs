// Stand-in for Unity's UnityEngine.Object (plain: lifetime, Unity-null, Instantiate, Destroy, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !a && !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            if (obj)
                Engine.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else
                go.scene = Engine.keptScene;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (var g in Engine.objects)
                if (g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (type.IsInstanceOfType(c))
                            return c;
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);

        // Clones the whole hierarchy inactive, copies serialized fields with references into it remapped, then activates it.
        static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            // Unity throws ArgumentException for a null original and can also clone objects that
            // are neither GameObjects nor Components, while this stub throws
            // NullReferenceException in both cases.
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, map);
            root.active = false;
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (!(pair.Key is GameObject))
                    CopyFields(pair.Key, pair.Value, map);
            root.transform.SetParent(parent, false);
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            root.SetActive(source.activeSelf);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject g, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name) { layer = g.layer, active = g.activeSelf };
            map[g] = c;
            map[g.transform] = c.transform;
            foreach (var comp in g.components)
                if (!(comp is Transform))
                    map[comp] = c.Attach((Component)Activator.CreateInstance(comp.GetType(), true));
            foreach (var child in g.transform.children)
            {
                var cc = CloneTree(child.gameObject, map).transform;
                cc.parentTransform = c.transform;
                c.transform.children.Add(cc);
            }
            return c;
        }

        // Stand-in types (namespace UnityEngine*) copy every field; game types only public or [SerializeField] ones of types Unity serializes.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(object); t = t.BaseType)
            {
                bool stub = t.Namespace?.StartsWith("UnityEngine") == true;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || !stub && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
                        continue;
                    var v = f.GetValue(from);
                    if (stub || v == null || v is Object || v is string || v is ValueType || v is Array a && a.Rank == 1 || v is IList && !(v is Array) || Plain(v.GetType()))
                        f.SetValue(to, Copy(v, map));
                }
            }
        }

        static bool Plain(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
                return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a && a.Rank == 1)
            {
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    r.SetValue(Copy(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList list && !(v is Array))
            {
                var r = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list)
                    r.Add(Copy(e, map));
                return r;
            }
            if (v != null && Plain(v.GetType()))
            {
                var t = v.GetType();
                var r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
                CopyFields(v, r, map);
                return r;
            }
            return v;
        }
    }
}
