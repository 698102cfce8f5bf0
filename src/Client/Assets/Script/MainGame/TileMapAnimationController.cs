/*
 * Drives the color and alpha of one Tilemap on top of the base animation controller. ChangeColor
 * tints the whole map but keeps its current alpha, then resets every cell to white so only the map
 * tint shows. Highlight stops the animator and shows the map. It then tweens the alpha up over
 * half the given time, back to zero over the other half, and hides the map at the end.
 */
using Utilities.Common;
using Utilities.Components;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace DALVILIO
{
    public class TileMapAnimationController : CFX_AnimationController
    {
        public Tilemap tileMap;

        int mCounter;

        /// <summary>
        /// The incoming alpha is replaced so that a tint change does not interrupt a fade that is
        /// in progress.
        /// </summary>
        public void ChangeColor(Color pColor)
		{
            pColor.a = tileMap.color.a;
            tileMap.color = pColor;
            ChangeTileColors(Color.white);
        }

        public void ChangeTileColors(Color pColor)
		{
            var boundsInt = tileMap.cellBounds;
            var allTiles = boundsInt.allPositionsWithin;
            foreach (var pos in allTiles)
            {
                // Clearing the tile flags lets SetColor take effect on tiles whose color would
                // otherwise stay locked.
                tileMap.SetTileFlags(pos, TileFlags.None);
                tileMap.SetColor(pos, pColor);
            }

        }

        public void Highlight(float pTime, bool pImpluse = true)
        {
            if (fx.animator != null)
                fx.animator.enabled = false;
            
            tileMap.SetActive(true);

            var cA = tileMap.color.a;
            var newA = .4f;
            // Repeated impulses that arrive before a rise completes add smaller and smaller steps.
            // From alpha 0, the first call aims for 0.4. A second call adds 0.2 to whatever alpha
            // it finds, and a third adds about 0.13.
            if (pImpluse)
            {
                mCounter++;
                newA = cA + .4f / mCounter;
            }
            else
                newA = .4f;

            // Cancelling first lets a new highlight restart from the current alpha, and keeps an
            // old fade-out from hiding the map partway through.
            LeanTween.cancel(tileMap.gameObject);
            LeanTween.value(tileMap.gameObject, cA, newA, pTime / 2)
                     .setOnUpdate(val =>
                     {
                         var col = tileMap.color;
                         col.a = val;
                         tileMap.color = col;
                     }).setOnComplete(() =>
                     {
                         // The step counter resets only when a rise finishes. A cancelled rise
                         // keeps its count, so impulses that keep interrupting each other keep
                         // shrinking.
                         mCounter = 0;
                         cA = tileMap.color.a;
                         LeanTween.value(tileMap.gameObject, cA, 0, pTime / 2)
                                  .setOnUpdate(val =>
                                  {
                                      var col = tileMap.color;
                                      col.a = val;
                                      tileMap.color = col;
                                  })
                                  .setOnComplete(() =>
                                  {
                                      tileMap.SetActive(false);
                                  });
                     });

        }

    }

}
