using UnityEngine;

namespace Cydalor.Core
{
    /// <summary>
    /// One live instance of T. Main makes it on first use; an instance placed in a scene adopts itself when it wakes.
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        private static T instance;

        public static T Main
        {
            get
            {
                // A destroyed instance compares equal to null, so a new one is made.
                if (instance == null)
                {
                    Create();
                }
                return instance;
            }
        }

        public static void Create()
        {
            if (instance != null)
            {
                return;
            }

            GameObject go = new GameObject(typeof(T).Name);
            DontDestroyOnLoad(go);

            // Set here as well: a subclass may hide Awake with its own.
            instance = go.AddComponent<T>();
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = (T)this;
            }
        }
    }
}
