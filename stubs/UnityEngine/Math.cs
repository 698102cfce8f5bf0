// Stand-in for Unity's engine (UnityEngine), written for this project to run the game on plain .NET. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine;

#region Vectors
[Serializable]
public struct Vector2
{
    public float x, y;

    public Vector2(float pX, float pY)
    {
        x = pX;
        y = pY;
    }

    public static Vector2 zero => new Vector2(0f, 0f);
    public static Vector2 one => new Vector2(1f, 1f);
    public float magnitude => (float)Math.Sqrt(x * x + y * y);

    public static Vector2 operator +(Vector2 pA, Vector2 pB) => new Vector2(pA.x + pB.x, pA.y + pB.y);
    public static Vector2 operator -(Vector2 pA, Vector2 pB) => new Vector2(pA.x - pB.x, pA.y - pB.y);
    public static Vector2 operator *(Vector2 pA, float pD) => new Vector2(pA.x * pD, pA.y * pD);
    public static Vector2 operator /(Vector2 pA, float pD) => new Vector2(pA.x / pD, pA.y / pD);
    public static implicit operator Vector3(Vector2 pV) => new Vector3(pV.x, pV.y, 0f);
    public static implicit operator Vector2(Vector3 pV) => new Vector2(pV.x, pV.y);
    public override string ToString() => string.Format("({0:F2}, {1:F2})", x, y);
}

[Serializable]
public struct Vector3
{
    public float x, y, z;

    public Vector3(float pX, float pY, float pZ)
    {
        x = pX;
        y = pY;
        z = pZ;
    }

    public Vector3(float pX, float pY) : this(pX, pY, 0f) { }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public static Vector3 forward => new Vector3(0f, 0f, 1f);
    public static Vector3 right => new Vector3(1f, 0f, 0f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

    public static Vector3 Lerp(Vector3 pA, Vector3 pB, float pT)
    {
        pT = Mathf.Clamp01(pT);
        return new Vector3(pA.x + (pB.x - pA.x) * pT, pA.y + (pB.y - pA.y) * pT, pA.z + (pB.z - pA.z) * pT);
    }

    public static float Dot(Vector3 pA, Vector3 pB) => pA.x * pB.x + pA.y * pB.y + pA.z * pB.z;

    public static Vector3 Scale(Vector3 pA, Vector3 pB) => new Vector3(pA.x * pB.x, pA.y * pB.y, pA.z * pB.z);

    public static float Angle(Vector3 pFrom, Vector3 pTo)
    {
        double d = Math.Sqrt((double)Dot(pFrom, pFrom) * Dot(pTo, pTo));
        if (d < 1e-15)
            return 0f;
        return (float)(Math.Acos(Math.Clamp(Dot(pFrom, pTo) / d, -1.0, 1.0)) * 180.0 / Math.PI);
    }

    // The angle from pFrom to pTo, negative when the turn is clockwise seen along pAxis.
    public static float SignedAngle(Vector3 pFrom, Vector3 pTo, Vector3 pAxis)
    {
        Vector3 cross = new Vector3(pFrom.y * pTo.z - pFrom.z * pTo.y, pFrom.z * pTo.x - pFrom.x * pTo.z, pFrom.x * pTo.y - pFrom.y * pTo.x);
        return Dot(pAxis, cross) < 0f ? -Angle(pFrom, pTo) : Angle(pFrom, pTo);
    }

    public static Vector3 operator +(Vector3 pA, Vector3 pB) => new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z);
    public static Vector3 operator -(Vector3 pA, Vector3 pB) => new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z);
    public static Vector3 operator *(Vector3 pA, float pD) => new Vector3(pA.x * pD, pA.y * pD, pA.z * pD);
    public static bool operator ==(Vector3 pA, Vector3 pB) { Vector3 d = pA - pB; return Dot(d, d) < 9.99999944E-11f; }
    public static bool operator !=(Vector3 pA, Vector3 pB) => !(pA == pB);
    public override bool Equals(object pOther) => pOther is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

[Serializable]
public struct Vector3Int : IEquatable<Vector3Int>
{
    public int x, y, z;

    public Vector3Int(int pX, int pY, int pZ)
    {
        x = pX;
        y = pY;
        z = pZ;
    }

    public static implicit operator Vector3(Vector3Int pV) => new Vector3(pV.x, pV.y, pV.z);
    public bool Equals(Vector3Int pOther) => x == pOther.x && y == pOther.y && z == pOther.z;
    public override bool Equals(object pOther) => pOther is Vector3Int v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format("({0}, {1}, {2})", x, y, z);
}

#endregion

#region Rotation
[Serializable]
public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float pX, float pY, float pZ, float pW)
    {
        x = pX;
        y = pY;
        z = pZ;
        w = pW;
    }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    public static Quaternion AngleAxis(float pAngle, Vector3 pAxis)
    {
        float m = pAxis.magnitude;
        if (m < 1e-6f)
            return identity;
        double half = pAngle * Math.PI / 360.0;
        float s = (float)Math.Sin(half) / m;
        return new Quaternion(pAxis.x * s, pAxis.y * s, pAxis.z * s, (float)Math.Cos(half));
    }

    public static Quaternion Euler(float pX, float pY, float pZ) => AngleAxis(pY, Vector3.up) * AngleAxis(pX, Vector3.right) * AngleAxis(pZ, Vector3.forward);

    public static Quaternion Inverse(Quaternion pQ)
    {
        float n = pQ.x * pQ.x + pQ.y * pQ.y + pQ.z * pQ.z + pQ.w * pQ.w;
        return new Quaternion(-pQ.x / n, -pQ.y / n, -pQ.z / n, pQ.w / n);
    }

    public static Quaternion operator *(Quaternion pA, Quaternion pB)
    {
        return new Quaternion(
            pA.w * pB.x + pA.x * pB.w + pA.y * pB.z - pA.z * pB.y,
            pA.w * pB.y + pA.y * pB.w + pA.z * pB.x - pA.x * pB.z,
            pA.w * pB.z + pA.z * pB.w + pA.x * pB.y - pA.y * pB.x,
            pA.w * pB.w - pA.x * pB.x - pA.y * pB.y - pA.z * pB.z);
    }

    public static Vector3 operator *(Quaternion pQ, Vector3 pV)
    {
        float x2 = pQ.x * 2f, y2 = pQ.y * 2f, z2 = pQ.z * 2f;
        float xx = pQ.x * x2, yy = pQ.y * y2, zz = pQ.z * z2, xy = pQ.x * y2, xz = pQ.x * z2, yz = pQ.y * z2;
        float wx = pQ.w * x2, wy = pQ.w * y2, wz = pQ.w * z2;
        return new Vector3(
            (1f - (yy + zz)) * pV.x + (xy - wz) * pV.y + (xz + wy) * pV.z,
            (xy + wz) * pV.x + (1f - (xx + zz)) * pV.y + (yz - wx) * pV.z,
            (xz - wy) * pV.x + (yz + wx) * pV.y + (1f - (xx + yy)) * pV.z);
    }
}

#endregion

#region Numbers
public static class Mathf
{
    public const float PI = (float)Math.PI;
    public const float Rad2Deg = 180f / PI;

    public static float Abs(float pV) => Math.Abs(pV);
    public static float Sqrt(float pV) => (float)Math.Sqrt(pV);
    public static float Pow(float pV, float pP) => (float)Math.Pow(pV, pP);
    public static int RoundToInt(float pV) => (int)Math.Round(pV);
    public static float Clamp01(float pV) => pV < 0f ? 0f : pV > 1f ? 1f : pV;
    public static float Clamp(float pV, float pMin, float pMax) => pV < pMin ? pMin : pV > pMax ? pMax : pV;
    public static int Clamp(int pV, int pMin, int pMax) => pV < pMin ? pMin : pV > pMax ? pMax : pV;
    public static float Max(float pA, float pB) => Math.Max(pA, pB);
}

public static class Random
{
    /// <summary>
    /// The fixed seed makes every run produce the same sequence, while Unity seeds its generator
    /// differently on each launch.
    /// </summary>
    static System.Random sRandom = new System.Random(12345);

    public static int Range(int pMin, int pMaxExclusive) => pMaxExclusive <= pMin ? pMin : sRandom.Next(pMin, pMaxExclusive);

    /// <summary>
    /// NextDouble never reaches 1, so apart from float rounding this never returns pMaxInclusive,
    /// although Unity's float Range can return its maximum.
    /// </summary>
    public static float Range(float pMin, float pMaxInclusive) => pMin + (pMaxInclusive - pMin) * (float)sRandom.NextDouble();
}

#endregion

#region Colour and shapes
[Serializable]
public struct Color
{
    public float r, g, b, a;

    public Color(float pR, float pG, float pB, float pA)
    {
        r = pR;
        g = pG;
        b = pB;
        a = pA;
    }

    public Color(float pR, float pG, float pB) : this(pR, pG, pB, 1f) { }

    public static Color red => new Color(1f, 0f, 0f);
    public static Color green => new Color(0f, 1f, 0f);
    public static Color blue => new Color(0f, 0f, 1f);
    public static Color white => new Color(1f, 1f, 1f);
    public static Color clear => new Color(0f, 0f, 0f, 0f);

    public static Color Lerp(Color pA, Color pB, float pT)
    {
        pT = Mathf.Clamp01(pT);
        return new Color(pA.r + (pB.r - pA.r) * pT, pA.g + (pB.g - pA.g) * pT, pA.b + (pB.b - pA.b) * pT, pA.a + (pB.a - pA.a) * pT);
    }

    /// <summary>
    /// Colours compare exactly, component by component, whereas Unity's Color equality allows a
    /// small tolerance, so two colours that differ only by rounding count as equal in Unity but not
    /// here.
    /// </summary>
    public static bool operator ==(Color pA, Color pB) => pA.r == pB.r && pA.g == pB.g && pA.b == pB.b && pA.a == pB.a;
    public static bool operator !=(Color pA, Color pB) => !(pA == pB);
    public override bool Equals(object pOther) => pOther is Color c && this == c;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

[Serializable]
public struct Bounds
{
    public Vector3 center, size;

    public Bounds(Vector3 pCenter, Vector3 pSize)
    {
        center = pCenter;
        size = pSize;
    }
}

public struct BoundsInt
{
    public Vector3Int position, size;

    public BoundsInt(Vector3Int pPosition, Vector3Int pSize)
    {
        position = pPosition;
        size = pSize;
    }

    public IEnumerable<Vector3Int> allPositionsWithin
    {
        get
        {
            for (int z = 0; z < size.z; z++)
                for (int y = 0; y < size.y; y++)
                    for (int x = 0; x < size.x; x++)
                        yield return new Vector3Int(position.x + x, position.y + y, position.z + z);
        }
    }
}

/// <summary>
/// Only an origin is kept, whereas Unity's Ray also carries a normalised direction.
/// </summary>
public struct Ray
{
    public Vector3 origin;

    public Ray(Vector3 pOrigin)
    {
        origin = pOrigin;
    }
}

#endregion

#region Curves
[Serializable]
public struct Keyframe
{
    public float time, value;

    public Keyframe(float pTime, float pValue)
    {
        time = pTime;
        value = pValue;
    }
}

[Serializable]
public class AnimationCurve
{
    public Keyframe[] keys;

    public AnimationCurve(params Keyframe[] pKeys) => keys = pKeys;

    /// <summary>
    /// Keys are joined by straight lines, with no tangents, and times outside the keys clamp to the
    /// first or last value, whereas Unity interpolates with Hermite curves built from each key's
    /// tangents.
    /// </summary>
    public float Evaluate(float pTime)
    {
        if (keys == null || keys.Length == 0)
            return 0f;
        if (pTime <= keys[0].time)
            return keys[0].value;
        for (int i = 1; i < keys.Length; i++)
        {
            if (pTime <= keys[i].time)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                float span = b.time - a.time;
                return span <= 0f ? b.value : a.value + (b.value - a.value) * (pTime - a.time) / span;
            }
        }
        return keys[keys.Length - 1].value;
    }
}
#endregion
