// Stand-in for the in-house framework's Root.DesignPatterns.SingletonPattern<T>: one instance of a
// MonoBehaviour, kept across scene loads. A subclass registers by calling Init() (DataManager does
// so from its own Awake); the first one registered is kept (DontDestroyOnLoad), a later one destroys
// its own GameObject. Instance also finds a live T in the scene when none has registered, so
// SingletonPattern<X>.Instance works for an X that does not derive from this class.
using UnityEngine;

namespace Root.DesignPatterns
{
    public class SingletonPattern<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<T>();
                return instance;
            }
        }

        protected virtual void Init()
        {
            if (instance == null)
                instance = this as T;

            if (instance == this)
                DontDestroyOnLoad(gameObject);
            else
                Destroy(gameObject);
        }
    }
}
