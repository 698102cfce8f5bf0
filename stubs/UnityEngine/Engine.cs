// Stand-in for Unity's engine (UnityEngine), written for this project to run the game on plain .NET. Not Unity's code.
// Engine is the host's side (not a Unity API): scenes, frames, prefabs and the message/coroutine loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    #region Fields
    static readonly List<GameObject> sObjects = new List<GameObject>();
    static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
    static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
    static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
    static readonly List<Object> sPendingDestroys = new List<Object>();
    static int sSuspend;
    static string sPendingScene;
    static AsyncOperation sPendingOperation;
    internal static int sFrame;
    #endregion

    #region Host API
    public static bool quitRequested { get; internal set; }

    public static IEnumerable<GameObject> sceneObjects
    {
        get
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in sObjects)
            {
                if (!go.mDestroyed && !go.isAsset)
                    list.Add(go);
            }
            return list;
        }
    }

    public static void RegisterScene(string pName, Action pBuild) => sScenes[pName] = pBuild;

    public static void LoadScene(string pName)
    {
        Teardown();
        sSuspend++;
        try
        {
            sScenes[pName]();
        }
        finally
        {
            sSuspend--;
        }
        foreach (GameObject go in sceneObjects)
        {
            if (go.activeInHierarchy)
                SyncObject(go);
        }
    }

    public static void MakePrefab(GameObject pRoot)
    {
        pRoot.mAssetRoot = true;
        Sync(pRoot);
    }

    public static void Focus(bool pFocus) => Broadcast("OnApplicationFocus", pFocus);

    public static void Step()
    {
        sFrame++;
        // Each Step advances time by exactly one sixtieth of a second, so the game runs at a fixed
        // 60 frames per second of game time, whereas Unity measures deltaTime from the real length
        // of each frame.
        Time.sTime += 1.0 / 60.0;
        Time.deltaTime = 1f / 60f;
        foreach (AudioSource src in Live<AudioSource>())
        {
            if (src.isActiveAndEnabled)
                src.Advance(Time.deltaTime);
        }
        bool started = true;
        while (started)
        {
            started = false;
            foreach (MonoBehaviour mb in Live<MonoBehaviour>())
            {
                if (!mb.mStarted && Running(mb))
                {
                    mb.mStarted = true;
                    started = true;
                    Send(mb, "Start");
                }
            }
        }
        SendToStarted("Update");
        RunCoroutines();
        foreach (Animator anim in Live<Animator>())
            anim.Tick(Time.deltaTime);
        SendToStarted("LateUpdate");
        // 2D physics steps once per frame, after LateUpdate and with the same one-sixtieth delta,
        // instead of in Unity's separate fixed-timestep loop, which runs before Update and may run
        // zero or several times in a frame.
        Physics2D.Step();
        ProcessDestroys();
        // A scene requested through LoadSceneAsync is built all at once at the end of the current
        // Step, and only then is its operation marked done, while Unity loads such scenes over
        // later frames.
        if (sPendingScene != null)
        {
            string scene = sPendingScene;
            AsyncOperation op = sPendingOperation;
            sPendingScene = null;
            LoadScene(scene);
            op.isDone = true;
        }
        Input.EndFrame();
    }
    #endregion

    #region Objects
    internal static void Register(GameObject pGo) => sObjects.Add(pGo);

    internal static Component Attach(GameObject pGo, Type pType)
    {
        Component c = (Component)Activator.CreateInstance(pType, true);
        c.mGameObject = pGo;
        pGo.mComponents.Add(c);
        if (c is Transform t)
            pGo.mTransform = t;
        return c;
    }

    internal static List<T> Live<T>() where T : Component
    {
        List<T> list = new List<T>();
        foreach (GameObject go in sObjects)
        {
            if (go.mDestroyed || !go.activeInHierarchy || go.isAsset)
                continue;
            foreach (Component c in go.mComponents)
            {
                if (c is T t)
                    list.Add(t);
            }
        }
        return list;
    }

    static bool Running(MonoBehaviour pMb) => !pMb.mDestroyed && pMb.mEnableSent;

    static void SendToStarted(string pMessage)
    {
        foreach (MonoBehaviour mb in Live<MonoBehaviour>())
        {
            if (mb.mStarted && Running(mb))
                Send(mb, pMessage);
        }
    }

    internal static void Broadcast(string pMessage, object pValue)
    {
        foreach (MonoBehaviour mb in Live<MonoBehaviour>())
        {
            if (!mb.mDestroyed)
                Send(mb, pMessage, pValue);
        }
    }

    static void Collect(GameObject pGo, List<GameObject> pList)
    {
        pList.Add(pGo);
        foreach (Transform child in pGo.mTransform.mChildren)
            Collect(child.mGameObject, pList);
    }
    #endregion

    #region Messages
    internal static void Send(MonoBehaviour pMb, string pName, object pValue = null)
    {
        MethodInfo m = FindMethod(pMb.GetType(), pName);
        if (m == null)
            return;
        try
        {
            m.Invoke(pMb, m.GetParameters().Length == 0 ? null : new object[] { pValue });
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        catch (ArgumentException e)
        {
            Debug.LogException(e);
        }
    }

    static MethodInfo FindMethod(Type pType, string pName)
    {
        if (!sMethods.TryGetValue(pType, out Dictionary<string, MethodInfo> table))
            sMethods[pType] = table = new Dictionary<string, MethodInfo>();
        if (table.TryGetValue(pName, out MethodInfo found))
            return found;
        for (Type t = pType; t != null && found == null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name == pName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                {
                    found = m;
                    break;
                }
            }
        }
        table[pName] = found;
        return found;
    }

    internal static void Sync(GameObject pGo)
    {
        if (sSuspend > 0)
            return;
        List<GameObject> list = new List<GameObject>();
        Collect(pGo, list);
        foreach (GameObject go in list)
            SyncObject(go);
    }

    static void SyncObject(GameObject pGo)
    {
        foreach (Component c in pGo.mComponents.ToArray())
        {
            if (c is MonoBehaviour mb)
                SyncBehaviour(mb);
        }
    }

    internal static void SyncBehaviour(MonoBehaviour pMb)
    {
        if (sSuspend > 0 || pMb.mDestroyed)
            return;
        GameObject go = pMb.mGameObject;
        if (!pMb.mAwoken && go.activeInHierarchy && !go.isAsset)
        {
            pMb.mAwoken = true;
            Send(pMb, "Awake");
        }
        bool on = !pMb.mDestroyed && pMb.enabled && go.activeInHierarchy && !go.isAsset;
        if (on && !pMb.mEnableSent)
        {
            pMb.mEnableSent = true;
            Send(pMb, "OnEnable");
        }
        else if (!on && pMb.mEnableSent)
        {
            pMb.mEnableSent = false;
            Send(pMb, "OnDisable");
        }
        if (!go.activeInHierarchy)
            StopCoroutines(pMb);
    }
    #endregion

    #region Destroy and scenes
    internal static void QueueDestroy(Object pObj) => sPendingDestroys.Add(pObj);

    static void ProcessDestroys()
    {
        List<Object> due = new List<Object>(sPendingDestroys);
        sPendingDestroys.Clear();
        foreach (Object obj in due)
        {
            if (obj.mDestroyed)
                continue;
            if (obj is GameObject go)
            {
                List<GameObject> list = new List<GameObject>();
                Collect(go, list);
                DestroyAll(list, null);
                go.mTransform.Link(null);
            }
            else if (obj is Component c)
            {
                DestroyAll(null, c);
                c.mGameObject.mComponents.Remove(c);
            }
            else
            {
                obj.mDestroyed = true;
            }
        }
    }

    static void DestroyAll(List<GameObject> pObjects, Component pSingle)
    {
        List<Component> comps = new List<Component>();
        if (pSingle != null)
            comps.Add(pSingle);
        else
        {
            foreach (GameObject go in pObjects)
                comps.AddRange(go.mComponents);
        }
        foreach (Component c in comps)
        {
            if (c is MonoBehaviour mb && mb.mEnableSent)
            {
                mb.mEnableSent = false;
                Send(mb, "OnDisable");
            }
        }
        foreach (Component c in comps)
        {
            if (c is MonoBehaviour mb && mb.mAwoken)
                Send(mb, "OnDestroy");
        }
        foreach (Component c in comps)
        {
            c.mDestroyed = true;
            if (c is MonoBehaviour mb)
                StopCoroutines(mb);
        }
        if (pObjects != null)
        {
            foreach (GameObject go in pObjects)
            {
                go.mDestroyed = true;
                sObjects.Remove(go);
            }
        }
    }

    static void Teardown()
    {
        List<GameObject> list = new List<GameObject>(sceneObjects);
        DestroyAll(list, null);
        foreach (GameObject go in list)
        {
            if (go.mTransform.mParent != null && !go.mTransform.mParent.mGameObject.mDestroyed)
                go.mTransform.Link(null);
        }
        Physics2D.Clear();
    }

    internal static AsyncOperation LoadSceneAsync(string pName)
    {
        sPendingScene = pName;
        sPendingOperation = new AsyncOperation();
        return sPendingOperation;
    }
    #endregion

    #region Coroutines
    internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
    {
        Coroutine co = new Coroutine(pOwner, sFrame);
        if (!pOwner.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + pOwner.name + "' is inactive!");
            co.mDone = true;
            return co;
        }
        co.mStack.Push(pRoutine);
        sCoroutines.Add(co);
        Advance(co);
        return co;
    }

    internal static void StopCoroutines(MonoBehaviour pOwner)
    {
        foreach (Coroutine co in sCoroutines.ToArray())
        {
            if (ReferenceEquals(co.mOwner, pOwner))
                Finish(co);
        }
    }

    static void Finish(Coroutine pCo)
    {
        pCo.mDone = true;
        sCoroutines.Remove(pCo);
    }

    static void Advance(Coroutine pCo)
    {
        while (!pCo.mDone)
        {
            IEnumerator top = pCo.mStack.Peek();
            bool moved;
            try
            {
                moved = top.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(pCo);
                return;
            }
            if (!moved)
            {
                pCo.mStack.Pop();
                if (pCo.mStack.Count == 0)
                    Finish(pCo);
                continue;
            }
            object current = top.Current;
            if (current is IEnumerator nested)
            {
                pCo.mStack.Push(nested);
                continue;
            }
            pCo.mWait = current;
            if (current is WaitForSeconds w)
                pCo.mWaitUntil = Time.sTime + w.mSeconds;
            return;
        }
    }

    static void RunCoroutines()
    {
        foreach (Coroutine co in sCoroutines.ToArray())
        {
            if (co.mDone || co.mStartFrame == sFrame)
                continue;
            GameObject go = co.mOwner.mGameObject;
            if (co.mOwner.mDestroyed || !go.activeInHierarchy || go.isAsset)
            {
                Finish(co);
                continue;
            }
            bool ready;
            try
            {
                ready = IsReady(co.mWait, co.mWaitUntil);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(co);
                continue;
            }
            if (ready)
                Advance(co);
        }
    }

    static bool IsReady(object pWait, double pUntil)
    {
        if (pWait is WaitForSeconds)
            return Time.sTime >= pUntil - 1e-6;
        if (pWait is WaitUntil u)
            return u.mPredicate();
        if (pWait is Coroutine c)
            return c.mDone;
        if (pWait is AsyncOperation op)
            return op.isDone;
        return true;
    }
    #endregion

    #region Instantiate
    internal static T Instantiate<T>(T pOriginal, Transform pParent) where T : Object
    {
        GameObject root = pOriginal is GameObject g ? g : ((Component)(Object)pOriginal).mGameObject;
        List<GameObject> originals = new List<GameObject>();
        Collect(root, originals);
        Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
        sSuspend++;
        GameObject copyRoot;
        try
        {
            foreach (GameObject src in originals)
            {
                GameObject dst = new GameObject(src == root ? src.name + "(Clone)" : src.name, true);
                dst.tag = src.tag;
                dst.mActiveSelf = src.mActiveSelf;
                map[src] = dst;
                foreach (Component c in src.mComponents)
                    map[c] = Attach(dst, c.GetType());
            }
            foreach (GameObject src in originals)
            {
                foreach (Component c in src.mComponents)
                    CopyFields(c, map[c], map, 0);
                if (src != root)
                    ((GameObject)map[src]).mTransform.Link((Transform)map[src.mTransform.mParent]);
            }
            copyRoot = (GameObject)map[root];
            copyRoot.mTransform.Link(pParent);
        }
        finally
        {
            sSuspend--;
        }
        Sync(copyRoot);
        return (T)map[pOriginal];
    }

    static void CopyFields(object pSrc, object pDst, Dictionary<Object, Object> pMap, int pDepth)
    {
        foreach (FieldInfo f in Serialization.Fields(pSrc.GetType()))
            f.SetValue(pDst, CopyValue(f.GetValue(pSrc), pMap, pDepth));
    }

    static object CopyValue(object pValue, Dictionary<Object, Object> pMap, int pDepth)
    {
        if (pValue == null)
            return null;
        if (pValue is Object o)
            return pMap.TryGetValue(o, out Object mapped) ? mapped : o;
        Type t = pValue.GetType();
        if (pValue is Array arr)
        {
            Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
            for (int i = 0; i < arr.Length; i++)
                copy.SetValue(CopyValue(arr.GetValue(i), pMap, pDepth), i);
            return copy;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            IList list = (IList)Activator.CreateInstance(t);
            foreach (object item in (IList)pValue)
                list.Add(CopyValue(item, pMap, pDepth));
            return list;
        }
        if (t.IsClass && pDepth < 10 && Serialization.IsSerializableClass(t))
        {
            object copy = Serialization.New(t);
            CopyFields(pValue, copy, pMap, pDepth + 1);
            return copy;
        }
        return pValue;
    }

    sealed class ReferenceComparer : IEqualityComparer<Object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();

        public bool Equals(Object pA, Object pB) => ReferenceEquals(pA, pB);

        public int GetHashCode(Object pObj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(pObj);
    }
    #endregion
}

internal static class Serialization
{
    static readonly Dictionary<Type, List<FieldInfo>> sFields = new Dictionary<Type, List<FieldInfo>>();

    internal static List<FieldInfo> Fields(Type pType)
    {
        if (sFields.TryGetValue(pType, out List<FieldInfo> list))
            return list;
        list = new List<FieldInfo>();
        for (Type t = pType; t != null && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    continue;
                list.Add(f);
            }
        }
        sFields[pType] = list;
        return list;
    }

    internal static object New(Type pType)
    {
        if (pType.IsValueType || pType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            return Activator.CreateInstance(pType, true);
        return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(pType);
    }

    internal static bool IsSerializableClass(Type pType)
    {
        return pType.IsDefined(typeof(SerializableAttribute), false) && pType.Assembly != typeof(object).Assembly
            && !typeof(Delegate).IsAssignableFrom(pType) && !typeof(Object).IsAssignableFrom(pType);
    }
}

public sealed class Coroutine
{
    internal readonly MonoBehaviour mOwner;
    internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
    internal readonly int mStartFrame;
    internal object mWait;
    internal double mWaitUntil;
    internal bool mDone;

    internal Coroutine(MonoBehaviour pOwner, int pFrame)
    {
        mOwner = pOwner;
        mStartFrame = pFrame;
    }
}

public sealed class WaitForSeconds
{
    internal readonly float mSeconds;

    public WaitForSeconds(float pSeconds) => mSeconds = pSeconds;
}

public sealed class WaitUntil
{
    internal readonly Func<bool> mPredicate;

    public WaitUntil(Func<bool> pPredicate) => mPredicate = pPredicate;
}

/// <summary>
/// Only isDone is kept here, whereas Unity's AsyncOperation also reports progress, supports
/// allowSceneActivation and raises a completed event.
/// </summary>
public class AsyncOperation
{
    public bool isDone { get; internal set; }
}
