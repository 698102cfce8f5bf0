// Stand-in for Unity's engine (UnityEngine), written for this project to run the game on plain .NET. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    #region Fields
    static int sNextId;
    readonly int mInstanceId = ++sNextId;
    string mName;
    internal bool mDestroyed;
    #endregion

    #region Public
    public virtual string name { get => mName; set => mName = value; }

    public int GetInstanceID() => mInstanceId;

    /// <summary>
    /// Only the name is returned, whereas Unity also appends the type in parentheses, as in "Player
    /// (UnityEngine.GameObject)".
    /// </summary>
    public override string ToString() => name;

    public override bool Equals(object pOther) => ReferenceEquals(this, pOther) || (pOther == null && mDestroyed);

    public override int GetHashCode() => mInstanceId;

    public static void Destroy(Object pObj) => Engine.QueueDestroy(pObj);

    public static T Instantiate<T>(T pOriginal) where T : Object => Engine.Instantiate(pOriginal, null);

    public static T Instantiate<T>(T pOriginal, Transform pParent) where T : Object => Engine.Instantiate(pOriginal, pParent);

    public static T FindObjectOfType<T>() where T : Object
    {
        foreach (GameObject go in Engine.sceneObjects)
        {
            if (!go.activeInHierarchy)
                continue;
            if (go is T g)
                return g;
            foreach (Component c in go.mComponents)
            {
                if (c is T t)
                    return t;
            }
        }
        return null;
    }
    #endregion

    #region Null semantics
    internal static bool IsNull(Object pObj) => ReferenceEquals(pObj, null) || pObj.mDestroyed;

    public static bool operator ==(Object pA, Object pB)
    {
        bool aNull = IsNull(pA), bNull = IsNull(pB);
        if (aNull || bNull)
            return aNull && bNull;
        return ReferenceEquals(pA, pB);
    }

    public static bool operator !=(Object pA, Object pB) => !(pA == pB);
    #endregion
}

public class ScriptableObject : Object { }

public sealed class GameObject : Object
{
    #region Fields
    internal readonly List<Component> mComponents = new List<Component>();
    internal Transform mTransform;
    internal bool mActiveSelf = true;
    internal bool mAssetRoot;
    string mTag = "Untagged";
    #endregion

    #region Constructors
    public GameObject(string pName) : this(pName, new Type[0]) { }

    public GameObject(string pName, params Type[] pComponents)
    {
        name = pName;
        Engine.Register(this);
        Engine.Attach(this, Array.IndexOf(pComponents, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform));
        foreach (Type t in pComponents)
        {
            if (!typeof(Transform).IsAssignableFrom(t))
                AddComponent(t);
        }
    }

    internal GameObject(string pName, bool pBare)
    {
        name = pName;
        Engine.Register(this);
    }
    #endregion

    #region Properties
    public Transform transform => mTransform;
    public string tag { get => mTag; set => mTag = value; }
    public bool activeSelf => mActiveSelf;
    public bool activeInHierarchy
    {
        get { return mActiveSelf && !mDestroyed && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy); }
    }
    public SceneManagement.Scene scene => new SceneManagement.Scene(!isAsset);
    internal bool isAsset => mAssetRoot || (mTransform.mParent != null && mTransform.mParent.mGameObject.isAsset);
    #endregion

    #region Methods
    public bool CompareTag(string pTag) => mTag == pTag;

    public void SetActive(bool pValue)
    {
        if (mActiveSelf == pValue)
            return;
        mActiveSelf = pValue;
        Engine.Sync(this);
    }

    public T AddComponent<T>() where T : Component
    {
        return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type pType)
    {
        foreach (RequireComponent req in pType.GetCustomAttributes(typeof(RequireComponent), true))
        {
            if (GetComponent(req.mType) == null)
                AddComponent(req.mType);
        }
        Component c = Engine.Attach(this, pType);
        if (c is MonoBehaviour mb)
            Engine.SyncBehaviour(mb);
        return c;
    }

    internal Component GetComponent(Type pType)
    {
        foreach (Component c in mComponents)
        {
            if (pType.IsInstanceOfType(c))
                return c;
        }
        return null;
    }

    public T GetComponent<T>()
    {
        foreach (Component c in mComponents)
        {
            if (c is T t)
                return t;
        }
        return default(T);
    }

    public T[] GetComponents<T>()
    {
        List<T> list = new List<T>();
        foreach (Component c in mComponents)
        {
            if (c is T t)
                list.Add(t);
        }
        return list.ToArray();
    }

    public T[] GetComponentsInChildren<T>(bool pIncludeInactive)
    {
        List<T> list = new List<T>();
        CollectInChildren(list, pIncludeInactive);
        return list.ToArray();
    }

    void CollectInChildren<T>(List<T> pList, bool pIncludeInactive)
    {
        if (!pIncludeInactive && !activeInHierarchy)
            return;
        foreach (Component c in mComponents)
        {
            if (c is T t)
                pList.Add(t);
        }
        foreach (Transform child in mTransform.mChildren)
            child.mGameObject.CollectInChildren(pList, pIncludeInactive);
    }

    /// <summary>
    /// When no component has a method by this name, nothing happens and nothing is logged, whereas
    /// Unity's default SendMessage logs an error saying the message has no receiver.
    /// </summary>
    public void SendMessage(string pMethodName)
    {
        foreach (Component c in mComponents.ToArray())
        {
            if (c is MonoBehaviour mb && !mb.mDestroyed)
                Engine.Send(mb, pMethodName);
        }
    }
    #endregion
}

public class Component : Object
{
    #region Fields
    internal GameObject mGameObject;
    #endregion

    #region Public
    public GameObject gameObject => mGameObject;
    public Transform transform => mGameObject.mTransform;
    public override string name { get => mGameObject.name; set => mGameObject.name = value; }

    public T GetComponent<T>() => mGameObject.GetComponent<T>();

    public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false) => mGameObject.GetComponentsInChildren<T>(pIncludeInactive);
    #endregion
}

public class Behaviour : Component
{
    [SerializeField] bool mEnabled = true;

    public bool enabled
    {
        get { return mEnabled; }
        set
        {
            if (mEnabled == value)
                return;
            mEnabled = value;
            if (this is MonoBehaviour mb)
                Engine.SyncBehaviour(mb);
        }
    }

    public bool isActiveAndEnabled => mEnabled && mGameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool mAwoken;
    internal bool mEnableSent;
    internal bool mStarted;

    public Coroutine StartCoroutine(System.Collections.IEnumerator pRoutine) => Engine.StartCoroutine(this, pRoutine);

    public void StopAllCoroutines() => Engine.StopCoroutines(this);
}
