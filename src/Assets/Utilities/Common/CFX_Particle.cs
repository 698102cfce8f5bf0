/*
 * Keeps an effect's colours and whether it is playing, so code such as the screen report can read
 * them.
 */
using UnityEngine;

namespace Utilities.Common
{
    // The game's particle effect: there is no particle system here, so it keeps what it would emit.
    public class CFX_Particle : MonoBehaviour
    {
        public Color[] colors = { Color.white };
        public bool isPlaying;

        public void SetColors(Color pColor1, Color pColor2)
        {
            colors = new Color[] { pColor1, pColor2 };
        }

        public void SetColor(Color pColor)
        {
            colors = new Color[] { pColor };
        }

        public void SetGradient(Color[] pColors, float[] pAlphas)
        {
            colors = new Color[pColors.Length];
            for (int i = 0; i < pColors.Length; i++)
            {
                colors[i] = pColors[i];
                // Each colour takes its alpha from pAlphas at the same index; pAlphas must be at
                // least as long as pColors.
                colors[i].a = pAlphas[i];
            }
        }

        public void Play(bool pWithChildren = true)
        {
            // GetComponentsInChildren includes this object, so it plays too; it finds only active
            // children.
            foreach (var particle in pWithChildren ? GetComponentsInChildren<CFX_Particle>() : new CFX_Particle[] { this })
            {
                particle.isPlaying = true;
            }
        }

        public void Stop()
        {
            // Stops only this object, not its children.
            isPlaying = false;
        }
    }
}
