/*
 * Gives each component type T one shared static instance. The constructor records itself, logging
 * an error if one already exists, and Instance builds a GameObject named after T on first demand.
 */
using UnityEngine;

public class Singleton<T> : ZComponentBase
    where T : Singleton<T>
{
    private static T _instance;
    private static bool _isDestroyed = false;

    public Singleton()
    {
        if (_instance != null)
        {
            Debug.LogError("Singleton " + typeof(T) + " duplicated");
        }

        _instance = this as T;
    }

    public static T Instance
    {
        get
        {
            // After any T instance is destroyed, Instance returns null from then on, since nothing
            // here clears the flag.
            if (_isDestroyed)
            {
                return null;
            }

            if (_instance == null)
            {
                var gameObject = new GameObject();
                _instance = gameObject.AddComponent<T>();
                gameObject.name = typeof(T).ToString();
            }

            return _instance;
        }
    }

    protected virtual void OnDestroy()
    {
        _isDestroyed = true;
    }
}
