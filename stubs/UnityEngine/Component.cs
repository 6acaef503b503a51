// Stand-in for Unity's UnityEngine.Component (a part of a GameObject).
namespace UnityEngine
{
    public class Component : Object
    {
        [System.NonSerialized] internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
    }
}
