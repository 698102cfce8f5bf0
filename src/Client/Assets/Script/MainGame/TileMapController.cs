/*
 * Plays background light effects on layered tilemaps. It picks a pattern of ground cells, colors
 * those cells on the ground and top layers while clearing the rest, and then fades the layers in
 * and out. The current pattern and the step index mIndex are shared state: GetPointsOfLayout reads
 * both to choose cells. PlayBumpFX advances the index on each call and, after a number of steps
 * set per pattern, draws a new pattern by weighted chance. Init must run once so that a first
 * pattern exists; Start does this and also sets each layer's idle state.
 */
using Utilities.Inspector;
using UnityEngine.Tilemaps;
using System.Collections.Generic;
using Utilities.Common;
using Utilities.Components;
using UnityEngine;

namespace DALVILIO
{
    public class TileMapController : MonoBehaviour
    {
        /// <summary>
        /// Animation index that Start plays on layer0.
        /// </summary>
        private const int BG_ANIM_IDLE = 0;

        /// <summary>
        /// Cell-selection patterns. Their order must match mSelectiveRates, because the enum value
        /// is drawn as an index into that array.
        /// </summary>
        enum Selective
        {
            All,
            Column,
            Row,
            Around,
            Chain,
            Concentric,
            Chain_No_Round,
            Chain_Spread
        }
        [SerializeField]
        private Grid mGrid;
        [SerializeField]
        private Tilemap mGroundTileMap;
        [SerializeField]
        private TileMapAnimationController mBgTilemapController_ground;
        [SerializeField]
        private TileMapAnimationController mBgTilemapController_layer0;
        [SerializeField]
        private TileMapAnimationController mBgTilemapController_layer1;
        [SerializeField]
        private TileMapAnimationController mBgTilemapController_layer2;

        /// <summary>
        /// Step within the current pattern. It picks which ring, column, row or checker phase is
        /// lit, and it returns to 0 whenever a new pattern is drawn.
        /// </summary>
        [SerializeField]
        private int mIndex;
        [SerializeField]
        private Selective mCurrentSelect;

        /// <summary>
        /// Palette for lit cells. The Color[] overload of ChangePointsColor picks one entry at
        /// random per cell, and several branches index entries 0 and 1.
        /// </summary>
        [SerializeField]
        private Color[] mColors;


        [Separator("Editor")]
        [SerializeField]
        private bool mShowGizmos;

        /// <summary>
        /// Relative weights in enum order. All, Column, Row, Around and Concentric weigh 16 and the
        /// three Chain kinds weigh 5. Out of a total of 95, each 16-weight pattern is drawn about
        /// 17% of the time and each 5-weight pattern about 5%.
        /// </summary>
        float[] mSelectiveRates = { 16, 16, 16, 16, 5, 16, 5, 5 };
        /// <summary>
        /// Cache of all ground cells, filled on the first All request and reused afterwards. It is
        /// returned directly, so GetPointsRandomly shuffles this same list in place.
        /// </summary>
        List<Vector3Int> mAllPoints = new List<Vector3Int>();

        /// <summary>
        /// Gates PlayHighlightFX. StopBgFX clears it and Init(Color[]) sets it again.
        /// </summary>
        bool mActive = true;
        /// <summary>
        /// Makes sure the first pattern is drawn only once, even though both Start and
        /// Init(Color[]) call Init.
        /// </summary>
        bool mInitialized;

        /// <summary>
        /// Activates all four layers and stops every layer except layer0, which plays its idle
        /// animation. The ground and layer2 cells are cleared so they stay invisible until an
        /// effect colors them.
        /// </summary>
        void Start()
        {
            Init();
            mBgTilemapController_ground.SetActive(true);
            mBgTilemapController_layer0.SetActive(true);
            mBgTilemapController_layer1.SetActive(true);
            mBgTilemapController_layer2.SetActive(true);

            mBgTilemapController_layer1.Stop();
            mBgTilemapController_ground.Stop();
            mBgTilemapController_layer2.Stop();

            mBgTilemapController_layer0.Play(BG_ANIM_IDLE, false);
            mBgTilemapController_ground.ChangeTileColors(Color.clear);
            mBgTilemapController_layer2.ChangeTileColors(Color.clear);
        }

        /// <summary>
        /// Editor preview that draws the current pattern's cells as green wire boxes. It goes
        /// through GetPointsOfLayout, which can raise mIndex from 0 to 1 for Chain_Spread.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (mGroundTileMap == null || !mShowGizmos)
                return;
            Gizmos.color = Color.green;
            var points = GetPointsOfLayout(mCurrentSelect);
            for (int i = 0; i < points.Count; i++)
            {
                Gizmos.DrawWireCube(ConvertGridPointToBounds(points[i], mGrid.cellSize).center, mGrid.cellSize);
            }
        }

        public void PlayBumpFX()
        {

            Color chooseColor = new Color();


            // Cells are chosen using the step index as it stands before this call's increment.
            var points = GetPointsOfLayout(mCurrentSelect);
            var allPoints = mGroundTileMap.size;
            // Step counts come from the ground map size. For a 10 x 8 map, Around and Column run 5
            // steps, Row, Chain_Spread and Chain_No_Round run 4, All and Chain run 4, and
            // Concentric runs 2.
            int totalWave = 1;
            switch (mCurrentSelect)
            {
                case Selective.All:
                    totalWave = 4;
                    break;
                case Selective.Around:
                    totalWave = allPoints.x / 2;
                    break;
                case Selective.Chain:
                    totalWave = 4;
                    break;
                case Selective.Chain_No_Round:
                    totalWave = allPoints.x / 2 - 1;
                    break;
                case Selective.Chain_Spread:
                    totalWave = allPoints.y / 2;
                    break;
                case Selective.Column:
                    totalWave = allPoints.x / 2;
                    break;
                case Selective.Concentric:
                    totalWave = 2;
                    break;
                case Selective.Row:
                    totalWave = allPoints.y /2;
                    break;
                default:
                    break;
            }

            switch (mCurrentSelect)
            {
                case Selective.All:
                    chooseColor = Color.Lerp(mColors[0], mColors[1], .5f);
                    // Lights a random third to half of all cells. With 80 cells, between 26 and 39
                    // are lit, because the integer upper bound is exclusive.
                    points = GetPointsRandomly(points, UnityEngine.Random.Range(points.Count / 3, points.Count / 2));
                    ChangePointsColor(points, mColors, true, mBgTilemapController_ground.tileMap, mBgTilemapController_layer2.tileMap);

                    mIndex++;
                    if (mIndex >= totalWave)
                    {
                        mIndex = 0;
                        RandomSelective();
                    }

                    break;
                case Selective.Column:
                case Selective.Row:
                case Selective.Around:
                    // One color for the whole line or ring. The ground layer clears every other
                    // cell, while layer2 keeps its earlier colors outside the selection.
                    chooseColor = mColors[UnityEngine.Random.Range(0, mColors.Length)];
                    ChangePointsColor(points, chooseColor, true, mBgTilemapController_ground.tileMap);
                    ChangePointsColor(points, chooseColor, false, mBgTilemapController_layer2.tileMap);
                    mIndex++;
                    if (mIndex >= totalWave)
                    {
                        mIndex = 0;
                        RandomSelective();
                    }
                    break;
                case Selective.Chain:
                case Selective.Concentric:
                case Selective.Chain_No_Round:
                case Selective.Chain_Spread:
                    // Checker and ring patterns give each lit cell its own random palette color on
                    // both layers.
                    chooseColor = Color.Lerp(mColors[0], mColors[1], .5f);
                    ChangePointsColor(points, mColors, true, mBgTilemapController_ground.tileMap, mBgTilemapController_layer2.tileMap);
                    mIndex++;
                    if (mIndex >= totalWave)
                    {
                        mIndex = 0;
                        RandomSelective();
                    }
                    break;
                default:
                    break;
            }

            // The ground layer fades to a fixed alpha of 0.4, while layer2 stacks its alpha when
            // beats arrive close together.
            mBgTilemapController_ground.Highlight(.5f, false);
            mBgTilemapController_layer2.Highlight(.5f);

        }

        /// <summary>
        /// Lights every cell on both layers with random palette colors and a longer fade. It
        /// neither moves the pattern step nor changes the pattern.
        /// </summary>
        public void PlayIlluminateFX()
        {
            var points = GetPointsOfLayout(Selective.All);
            ChangePointsColor(points, mColors, true, mBgTilemapController_ground.tileMap, mBgTilemapController_layer2.tileMap);
            mBgTilemapController_ground.Highlight(.75f, false);
            mBgTilemapController_layer2.Highlight(.75f);
        }

        /// <summary>
        /// Replaces the palette, draws the first pattern if that has not happened yet, and
        /// re-enables PlayHighlightFX.
        /// </summary>
        public void Init(Color[] pColors)
		{
            mColors = pColors;
            Init();
            this.mActive = true;
        }

        /// <summary>
        /// Stops three layer animations and blocks PlayHighlightFX. The idle animation on layer0
        /// keeps running.
        /// </summary>
        public void StopBgFX()
        {
            mActive = false;
            mBgTilemapController_ground.Stop();
            mBgTilemapController_layer1.Stop();
            mBgTilemapController_layer2.Stop();
        }

        /// <summary>
        /// While active, recolors every layer1 cell to the given color and flashes the layer for
        /// one second.
        /// </summary>
        public void PlayHighlightFX(Color pColor)
        {
            if (mActive)
            {
                mBgTilemapController_layer1.ChangeTileColors(pColor);
                mBgTilemapController_layer1.Highlight(1);
            }
        }

        void SetTileColour(Color colour, Vector3Int position, Tilemap tilemap)
        {
            tilemap.SetTileFlags(position, TileFlags.None);
            tilemap.SetColor(position, colour);
        }

        void Init()
        {
            if (!mInitialized)
            {
                mInitialized = true;
                mIndex = 0;
                RandomSelective();
            }
        }

        /// <summary>
        /// Returns the cells of a pattern for the current mIndex. It walks cellBounds in its own
        /// order and keeps a column and row counter starting at zero. The tests therefore use
        /// positions relative to the bounds' corner rather than tile coordinates.
        /// </summary>
        List<Vector3Int> GetPointsOfLayout(Selective pType)
        {
            var rs = new List<Vector3Int>();
            Vector3Int allmapPoints = mGroundTileMap.size;
            switch (pType)
            {
                case Selective.All:
                    if (mAllPoints.Count == 0)
                    {
                        var boundsInt = mGroundTileMap.cellBounds;
                        var allTiles = boundsInt.allPositionsWithin;

                        foreach (var point in allTiles)
                        {
                            mAllPoints.Add(point);

                        }
                    }
                    return mAllPoints;
                case Selective.Concentric:
                    // Builds rings at depths 0 to size.x/2-1. The ring at depth i is the border of
                    // the rectangle from (i,i) to (size.x-1-i, size.y-1-i).
                    for (int i = 0; i < allmapPoints.x / 2; i++)
                    {
                        // Keeps even depths when mIndex is even and odd depths when it is odd. For
                        // a 6 x 6 map, even steps light rings 0 and 2 and odd steps light ring 1.
                        if (mIndex % 2 == 0 && i % 2 == 1 || mIndex % 2 == 1 && i % 2 == 0)
                            continue;
                        int c = 0;
                        int r = 0;
                        // The full bounds are walked again for each kept depth, and the counters
                        // restart at zero each time.
                        var boundsInt = mGroundTileMap.cellBounds;
                        var allTiles = boundsInt.allPositionsWithin;

                        foreach (var point in allTiles)
                        {
                            if (((c == i || c == allmapPoints.x - 1 - i) && (r >= i && r <= allmapPoints.y - 1 - i)) ||
                                ((r == i || r == allmapPoints.y - 1 - i) && (c >= i && c <= allmapPoints.x - 1 - i)))
                            {
                                rs.Add(point);
                            }
                            c++;
                            if (c == allmapPoints.x)
                            {
                                c = 0;
                                r++;
                            }
                        }
                    }
                    return rs;
                default:
                    // alter flips on every visited cell and is never reset per row. With an even
                    // width it therefore tracks x parity, and the checker tests below light the
                    // cells where x+y is even on even steps and the rest on odd steps.
                    bool alter = false;
                    int x = 0;
                    int y = 0;
                    var bounds = mGroundTileMap.cellBounds;

                    var allPoints = bounds.allPositionsWithin;

                    foreach (var point in allPoints)
                    {
                        switch (pType)
                        {
                            // Border of the rectangle inset by mIndex on each side. Step 0 is the
                            // outer edge and step 1 is the next ring in.
                            case Selective.Around:
                                if ((x == mIndex || x == allmapPoints.x - 1 - mIndex) && (y >= mIndex && y <= allmapPoints.y - 1 - mIndex) ||
                                    (y == mIndex || y == allmapPoints.y - 1 - mIndex) && (x >= mIndex && x <= allmapPoints.x - 1 - mIndex))
                                {
                                    rs.Add(point);
                                }
                                break;
                            // The two columns mIndex cells in from the left and right edges. They
                            // coincide at the middle of an odd width.
                            case Selective.Column:
                                if (x == mIndex || x == allmapPoints.x - 1 - mIndex)
                                    rs.Add(point);
                                break;
                            // The two rows mIndex cells in from the bottom and top edges.
                            case Selective.Row:
                                if (y == mIndex || y == allmapPoints.y - 1 - mIndex)
                                    rs.Add(point);
                                break;
                            // A centered box that grows with mIndex, filtered by the same checker
                            // as Chain. When mIndex is 0 it is raised to 1, and this changes the
                            // field itself.
                            case Selective.Chain_Spread:

                                bool isAllowed = false;
                                if (mIndex == 0)
                                    mIndex = 1;
                                int centerX = allmapPoints.x / 2;
                                int centerY = allmapPoints.y / 2;
                                int solutionX = 0;
                                int solutionY = 0;

                                // With an even size the box reaches one extra cell on the low
                                // side. For a 10 x 8 map at step 1, the center is (5,4) and the
                                // box covers x 3..6 and y 2..5.
                                if (allmapPoints.x % 2 == 0)
                                    solutionX = 1;
                                if (allmapPoints.y % 2 == 0)
                                    solutionY = 1;

                                if (x >= centerX - mIndex - solutionX &&
                                    x <= centerX + mIndex &&
                                    y <= centerY + mIndex &&
                                    y >= centerY - mIndex - solutionY)
                                {
                                    isAllowed = true;
                                }
                                if (mIndex % 2 == 0)
                                {
                                    if (alter && y % 2 == 1)
                                    {
                                        isAllowed = false;
                                    }
                                    else if (!alter && y % 2 == 0)
                                    {
                                        isAllowed = false;
                                    }
                                }
                                else
                                {
                                    if (!alter && y % 2 == 1)
                                    {
                                        isAllowed = false;
                                    }
                                    else if (alter && y % 2 == 0)
                                    {
                                        isAllowed = false;
                                    }
                                }

                                if (isAllowed)
                                    rs.Add(point);
                                alter = !alter;

                                break;
                            case Selective.Chain:
                                if(mIndex % 2 == 0)
                                {
                                    if(alter && y % 2 == 1)
                                    {
                                        rs.Add(point);
                                    }
                                    else if(!alter && y % 2 == 0)
                                    {
                                        rs.Add(point);
                                    }
                                }else
                                {
                                    if (!alter && y % 2 == 1)
                                    {
                                        rs.Add(point);
                                    }
                                    else if (alter && y % 2 == 0)
                                    {
                                        rs.Add(point);
                                    }
                                }
                                alter = !alter;
                                break;
                            // Same checker as Chain, minus the ring that Around would light at the
                            // same step.
                            case Selective.Chain_No_Round:
                                bool availabe = false;

                                if (mIndex % 2 == 0)
                                {
                                    if (alter && y % 2 == 1)
                                    {
                                        availabe = true;
                                    }
                                    else if (!alter && y % 2 == 0)
                                    {
                                        availabe = true;
                                    }
                                }
                                else
                                {
                                    if (!alter && y % 2 == 1)
                                    {
                                        availabe = true;
                                    }
                                    else if (alter && y % 2 == 0)
                                    {
                                        availabe = true;
                                    }
                                }

                                alter = !alter;
                                if (((x == mIndex || x == allmapPoints.x - 1 - mIndex) && (y >= mIndex && y <= allmapPoints.y - 1 - mIndex)) ||
                                    ((y == mIndex || y == allmapPoints.y - 1 - mIndex) && (x >= mIndex && x <= allmapPoints.x - 1 - mIndex)))
                                    availabe = false;
                                if (availabe)
                                    rs.Add(point);
                                break;
                            default:
                                break;
                        }
                        // Advance the relative column, and wrap to the next row after size.x
                        // cells.
                        x++;
                        if (x == allmapPoints.x)
                        {
                            x = 0;
                            y++;
                        }
                    }
                    return rs;
            }
        }

        /// <summary>
        /// Builds a box from the cell index times the cell size, centered half a cell in, with z
        /// taken straight from the index. Cell (2,3,0) with size 1 gives a center of (2.5,3.5,0).
        /// </summary>
        Bounds ConvertGridPointToBounds(Vector3Int pPoint, Vector3 pCellSize)
        {
            Vector3 rs = pPoint;
            rs.x *= pCellSize.x;
            rs.y *= pCellSize.y;
            return new Bounds(new Vector3(rs.x + pCellSize.x / 2, rs.y + pCellSize.y / 2, rs.z), new Vector3(pCellSize.x, pCellSize.y));
        }

        /// <summary>
        /// Walks the bounds of the first map and applies the result to every listed map at the same
        /// positions. Membership uses List.Contains, which scans pSource once for every cell.
        /// </summary>
        void ChangePointsColor(List<Vector3Int> pSource, Color pColor, bool pClearOther, params Tilemap[] pTileMaps)
        {
            var boundsInt = pTileMaps[0].cellBounds;
            var allTiles = boundsInt.allPositionsWithin;
            foreach (var pos in allTiles)
            {
                if (pSource.Contains(pos))
                {
                    for (int i = 0; i < pTileMaps.Length; i++)
                        SetTileColour(pColor, pos, pTileMaps[i]);
                }
                else
                    if (pClearOther)
                {
                    for (int i = 0; i < pTileMaps.Length; i++)
                        SetTileColour(Color.clear, pos, pTileMaps[i]);
                }

            }
        }

        /// <summary>
        /// Same walk as above, but each selected cell gets its own random palette color, shared by
        /// all the maps for that cell.
        /// </summary>
        void ChangePointsColor(List<Vector3Int> pSource, Color[] pColors, bool pClearOther, params Tilemap[] pTileMaps)
        {
            var boundsInt = pTileMaps[0].cellBounds;
            var allTiles = boundsInt.allPositionsWithin;
            foreach (var pos in allTiles)
            {
                if (pSource.Contains(pos))
                {
                    var color = pColors[UnityEngine.Random.Range(0, pColors.Length)];
                    for (int i = 0; i < pTileMaps.Length; i++)
                        SetTileColour(color, pos, pTileMaps[i]);
                }
                else
                    if (pClearOther)
                {
                    for (int i = 0; i < pTileMaps.Length; i++)
                        SetTileColour(Color.clear, pos, pTileMaps[i]);
                }
            }
        }


        /// <summary>
        /// Shuffles the passed list in place and then takes its first pTotal entries, so pTotal
        /// must not exceed the list's count.
        /// </summary>
        List<Vector3Int> GetPointsRandomly(List<Vector3Int> pSource, int pTotal)
        {
            var results = new List<Vector3Int>();
            RandomExtension.Shuffle(new System.Random(), pSource);
            UnityEngine.Random.Range(pSource.Count / 4, pSource.Count / 2);

            for (int i = 0; i < pTotal; i++)
            {
                results.Add(pSource[i]);
            }
            return results;
        }


        /// <summary>
        /// Draws the next pattern by weight, and the same pattern can be drawn again.
        /// </summary>
        void RandomSelective()
        {
            mCurrentSelect = (Selective)CalcRandomWithChances(mSelectiveRates);
        }

        /// <summary>
        /// Weighted pick: it sums the weights, draws a float in [0,total] and returns the first
        /// index whose running sum exceeds the draw. With weights {16,16,5}, a draw of 20 passes
        /// sums of 16 and then 32, so it returns index 1. A draw equal to the total matches nothing
        /// and falls back to 0, and so does an empty array.
        /// </summary>
        public static int CalcRandomWithChances(float[] chances)
        {
            int rs = 0;
            float totalchances = 0;
            for (int i = 0; i < chances.Length; i++)
                totalchances += chances[i];
            float rng = UnityEngine.Random.Range(0f, totalchances);
            float sampleChance = 0;
            for (int i = 0; i < chances.Length; i++)
            {
                sampleChance = sampleChance + chances[i];
                if (sampleChance > rng)
                {
                    rs = i;
                    break;
                }
            }
            return rs;
        }

    }

}
