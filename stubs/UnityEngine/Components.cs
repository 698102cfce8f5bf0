// Stand-in for Unity's engine (UnityEngine), written for this project to run the game on plain .NET. Not Unity's code.
// No sound and no graphics here: these components only keep the state the game reads back.
using System;
using System.Collections.Generic;

namespace UnityEngine;

#region Audio
public class AudioClip : Object
{
    public int frequency = 44100;
    public int samples;

    public float length => frequency == 0 ? 0f : (float)samples / frequency;
}

public class AudioSource : Behaviour
{
    [SerializeField] AudioClip mClip;
    [SerializeField] bool mLoop;
    [SerializeField] float mVolume = 1f;
    [SerializeField] bool mMute;
    double mTime;
    bool mPlaying;

    public AudioClip clip { get => mClip; set => mClip = value; }
    public bool loop { set => mLoop = value; }
    public float volume { get => mVolume; set => mVolume = Mathf.Clamp01(value); }
    public bool mute { get => mMute; set => mMute = value; }
    public bool isPlaying => mPlaying;
    public float time => (float)mTime;

    public int timeSamples
    {
        get { return mClip == null ? 0 : (int)(mTime * mClip.frequency); }
        set { mTime = mClip == null || mClip.frequency == 0 ? 0.0 : (double)value / mClip.frequency; }
    }

    public void Play() => mPlaying = mClip != null;

    public void Pause() => mPlaying = false;

    public void Stop()
    {
        mPlaying = false;
        mTime = 0.0;
    }

    /// <summary>
    /// Does nothing; Unity's PlayOneShot plays the clip once on top of whatever the source plays.
    /// </summary>
    public void PlayOneShot(AudioClip pClip) { }

    internal void Advance(float pDeltaTime)
    {
        if (!mPlaying || mClip == null)
            return;
        mTime += pDeltaTime;
        double length = mClip.length;
        if (mTime < length)
            return;
        if (mLoop && length > 0.0)
            mTime %= length;
        else
            Stop();
    }
}
#endregion

#region Rendering
public class Sprite : Object { }

public class Material : Object
{
    public Material(string pName) => name = pName;

    public void SetColor(string pName, Color pColor) { }
}

public class SpriteRenderer : Component
{
    [SerializeField] Color mColor = Color.white;

    public Color color { get => mColor; set => mColor = value; }
}

public class CanvasGroup : Component
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] bool mInteractable = true;

    public float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
    public bool interactable { get => mInteractable; set => mInteractable = value; }
}

public class Camera : Behaviour
{
    [SerializeField] float mOrthographicSize = 5f;

    /// <summary>
    /// Treats the camera as orthographic and unrotated on the fixed Screen size; Unity's also
    /// handles perspective and rotation.
    /// </summary>
    public Ray ScreenPointToRay(Vector3 pScreenPos)
    {
        Vector3 pos = transform.position;
        float w = Screen.width, h = Screen.height;
        float x = pos.x + (pScreenPos.x / w * 2f - 1f) * mOrthographicSize * w / h;
        float y = pos.y + (pScreenPos.y / h * 2f - 1f) * mOrthographicSize;
        return new Ray(new Vector3(x, y, pos.z));
    }
}

public class Grid : Component
{
    [SerializeField] Vector3 mCellSize = new Vector3(1f, 1f, 0f);

    public Vector3 cellSize => mCellSize;
}
#endregion

#region Animator
public class Animator : Behaviour
{
    public static float stateLength = 0.5f;
    readonly Dictionary<string, int> mIntegers = new Dictionary<string, int>();
    bool mPlaying;
    float mClock;

    /// <summary>
    /// A changed value counts as a new state: OnStart is sent now and OnFinished after stateLength
    /// of Tick; Unity sends such messages only from animation events on clips.
    /// </summary>
    public void SetInteger(string pName, int pValue)
    {
        mIntegers.TryGetValue(pName, out int old);
        if (old == pValue)
            return;
        mIntegers[pName] = pValue;
        if (!isActiveAndEnabled)
            return;
        mPlaying = true;
        mClock = 0f;
        gameObject.SendMessage("OnStart");
    }

    public void Rebind()
    {
        mPlaying = false;
        mIntegers.Clear();
    }

    internal void Tick(float pDeltaTime)
    {
        if (!mPlaying || !enabled)
            return;
        mClock += pDeltaTime;
        if (mClock < stateLength - 1e-5f)
            return;
        mPlaying = false;
        gameObject.SendMessage("OnFinished");
    }
}
#endregion
