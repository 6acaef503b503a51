/*
 * General helpers: opening a URL and quitting through Application, an in-place list shuffle, and
 * three MonoBehaviour base classes. GameModuleInstance keeps a static per-type list of components
 * that are looked up by a name fragment. Singleton caches the scene's component of its type and
 * finds it on demand. CreatedSingleton does the same but creates a GameObject for it when none
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class ZalvovexUtils
{
    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public static void Quit()
    {
        Application.Quit();
    }

    public static void ShuffleList<T>(List<T> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Each position i swaps with a random index from i to Count - 1, since Range's int
            // form excludes the max; an empty list is left untouched.
            int rnd = UnityEngine.Random.Range(i, items.Count);
            T temp = items[rnd];
            items[rnd] = items[i];
            items[i] = temp;
        }
    }

    public class GameModuleInstance<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        private const string namePostfixPatter = "-gs:[0-9a-z-]*";
        private const string gameSessionPrefix = "-gs:";

        private static Regex regex = new Regex(namePostfixPatter, RegexOptions.IgnoreCase);

        /// <summary>
        /// Static in a generic class, so each T has its own list.
        /// </summary>
        protected static List<T> singletonInstances = new List<T>();

        protected virtual void Awake()
        {
            AddCurrentObject();
        }

        protected virtual void OnDestroy()
        {
            RemoveCurrentObject();
        }

        public static T GetInstance(string callerGameObjectName)
        {
            // Exactly one colon is required. "Board-gs:1a2b" yields "1a2b" to search for, while a
            // name with no colon or with two colons returns null.
            string[] splitted = callerGameObjectName.Split(':');

            if(splitted.Length != 2)
            {
                return null;
            }

            return FindObjectByPostfix(splitted[1]);
        }

        public static T GetInstance(Guid gameSessionId)
        {
            return FindObjectByPostfix(gameSessionId.ToString());
        }

        private void AddCurrentObject()
        {
            // Names must be unique: a second object with an existing name is logged and not
            // registered.
            if (singletonInstances.Any(m => m.gameObject != null && m.gameObject.name.Equals(this.gameObject.name)) == false)
            {
                T t = gameObject.GetComponent<T>();

                if (t != null)
                {
                    singletonInstances.Add(t);
                }
            }
            else
            {
                Debug.LogError("Cant add instance to list: " + gameObject.name);
            }
        }

        private void RemoveCurrentObject()
        {
            // Only this object's own entry goes; a rejected duplicate of the same name has none.
            T t = gameObject.GetComponent<T>();

            if (t != null)
            {
                singletonInstances.Remove(t);
            }
        }

        private static T FindObjectByPostfix(string postfix)
        {
            // Returns the first entry that either has no live GameObject or has a name containing
            // the postfix anywhere.
            return singletonInstances.FirstOrDefault(m => m.gameObject == null || m.gameObject.name.Contains(postfix));
        }
    }

    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T singletonInstance;

        public static T Instance
        {
            get
            {
                // Unity's null check also treats a destroyed component as null, which triggers a
                // fresh scene search.
                if (singletonInstance == null)
                {
                    UpdateInstance();
                }
                return singletonInstance;
            }
        }

        public static void UpdateInstance()
        {
            singletonInstance = FindObjectOfType(typeof(T)) as T;
        }

        /// <summary>
        /// This class's Awake and OnDestroy clear the cache, so the next Instance read searches the
        /// scene again.
        /// </summary>
        private void Awake()
        {
            singletonInstance = null;
        }

        private void OnDestroy()
        {
            singletonInstance = null;
        }

        public static void SetInstance(T inst)
        {
            singletonInstance = inst;
        }
    }

    public class CreatedSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T singletonInstance;

        public static T Instance
        {
            get
            {
                if (singletonInstance == null)
                {
                    UpdateInstance();
                }
                return singletonInstance;
            }
        }

        public static void UpdateInstance()
        {
            singletonInstance = FindObjectOfType(typeof(T)) as T;

            // When no object of type T exists, one named after the type is created.
            if (singletonInstance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                singletonInstance = go.AddComponent<T>();
            }
        }
    }
}
