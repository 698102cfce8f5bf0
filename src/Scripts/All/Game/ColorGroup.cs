/*
 * Serializable wrapper so an array of colours can be stored as one value.
 */
using System;
using UnityEngine;

namespace DALVILIO {
    [Serializable]
    public class ColorGroup {
        public Color[] colors;
    }
}
