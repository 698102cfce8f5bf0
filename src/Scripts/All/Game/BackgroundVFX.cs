/*
 * Animation controller that tints a background sprite; color keeps the last value set, while
 * GetColor reads the renderer.
 */
using UnityEngine;

using Utilities.Components;

namespace DALVILIO {
    public class BackgroundVFX : CFX_AnimationController {

        public SpriteRenderer bg;

        public Color color;
        public void SetColor (Color pColor) {
            color = pColor;
            bg.color = pColor;
        }

        public Color GetColor () {
            return bg.color;
        }
    }
}
