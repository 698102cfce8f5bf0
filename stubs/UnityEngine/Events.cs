// Stand-in for Unity's engine (UnityEngine.Events), written for this project to run the game on plain .NET. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();

[Serializable]
public class UnityEvent
{
    readonly List<UnityAction> mListeners = new List<UnityAction>();

    public void AddListener(UnityAction pCall) => mListeners.Add(pCall);

    public void Invoke()
    {
        foreach (UnityAction call in mListeners.ToArray())
            call();
    }
}
