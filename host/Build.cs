// Scene-building helpers of the host: inspector values from settings.json, placeholders, prefabs, button wiring.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    /// <summary>
    /// Cache for the parsed settings file, filled on the first read of Settings and reused
    /// afterwards.
    /// </summary>
    static JObject settings;
    static GameObject prefabRoot;
    /// <summary>
    /// Populating goes only through the fields FieldResolver picks. Replace makes a list or object
    /// given in JSON overwrite the field's current value instead of being merged into it.
    /// </summary>
    static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new FieldResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace
    });

    /// <summary>
    /// settings.json is read from the application's base directory on first use. If parsing throws,
    /// nothing is cached, so the next access tries again.
    /// </summary>
    public static JObject Settings => settings ??= JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json")));

    /// <summary>
    /// A root object (no parent) starts inactive, which lets builders add and wire everything
    /// before switching it on. A child keeps its local placement and is not itself deactivated.
    /// </summary>
    public static GameObject Go(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent == null)
            go.SetActive(false);
        else
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Public entry points start at depth 0. Only placeholders created by Fill raise the depth.
    /// </summary>
    public static T Add<T>(GameObject go, JToken settings = null) where T : Component => (T)Add(go, typeof(T), settings);

    public static Component Add(GameObject go, Type type, JToken settings = null) => Add(go, type, settings, 0);

    /// <summary>
    /// Populate runs before Fill, so placeholders are made only for fields the settings left unset.
    /// </summary>
    static Component Add(GameObject go, Type type, JToken settings, int depth)
    {
        var c = go.AddComponent(type);
        Populate(c, settings);
        Fill(c, depth);
        return c;
    }

    /// <summary>
    /// Only a JSON object is applied. Null, arrays and scalars leave the target unchanged, and
    /// fields absent from the JSON keep their values.
    /// </summary>
    public static void Populate(object target, JToken settings)
    {
        if (settings != null && settings.Type == JTokenType.Object)
            using (var reader = settings.CreateReader())
                Serializer.Populate(reader, target);
    }

    public static void Fill(Component c) => Fill(c, 0);

    /// <summary>
    /// Built-in components from UnityEngine namespaces are left as they are. Only this codebase's
    /// components get placeholders.
    /// </summary>
    static void Fill(Component c, int depth)
    {
        if (c.GetType().Namespace?.StartsWith("UnityEngine") == true)
            return;
        foreach (var f in Fields(c.GetType()))
        {
            var value = f.GetValue(c);
            // Unity objects are compared with Unity's == so a destroyed reference counts as unset.
            // Other values are checked for plain null.
            if (value is UnityEngine.Object current ? current == null : value == null)
            {
                // When neither a placeholder nor an empty value fits the field type, the field
                // stays null.
                value = Placeholder(c.transform, f.Name, f.FieldType, depth) ?? Empty(f.FieldType);
                if (value != null)
                    f.SetValue(c, value);
            }
        }
    }

    // What a Unity scene file holds for a serialized field left unset: "", an empty list or array, a default instance; curves linear 0->1.
    static object Empty(Type t)
    {
        if (t == typeof(string))
            return "";
        if (t.IsArray)
            return Array.CreateInstance(t.GetElementType(), 0);
        if (t == typeof(AnimationCurve))
            return new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        // Only [Serializable] classes outside System namespaces qualify, excluding delegates.
        // Either way a parameterless constructor is required, otherwise null comes back.
        bool plain = t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(t);
        return (list || plain) && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
    }

    /// <summary>
    /// Asset types get a fresh named asset that is not attached to any object. Non-GameObject,
    /// non-Component types return null so Empty handles them.
    /// </summary>
    static object Placeholder(Transform parent, string name, Type type, int depth)
    {
        if (type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Material) || type == typeof(AudioClip))
        {
            var asset = type == typeof(Material) ? new Material(Shader.Find("Standard"))
                : type == typeof(Sprite) ? new Sprite() : type == typeof(AudioClip) ? new AudioClip() : (UnityEngine.Object)new Texture2D(1, 1);
            asset.name = name;
            return asset;
        }
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            return null;
        // Abstract or base component types are swapped for a concrete one that can be added:
        // Graphic becomes Image, Renderer becomes MeshRenderer, Collider becomes BoxCollider.
        if (type == typeof(Graphic) || type == typeof(MaskableGraphic))
            type = typeof(Image);
        else if (type == typeof(Renderer))
            type = typeof(MeshRenderer);
        else if (type == typeof(Collider))
            type = typeof(BoxCollider);
        if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
            return null;
        // Stops endless nesting of custom components. A depth-0 component's field adds a component
        // at depth 1, whose field adds one at depth 2, then depth 3. Fields at depth 3 get no
        // custom component, only GameObjects and UnityEngine ones.
        if (depth >= 3 && type != typeof(GameObject) && type.Namespace?.StartsWith("UnityEngine") != true)
            return null;
        // A field whose name contains "prefab" in any case, such as coinPrefab, gets an object
        // under the prefab root instead of a child of the component's object.
        var go = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Prefab(name) : Go(name, parent);
        if (type == typeof(GameObject))
            return go;
        // A fresh object already has its Transform, so a Transform field receives that Transform
        // and no second one is added.
        var c = go.GetComponent(type);
        if (c == null)
            c = Add(go, type, null, depth + 1);
        // Button placeholders also get an Image when the object has none.
        if (c is Button && go.GetComponent<Image>() == null)
            go.AddComponent<Image>();
        return c;
    }

    /// <summary>
    /// Built once and recreated if destroyed. Go leaves it inactive, and DontDestroyOnLoad keeps
    /// the templates parked under it across scene loads.
    /// </summary>
    public static GameObject PrefabRoot
    {
        get
        {
            if (prefabRoot == null)
            {
                prefabRoot = Go("Prefabs");
                UnityEngine.Object.DontDestroyOnLoad(prefabRoot);
            }
            return prefabRoot;
        }
    }

    public static GameObject Prefab(string name) => Go(name, PrefabRoot.transform);

    public static void OnClick(Button button, UnityEngine.Object target, string method, object argument = null) =>
        button.onClick.AddPersistentListener(target, method, argument);

    /// <summary>
    /// Depth-first, parent before children, inactive objects included. It returns the first object
    /// with the name that carries T, or null.
    /// </summary>
    public static T Find<T>(GameObject root, string name) where T : Component
    {
        if (root.name == name && root.GetComponent<T>() is T found && found != null)
            return found;
        for (int i = 0; i < root.transform.childCount; i++)
        {
            var c = Find<T>(root.transform.GetChild(i).gameObject, name);
            if (c != null)
                return c;
        }
        return null;
    }

    // Serialized fields as Unity sees them: public or [SerializeField], not static, readonly or [NonSerialized]; most derived first.
    public static IEnumerable<FieldInfo> Fields(Type type)
    {
        // Tracks names already yielded, so a base-class field with the same name as a derived one
        // is skipped.
        var names = new HashSet<string>();
        for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && names.Add(f.Name))
                    yield return f;
    }

    /// <summary>
    /// Makes Json.NET see exactly the fields Fields returns. Forcing readable and writable lets
    /// private [SerializeField] fields be filled too.
    /// </summary>
    class FieldResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Fields(objectType).Cast<MemberInfo>().ToList();

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }
    }
}
