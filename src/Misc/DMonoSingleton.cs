/*
 * Base for MonoBehaviour singletons, with the same lazy Instance lookup and creation, parenting
 * and release as DMonoPersistSingleton. Unlike that class, it neither marks the object
 * DontDestroyOnLoad nor removes duplicates. Root and RootTransform both come from the fields
 * cached by ValidateComponent.
 */
using UnityEngine;

namespace SynoVio.Misc
{
	public class DMonoSingleton<T> : MonoBehaviour where T : Component
	{
                protected static T _instance = null;

		public static T Instance
		{
                        get
                        {
                                if (_instance == null)
                                {
                                        // When several components of type T exist,
                                        // FindObjectOfType returns one of them and the rest stay
                                        // in place.
                                        _instance = (T)FindObjectOfType(typeof(T));

                                        if (_instance == null)
                                        {
                                                GameObject obj = new GameObject();
                                                obj.hideFlags = HideFlags.HideAndDontSave;
                                                obj.name = typeof(T).ToString();

                                                // The created object holds only T, and T's own Awake
                                                // runs during AddComponent, which EntityMgr relies
                                                // on to build its dictionary.
                                                _instance = obj.AddComponent(typeof(T)) as T;
                                        }
                                }

                                return _instance;
                        }
		}

                /// <summary>
                /// Needs the static instance to exist, so reach it through Instance before calling;
                /// on success the instance's Transform becomes a child of refParent.
                /// </summary>
                protected virtual bool ValidateComponent(Transform refParent)
                {
                        if (DMonoSingleton<T>._instance.gameObject == null)
                        {
                                Debug.LogError(typeof(T).ToString() + "ValidateComponent() gameobject is null");
                                return false;
                        }

                        Transform refTransform = DMonoSingleton<T>._instance.gameObject.GetComponent<Transform>();

                        if (refTransform == null)
                        {
                                Debug.LogError(typeof(T).ToString() + "ValidateComponent() transform is null");
                                return false;
                        }

                        refTransform.parent = refParent;

                        _mainGameObject = DMonoSingleton<T>._instance.gameObject;
                        _mainTransform = refTransform;

                        return true;
                }

                /// <summary>
                /// Clears the cached fields and destroys the instance's GameObject, including any
                /// children parented under it.
                /// </summary>
                protected virtual void ReleaseComponent()
                {
                        if (DMonoSingleton<T>._instance != null)
                        {
                                _mainTransform = null;
                                _mainGameObject = null;

                                if (DMonoSingleton<T>._instance.gameObject != null)
                                {
                                        GameObject.Destroy(DMonoSingleton<T>._instance.gameObject);
                                }

                                Debug.Log(typeof(T).ToString() + " Destroy!");
                        }
                }

                protected GameObject _mainGameObject = null;
                protected Transform _mainTransform = null;

                /// <summary>
                /// Null until ValidateComponent runs, and again after ReleaseComponent.
                /// </summary>
                public GameObject Root
                {
                        get
                        {
                                return _mainGameObject != null ? _mainGameObject : null;
                        }
                }

                public Transform RootTransform
                {
                        get
                        {
                                return _mainTransform != null ? _mainTransform : null;
                        }
                }

                /// <summary>
                /// Throws if ValidateComponent has not cached the object yet.
                /// </summary>
                public void SetHideFlags( HideFlags eFlag )
                {
                        _mainGameObject.hideFlags = eFlag;
                }
	}
}
