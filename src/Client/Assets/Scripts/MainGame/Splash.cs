/*
 * Waits one second after start, then loads the scene named Main asynchronously from a coroutine.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

namespace DALVILIO
{
    public class Splash : MonoBehaviour
    {
        void Start()
        {
            StartCoroutine(LoadScene());
        }

        IEnumerator LoadScene()
        {
            yield return new WaitForSeconds(1);
            yield return SceneManager.LoadSceneAsync("Main");
        }

    }
}
