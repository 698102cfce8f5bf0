// Stand-in for Unity's engine (UnityEngine), written for this project to run the game on plain .NET. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine;

#region Colliders
public class Collider2D : Behaviour
{
    internal Vector2 worldCenter => transform.position;
}

public class CircleCollider2D : Collider2D
{
    [SerializeField] float mRadius = 0.5f;

    public float radius { set => mRadius = value; }

    internal float worldRadius
    {
        get
        {
            Vector3 s = transform.lossyScale;
            return mRadius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }
}

public class BoxCollider2D : Collider2D
{
    [SerializeField] Vector2 mSize = Vector2.one;

    public Vector2 size { set => mSize = value; }

    internal Vector2 halfExtents
    {
        get
        {
            Vector3 s = transform.lossyScale;
            return new Vector2(Math.Abs(mSize.x * s.x) * 0.5f, Math.Abs(mSize.y * s.y) * 0.5f);
        }
    }

    internal Vector2 axisX
    {
        get
        {
            Vector3 r = transform.right;
            float m = new Vector2(r.x, r.y).magnitude;
            return m < 1e-6f ? new Vector2(1f, 0f) : new Vector2(r.x / m, r.y / m);
        }
    }
}

#endregion

#region Trigger contacts
internal static class Physics2D
{
    static HashSet<(Collider2D, Collider2D)> sContacts = new HashSet<(Collider2D, Collider2D)>();

    internal static void Clear() => sContacts.Clear();

    /// <summary>
    /// Any two enabled colliders on different GameObjects that overlap get OnTriggerEnter2D once,
    /// when the overlap begins, with no check for isTrigger, a Rigidbody2D or layers, and no stay
    /// or exit message; Unity sends trigger messages only when one collider is a trigger and a
    /// Rigidbody2D takes part.
    /// </summary>
    internal static void Step()
    {
        List<Collider2D> colliders = Engine.Live<Collider2D>();
        colliders.RemoveAll(c => !c.enabled);
        HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
        List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                if (ReferenceEquals(a.gameObject, b.gameObject) || !Overlap(a, b))
                    continue;
                now.Add((a, b));
                if (!sContacts.Contains((a, b)))
                    entered.Add((a, b));
            }
        }
        sContacts = now;
        foreach ((Collider2D a, Collider2D b) in entered)
        {
            Notify(a, b);
            Notify(b, a);
        }
    }

    static void Notify(Collider2D pSelf, Collider2D pOther)
    {
        if (pSelf.mDestroyed || !pSelf.gameObject.activeInHierarchy)
            return;
        foreach (Component c in pSelf.gameObject.mComponents.ToArray())
        {
            if (c is MonoBehaviour mb && !mb.mDestroyed)
                Engine.Send(mb, "OnTriggerEnter2D", pOther);
        }
    }

    static bool Overlap(Collider2D pA, Collider2D pB)
    {
        if (pA is CircleCollider2D ca)
        {
            if (pB is CircleCollider2D cb)
                return (ca.worldCenter - cb.worldCenter).magnitude < ca.worldRadius + cb.worldRadius;
            return CircleBox(ca, (BoxCollider2D)pB);
        }
        if (pB is CircleCollider2D c)
            return CircleBox(c, (BoxCollider2D)pA);
        return BoxBox((BoxCollider2D)pA, (BoxCollider2D)pB);
    }

    static bool CircleBox(CircleCollider2D pCircle, BoxCollider2D pBox)
    {
        Vector2 d = pCircle.worldCenter - pBox.worldCenter;
        Vector2 ax = pBox.axisX, ay = new Vector2(-ax.y, ax.x), h = pBox.halfExtents;
        float lx = Mathf.Clamp(Dot(d, ax), -h.x, h.x), ly = Mathf.Clamp(Dot(d, ay), -h.y, h.y);
        Vector2 closest = ax * lx + ay * ly;
        return (d - closest).magnitude < pCircle.worldRadius;
    }

    static bool BoxBox(BoxCollider2D pA, BoxCollider2D pB)
    {
        Vector2 d = pB.worldCenter - pA.worldCenter;
        Vector2 ax = pA.axisX, bx = pB.axisX, ha = pA.halfExtents, hb = pB.halfExtents;
        Vector2[] axes = { ax, new Vector2(-ax.y, ax.x), bx, new Vector2(-bx.y, bx.x) };
        foreach (Vector2 n in axes)
        {
            float ra = ha.x * Math.Abs(Dot(axes[0], n)) + ha.y * Math.Abs(Dot(axes[1], n));
            float rb = hb.x * Math.Abs(Dot(axes[2], n)) + hb.y * Math.Abs(Dot(axes[3], n));
            if (Math.Abs(Dot(d, n)) >= ra + rb)
                return false;
        }
        return true;
    }

    static float Dot(Vector2 pA, Vector2 pB) => pA.x * pB.x + pA.y * pB.y;
}
#endregion
