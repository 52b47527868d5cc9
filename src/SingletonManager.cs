/*
 * Provides three singleton forms and a registry of live ones. SingletonManager is created lazily,
 * holds registered ISingleton objects, and supplies Root, a hidden object kept across scene loads
 * that parents created singleton objects. Singleton<T> builds a plain class on first Instance read
 * and runs create and remove hooks. SingletonMonoBehaviour<T> finds or creates its component and
 * throws if a second copy wakes; SingletonMonoObject<T> gives any MonoBehaviour one shared
 * instance without registry or hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs
{
    public class SingletonManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; builds the manager on first read; its default mode is thread-safe.
        /// </summary>
        public static SingletonManager Instance => instance.Value;
        public static Transform Root
        {
            get
            {
                // Comparing with false uses Unity's bool conversion, which is false for destroyed
                // objects as well as null, so a root destroyed since last use is found again or
                // rebuilt.
                if (root == false)
                {
                    // An existing root in the loaded scenes is reused before a new one is made;
                    // FindObjectOfType skips inactive objects.
                    SingletonRoot singletonRoot = (SingletonRoot)UnityEngine.Object.FindObjectOfType(typeof(SingletonRoot));
                    if (singletonRoot == false)
                    {
                        singletonRoot = new GameObject("[Singleton]").AddComponent<SingletonRoot>();
                        // DontSave keeps the root out of saved scenes, and DontDestroyOnLoad keeps
                        // it, with its child singletons, across scene loads.
                        singletonRoot.hideFlags = HideFlags.DontSave;
                        GameObject.DontDestroyOnLoad(singletonRoot.gameObject);
                    }
                    root = singletonRoot.transform;
                }
                return root;
            }
        }
        private static Lazy<SingletonManager> instance = new Lazy<SingletonManager>(() => new SingletonManager());
        private static Transform root;
        /// <summary>
        /// Registering an object already present does nothing.
        /// </summary>
        HashSet<ISingleton> singletons = new HashSet<ISingleton>();
        public void Register(ISingleton singleton)
        {
            singletons.Add(singleton);
        }
        public void Unregister(ISingleton singleton)
        {
            singletons.Remove(singleton);
        }
        class SingletonRoot : MonoBehaviour { }
    }

    public class CanCreateInstanceByEditorAttribute : Attribute { }
    /// <summary>
    /// Plain-class singleton for types with a parameterless constructor; T is the type itself, so
    /// each T has its own static slot.
    /// </summary>
    public class Singleton<T> : ISingleton where T : class, ISingleton, new()
    {
        private static T instance;
        private static bool isInstanceCreated = false;
        public static T Instance
        {
            get
            {
                // A separate flag rather than a null test decides creation; RemoveInstance clears
                // it, so the next read builds a fresh instance.
                if (isInstanceCreated == true)
                {
                    return instance;
                }
                else
                {
                    var newInstance = new T();
                    // The type test lets OnCreateInstance run when T derives from this class; it
                    // runs before registration and before Instance is stored.
                    if(newInstance is Singleton<T> singleton)
                        singleton.OnCreateInstance();
                    SingletonManager.Instance.Register(newInstance);
                    instance = newInstance;
                    isInstanceCreated = true;
                    return instance;
                }

            }
        }
        public static bool HasInstance { get => isInstanceCreated; }
        /// <summary>
        /// Does nothing when no instance exists; otherwise unregisters, runs OnRemoveInstance and
        /// clears the slot.
        /// </summary>
        public static void RemoveInstance()
        {
            if (isInstanceCreated == true)
            {
                SingletonManager.Instance.Unregister(instance);
                if(instance is Singleton<T> singleton)
                    singleton.OnRemoveInstance();
                instance = null;
                isInstanceCreated = false;
            }
        }
        protected virtual void OnCreateInstance() { }
        protected virtual void OnRemoveInstance() { }
    }
    //MonoBehaviour单例
    public class SingletonMonoBehaviour<T> : MonoBehaviour, ISingleton where T : SingletonMonoBehaviour<T>, new()
    {
        /// <summary>
        /// Each T gets its own slot because statics belong to each closed generic type.
        /// </summary>
        private static T instance;
        public static T Instance
        {
            get
            {
                // Unity's bool test treats a destroyed component as missing, so it is replaced by
                // a scene search and then a new object.
                if (instance)
                {
                    return instance;
                }
                T targetInHierarchy = (T)FindObjectOfType(typeof(T));
                if (targetInHierarchy)
                {
                    instance = targetInHierarchy;
                    return instance;
                }
                GameObject target = new GameObject(typeof(T).Name + " [Singleton]");
                // AddComponent runs Awake at once on this active new object, which already stores
                // the instance; the object is then moved under Root.
                instance = target.AddComponent<T>();
                target.transform.SetParent(SingletonManager.Root, true);
                return instance;
            }

        }
        public static bool HasInstance { get => instance!=null; }
        public static void RemoveInstance()
        {
            if (instance!=null)
            {
                SingletonManager.Instance.Unregister(instance);
                instance.OnRemoveInstance();
                Destroy(instance.gameObject);
                instance = null;
            }
        }
        /// <summary>
        /// The first component to wake claims the slot; a different second one throws, so only one
        /// may exist at a time. A component found by Instance before its Awake sees instance ==
        /// this and passes.
        /// </summary>
        protected void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                throw new Exception("有重复实例被创建-"+GetType().Name);
            }
            OnCreateInstance();
        }
        protected virtual void OnCreateInstance() { }
        /// <summary>
        /// Only the stored instance runs removal; the field is not cleared here, but Unity's null
        /// test on the destroyed object makes Instance search again.
        /// </summary>
        protected void OnDestroy()
        {
            if (instance!=this)
            {
                return;
            }
            SingletonManager.Instance.Unregister(instance);
            OnRemoveInstance();
        }
        protected virtual void OnRemoveInstance() { }
    }
    //mono物体的静态类
    public struct SingletonMonoObject<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Unlike SingletonMonoBehaviour this works for any MonoBehaviour, with no registry, hooks
        /// or duplicate check.
        /// </summary>
        private static T instance;
        public static T Instance
        {
            get
            {
                if (instance)
                {
                    return instance;
                }
                T targetInHierarchy = UnityEngine.Object.FindObjectOfType<T>();
                if (targetInHierarchy)
                {
                    instance = targetInHierarchy;
                    return instance;
                }
                GameObject target = new GameObject(typeof(T).FullName + " [Singleton]");
                // Parented to Root before the component is added, so its Awake already sees the
                // final parent.
                target.transform.SetParent(SingletonManager.Root, true);
                instance = target.AddComponent<T>();
                return instance;
            }

        }
        public static bool HasInstance { get => instance != null; }
        public static void RemoveInstance()
        {
            if (instance != null)
            {
                // Destroys the whole GameObject, so any other components on it go too.
                GameObject.Destroy(instance.gameObject);
                instance = null;
            }
        }
    }

}
