// Stand-in for the Unity engine, written from what SynoVio calls; a real game uses Unity itself.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Object and GameObject with static lists: one of live GameObjects, searched
    /// by FindObjectOfType, and one of objects awaiting destruction, which DestroyDoomed empties
    /// before removing each of them. HideFlags has only HideAndDontSave here, unlike Unity, whose
    /// enum has several flags.
    /// </summary>
    public enum HideFlags { HideAndDontSave }

#pragma warning disable 660, 661 // == and != treat a destroyed object as null; Equals stays by reference
    public class Object
    {
        private static readonly List<Object> _doomed = new List<Object>();
        private bool _destroyed;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        // Carried out at the end of the current frame (EngineLoop.Step).
        public static void Destroy(Object obj)
        {
            if (obj != null && !_doomed.Contains(obj))
                _doomed.Add(obj);
        }

        // There are no scenes to unload here, so every object already persists.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject obj in GameObject.live)
                foreach (Component component in obj.components)
                    if (type.IsInstanceOfType(component))
                        return component;
            return null;
        }

        internal static void DestroyDoomed()
        {
            Object[] doomed = _doomed.ToArray();
            _doomed.Clear();
            foreach (Object obj in doomed)
                obj.Remove();
        }

        internal virtual void Remove()
        {
            _destroyed = true;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            name = "New Game Object";
            AddComponent(typeof(Transform));
            live.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        // Creates the component through any constructor, private ones too, and calls its Awake at once.
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            MethodInfo awake = FindMessage(componentType, "Awake");
            if (awake != null)
                awake.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
                if (component is T)
                    return (T)component;
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
                if (component is T)
                    found.Add((T)component);
            foreach (Transform child in transform.children)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal override void Remove()
        {
            base.Remove();
            live.Remove(this);
            transform.parent = null;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Remove();
            foreach (Component component in components)
                component.Remove();
        }

        // A message such as Awake or Update, of any access, on whichever class of the hierarchy declares it.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method != null)
                    return method;
            }
            return null;
        }
    }
}
