// Stand-in for Unity's engine (UnityEngine.SceneManagement), written for this project to run the game on plain .NET. Not Unity's code.

namespace UnityEngine.SceneManagement;

public struct Scene
{
    readonly bool mValid;

    internal Scene(bool pValid)
    {
        mValid = pValid;
    }

    public bool IsValid() => mValid;
}

public static class SceneManager
{
    public static AsyncOperation LoadSceneAsync(string pSceneName) => Engine.LoadSceneAsync(pSceneName);
}
