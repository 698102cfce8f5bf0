/*
 * Instance finds the T in the scene by FindObjectOfType on first read and caches it; while none
 * exists, or after it is destroyed, each read searches again.
 */
using UnityEngine;

namespace Utilities.Pattern
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<T>();
                }
                return mInstance;
            }
        }
    }

    public class NB_Singleton<T> : MonoSingleton<T> where T : MonoBehaviour
    {
    }
}
