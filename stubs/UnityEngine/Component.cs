// Stand-in for the Unity engine, written from what SynoVio calls; a real game uses Unity itself.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    // Position, rotation and scale are kept as they are set, with no parent space.
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = new Quaternion(0, 0, 0, 1);
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if ((object)_parent != null)
                    _parent.children.Remove(this);
                _parent = value;
                if ((object)value != null)
                    value.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            coroutine.Resume();
            return coroutine;
        }
    }

    public sealed class Coroutine
    {
        private static readonly List<Coroutine> _waiting = new List<Coroutine>();
        private readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        private bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        internal void Resume()
        {
            _waiting.Remove(this);
            if (_routine.MoveNext())
                _waiting.Add(this);
            else
                _done = true;
        }

        // Once a frame: a yielded Coroutine waits for its end, anything else resumes now.
        internal static void ResumeWaiting()
        {
            foreach (Coroutine coroutine in _waiting.ToArray())
            {
                Coroutine awaited = coroutine._routine.Current as Coroutine;
                if (coroutine._owner == null)
                    _waiting.Remove(coroutine);
                else if (awaited == null || awaited._done)
                    coroutine.Resume();
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The new() constraint belongs to this stub; Unity's CreateInstance asks only that T be a
        /// ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// The getter returns the stored array and the very materials that were set; Unity's
        /// returns a new array of per-renderer material copies.
        /// </summary>
        public Material[] materials { get; set; } = new Material[0];
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
