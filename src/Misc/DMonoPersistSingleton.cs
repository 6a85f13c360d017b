/*
 * Base for MonoBehaviour singletons that survive scene loads. Instance finds an existing component
 * of type T or builds a hidden GameObject holding one. Awake marks the object DontDestroyOnLoad
 * and destroys any later duplicate. ValidateComponent parents the instance under a given Transform
 * and caches its object and Transform, and ReleaseComponent clears that cache and destroys the
 * object.
 */
using UnityEngine;

namespace SynoVio.Misc
{
        public class DMonoPersistSingleton<T> : MonoBehaviour where T : Component
	{        
                /// <summary>
                /// Shared by every subclass instance of the same T; each closed type T has its own
                /// static field.
                /// </summary>
                protected static T _instance = null;

		public static T Instance
		{
                        get
                        {
                                // Unity's null test is also true for a destroyed object, so once
                                // ReleaseComponent's destroy has happened, the next access
                                // searches or builds again.
                                if (_instance == null)
                                {
                                        _instance = (T)FindObjectOfType(typeof(T));

                                        if (_instance == null)
                                        {
                                                GameObject obj = new GameObject();
                                                // HideAndDontSave keeps the created object out of
                                                // the Hierarchy window and out of saved scenes.
                                                obj.hideFlags = HideFlags.HideAndDontSave;
                                                obj.name = typeof(T).ToString();

                                                _instance = obj.AddComponent(typeof(T)) as T;
                                        }
                                }

                                return _instance;
                        }
		}

                /// <summary>
                /// Works on the static instance, not on this, so Instance must have been reached
                /// first, as EventMgr.Initialize is reached. A null refParent leaves the object at
                /// the scene root.
                /// </summary>
                protected virtual bool ValidateComponent(Transform refParent)
                {
                        if (DMonoPersistSingleton<T>._instance.gameObject == null)
                        {
                                Debug.LogError(typeof(T).ToString() + "ValidateComponent() gameobject is null");
                                return false;
                        }

                        Transform refTransform = DMonoPersistSingleton<T>._instance.gameObject.GetComponent<Transform>();

                        if (refTransform == null)
                        {
                                Debug.LogError(typeof(T).ToString() + "ValidateComponent() transform is null");
                                return false;
                        }

                        refTransform.parent = refParent;

                        // Root reads the instance directly, but RootTransform and SetHideFlags
                        // rely on these cached fields and so need this call first.
                        _mainGameObject = DMonoPersistSingleton<T>._instance.gameObject;
                        _mainTransform = refTransform;

                        return true;
                }

                protected virtual void ReleaseComponent()
                {
                        if (DMonoPersistSingleton<T>._instance != null)
                        {
                                _mainTransform = null;
                                _mainGameObject = null;

                                if (DMonoPersistSingleton<T>._instance.gameObject != null)
                                {
                                        GameObject.Destroy(DMonoPersistSingleton<T>._instance.gameObject);
                                }

                                Debug.Log(typeof(T).ToString() + " Destroy!");
                        }
                }
                
                protected GameObject _mainGameObject = null;
                protected Transform _mainTransform = null;

                public GameObject Root
                {
                        get
                        {
                                return (DMonoPersistSingleton<T>._instance.gameObject != null) ? DMonoPersistSingleton<T>._instance.gameObject : null;
                        }
                }

                public Transform RootTransform
                {
                        get
                        {
                                return _mainTransform != null ? _mainTransform : null;
                        }
                }

                // 해당 컴포넌트가 처음 생성될 때 호출된다. 싱귿톤 인스턴스 생성
                public virtual void Awake()
                {
                        DontDestroyOnLoad( gameObject );

                        // The first component to wake becomes the instance; any other destroys its
                        // whole GameObject, after DontDestroyOnLoad was already applied to it.
                        if (DMonoPersistSingleton<T>._instance == null)
                                DMonoPersistSingleton<T>._instance = this as T;  
                        else if (DMonoPersistSingleton<T>._instance != this)
                                // 한개 이상의 싱글턴 객체가 없게 처리
                                Destroy(gameObject); 
                }

		/// <summary>
		/// Needs ValidateComponent to have cached the object first.
		/// </summary>
		public void SetHideFlags( HideFlags eFlag )
		{
                        _mainGameObject.hideFlags = eFlag;
		}
	}
}
