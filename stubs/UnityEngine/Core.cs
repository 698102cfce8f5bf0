// Stand-in for Unity's engine (UnityEngine), written for this project to run the game on plain .NET. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine;

#region Attributes
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string pHeader) { }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    internal readonly Type mType;

    public RequireComponent(Type pType) => mType = pType;
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName { get; set; }
    public string menuName { get; set; }
}
#endregion

#region Time and application
public static class Time
{
    internal static double sTime;

    public static float time => (float)sTime;
    /// <summary>
    /// Starts at a fixed 1/60 s and changes only through the internal setter; Unity measures it
    /// from each frame.
    /// </summary>
    public static float deltaTime { get; internal set; } = 1f / 60f;
}

public enum RuntimePlatform
{
    LinuxPlayer,
    Android
}

public enum LogType
{
    Error,
    Log,
    Exception
}

public delegate void LogCallback(string condition, string stackTrace, LogType type);

public static class Application
{
    /// <summary>
    /// The value is dropped; in Unity it sets the frame rate the player aims for.
    /// </summary>
    public static int targetFrameRate { set { } }
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    /// <summary>
    /// Settable and placed in the system temp folder; Unity's is read-only and chosen per platform.
    /// </summary>
    public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dalvilio");
    public static event LogCallback logMessageReceived;

    public static void Quit()
    {
        Debug.Log("Application.Quit");
        Engine.quitRequested = true;
        Engine.Broadcast("OnApplicationQuit", null);
    }

    internal static void RaiseLog(string pCondition, string pStackTrace, LogType pType)
    {
        LogCallback handlers = logMessageReceived;
        if (handlers == null)
            return;
        foreach (LogCallback handler in handlers.GetInvocationList())
        {
            try
            {
                handler(pCondition, pStackTrace, pType);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message + " (in a log handler)");
            }
        }
    }
}

public static class Debug
{
    static bool sRaising;

    public static void Log(object pMessage) => Write(pMessage == null ? "Null" : pMessage.ToString(), "", LogType.Log);

    public static void LogError(object pMessage) => Write(pMessage == null ? "Null" : pMessage.ToString(), "", LogType.Error);

    public static void LogException(Exception pException) => Write(pException.GetType().Name + ": " + pException.Message, pException.StackTrace ?? "", LogType.Exception);

    static void Write(string pCondition, string pStackTrace, LogType pType)
    {
        Console.Out.WriteLine("[" + pType + "] " + pCondition);
        if (sRaising)
            return;
        sRaising = true;
        try
        {
            Application.RaiseLog(pCondition, pStackTrace, pType);
        }
        finally
        {
            sRaising = false;
        }
    }
}

public static class Handheld
{
    public static void Vibrate() => Debug.Log("Handheld.Vibrate");
}

public static class Screen
{
    /// <summary>
    /// A fixed 1080 by 1920 size; Unity reports the real screen or window size.
    /// </summary>
    public static int width => 1080;
    public static int height => 1920;
}

public static class Gizmos
{
    public static Color color { set { } }

    public static void DrawLine(Vector3 pFrom, Vector3 pTo) { }

    public static void DrawCube(Vector3 pCenter, Vector3 pSize) { }

    public static void DrawWireCube(Vector3 pCenter, Vector3 pSize) { }
}
#endregion

#region Input
public enum KeyCode
{
    Escape = 27
}

public struct Touch
{
    public Vector2 position;
}

public static class Input
{
    static bool sMouseDown, sTouchDown;
    static Vector2 sMousePosition, sTouchPosition;
    static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();

    public static Vector3 mousePosition => sMousePosition;
    public static int touchCount => sTouchDown ? 1 : 0;

    public static bool GetMouseButton(int pButton) => pButton == 0 && sMouseDown;

    public static Touch GetTouch(int pIndex)
    {
        return new Touch { position = sTouchPosition };
    }

    public static bool GetKeyDown(KeyCode pKey) => sKeysDown.Contains(pKey);

    public static void SetMouse(bool pDown, Vector2 pScreenPosition)
    {
        sMouseDown = pDown;
        sMousePosition = pScreenPosition;
    }

    public static void SetTouch(bool pDown, Vector2 pScreenPosition)
    {
        sTouchDown = pDown;
        sTouchPosition = pScreenPosition;
    }

    public static void PressKey(KeyCode pKey) => sKeysDown.Add(pKey);

    internal static void EndFrame() => sKeysDown.Clear();
}
#endregion
