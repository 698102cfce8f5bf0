// Stand-in for Unity's engine (UnityEngine.Audio), written for this project to run the game on plain .NET. Not Unity's code.

namespace UnityEngine.Audio
{
    // Only the namespace is used by the game (a `using UnityEngine.Audio;`); this type makes it exist.
    public class AudioMixer : Object { }
}
