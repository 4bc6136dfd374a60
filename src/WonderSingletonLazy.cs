/*
 * Provides a singleton that the Instance getter creates on first access. It instantiates a prefab
 * loaded from Resources under "Singletons/" plus the type name, or else adds the component to a
 * new empty GameObject. Awake registers the first instance or destroys duplicates, and after
 * OnApplicationQuit the getter logs an error and returns null instead of building a new object.
 */
using UnityEngine;

public abstract class WonderSingletonLazy<T> : MonoBehaviour where T : WonderSingletonLazy<T>
{
    public static T Instance
    {
        get
        {
            // A quitting instance is never handed out or replaced, so access from other objects'
            // teardown doesn't spawn a fresh singleton.
            if(_i != null && _i.applicationQuitting)
            {
                Debug.LogError(typeof(T) + " was accessed during application quit");
                return null;
            }

            if(_i != null)
            {
                return _i;
            }
            // For a type AudioHub the path is "Singletons/AudioHub"; typeof(T) prints the full
            // name, so a namespaced type includes its namespace.
            string instantiationPath = singletonPath + typeof(T); // For Singletons instantiate from Resources/Singletons/"CLASSNAME" path, this is where our prefabs are
            T singletonTemplate = Resources.Load<T>(instantiationPath);

            if (singletonTemplate != null)
            {
                T instance = Instantiate(singletonTemplate);
                // Awake usually registers the instance during Instantiate already; assigning here
                // keeps _i set even when the prefab was inactive and Awake has not run.
                _i = instance;
                return instance;
            }
            else
            {
                T instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                _i = instance;
                return instance;
            }
        }
    }

    private static T _i;
    private static string singletonPath = "Singletons/";

    protected bool applicationQuitting = false;

    /// <summary>
    /// Defaults to GameSingleton, so lazily created instances persist across scene loads unless a
    /// prefab says otherwise.
    /// </summary>
    [SerializeField] private SingletonType singletonType = SingletonType.GameSingleton;

    private void Awake()
    {
        if(_i == this)
        {
            return;
        }

        if (_i != null && _i != this)
        {
            // A duplicate goes without running any setup.
            Destroy(gameObject);
            return;
        }
        else
        {
            _i = this as T;

            switch (singletonType)
            {
                case SingletonType.GameSingleton:
                    {
                        DontDestroyOnLoad(gameObject);
                        break;
                    }
            }
        }

        AwakeSingleton();
    }

    protected virtual void AwakeSingleton()
    {

    }

    protected virtual void OnDestroy()
    {
        if(_i == this)
        {
            _i = null;
        }
    }

    protected virtual void OnApplicationQuit()
    {
        applicationQuitting = true;
    }
}
