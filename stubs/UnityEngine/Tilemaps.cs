// Stand-in for Unity's engine (UnityEngine.Tilemaps), written for this project to run the game on plain .NET. Not Unity's code.
namespace UnityEngine.Tilemaps;

public enum TileFlags
{
    None = 0
}

public class Tilemap : Component
{
    [SerializeField] Vector3Int mOrigin;
    [SerializeField] Vector3Int mSize = new Vector3Int(0, 0, 1);
    [SerializeField] Color mColor = Color.white;

    public Vector3Int origin { set => mOrigin = value; }
    public Vector3Int size { get => mSize; set => mSize = value; }
    public BoundsInt cellBounds => new BoundsInt(mOrigin, mSize);
    public Color color { get => mColor; set => mColor = value; }

    public void SetTileFlags(Vector3Int pPosition, TileFlags pFlags) { }

    public void SetColor(Vector3Int pPosition, Color pColor) { }
}
