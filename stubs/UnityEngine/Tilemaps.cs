// Stand-in for Unity's engine (UnityEngine.Tilemaps), written for this project to run the game on plain .NET. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps;

public enum TileFlags
{
    None = 0,
    LockColor = 1
}

public class Tilemap : Component
{
    [SerializeField] Vector3Int mOrigin;
    [SerializeField] Vector3Int mSize = new Vector3Int(0, 0, 1);
    [SerializeField] Color mColor = Color.white;
    readonly Dictionary<Vector3Int, Color> mCellColors = new Dictionary<Vector3Int, Color>();
    readonly Dictionary<Vector3Int, TileFlags> mCellFlags = new Dictionary<Vector3Int, TileFlags>();

    public Vector3Int origin { get => mOrigin; set => mOrigin = value; }
    public Vector3Int size { get => mSize; set => mSize = value; }
    public BoundsInt cellBounds => new BoundsInt(mOrigin, mSize);
    public Color color { get => mColor; set => mColor = value; }

    public void SetTileFlags(Vector3Int pPosition, TileFlags pFlags) => mCellFlags[pPosition] = pFlags;

    public void SetColor(Vector3Int pPosition, Color pColor)
    {
        mCellFlags.TryGetValue(pPosition, out TileFlags flags);
        if ((flags & TileFlags.LockColor) == 0)
            mCellColors[pPosition] = pColor;
    }

    public Color GetColor(Vector3Int pPosition) => mCellColors.TryGetValue(pPosition, out Color c) ? c : Color.white;
}
