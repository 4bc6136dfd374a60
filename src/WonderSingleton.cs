/*
 * Gives each subclass one static instance, registered in Awake; later copies destroy their
 * GameObject, and the slot is cleared when the registered instance is destroyed. GameSingleton
 * instances are also kept across scene loads.
 */
using UnityEngine;

public abstract class WonderSingleton<T> : MonoBehaviour where T : WonderSingleton<T>
{
    public static bool AccessDesired;

    public static T Instance
    {
        get
        {
            return _i;
        }
    }

    [SerializeField] private SingletonType singletonType;

    private static T _i;

    private void Awake()
    {
        if (_i != null && _i != this)
        {
            Destroy(gameObject);
            return;
        }

        _i = this as T;

        switch (singletonType)
        {
            case SingletonType.GameSingleton:
                {
                    DontDestroyOnLoad(gameObject);
                    break;
                }
        }

        // AwakeSingleton runs only for the instance that registered, so subclasses put their setup
        // there.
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
}
