// Stand-in for Unity's engine (UnityEngine), written for this project to run the game on plain .NET. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    #region Fields
    [SerializeField] Vector3 mLocalPosition;
    [SerializeField] Quaternion mLocalRotation = Quaternion.identity;
    [SerializeField] Vector3 mLocalScale = Vector3.one;
    internal Transform mParent;
    internal readonly List<Transform> mChildren = new List<Transform>();
    #endregion

    #region Local and world values
    public Vector3 localPosition { set => mLocalPosition = value; }
    public Quaternion localRotation { set => mLocalRotation = value; }
    public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }

    public Vector3 position
    {
        get { return mParent == null ? mLocalPosition : mParent.position + mParent.rotation * Vector3.Scale(mParent.lossyScale, mLocalPosition); }
        set
        {
            if (mParent == null)
            {
                mLocalPosition = value;
                return;
            }
            Vector3 v = Quaternion.Inverse(mParent.rotation) * (value - mParent.position);
            Vector3 s = mParent.lossyScale;
            mLocalPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
    }

    public Quaternion rotation
    {
        get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
        set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
    }

    public Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);
    public Vector3 right => rotation * Vector3.right;

    public void Rotate(Vector3 pEulers) => mLocalRotation = mLocalRotation * Quaternion.Euler(pEulers.x, pEulers.y, pEulers.z);

    static float Div(float pA, float pB) => pB == 0f ? 0f : pA / pB;
    #endregion

    #region Hierarchy
    public Transform parent => mParent;

    public void SetParent(Transform pParent, bool pWorldPositionStays)
    {
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        Link(pParent);
        if (pWorldPositionStays)
        {
            position = pos;
            rotation = rot;
            Vector3 ps = mParent == null ? Vector3.one : mParent.lossyScale;
            mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }
        Engine.Sync(mGameObject);
    }

    internal void Link(Transform pParent)
    {
        if (mParent != null)
            mParent.mChildren.Remove(this);
        mParent = pParent;
        if (pParent != null)
            pParent.mChildren.Add(this);
    }

    /// <summary>
    /// A root Transform always reports index 0 and ignores SetSiblingIndex in this stub, while
    /// Unity orders root objects within their scene.
    /// </summary>
    public int GetSiblingIndex() => mParent == null ? 0 : mParent.mChildren.IndexOf(this);

    public void SetSiblingIndex(int pIndex)
    {
        if (mParent == null)
            return;
        List<Transform> list = mParent.mChildren;
        list.Remove(this);
        list.Insert(Mathf.Clamp(pIndex, 0, list.Count), this);
    }

    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    #endregion
}

public class RectTransform : Transform { }
