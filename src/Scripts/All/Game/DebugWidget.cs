/*
 * Shows frames per second. Once about one second has passed it writes the average, e.g. 58 frames
 * in 1.02 s shows 56 after truncation; overshoot past one second is dropped on reset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DALVILIO {
    /// <summary>
    /// debug.
    /// </summary>
    public class DebugWidget : MonoBehaviour {
        public bool showFps;
        public Text txtFps;

        float timeEslap = 0;
        int countFrame = 0;

        void Update () {
            if (showFps) {
                timeEslap += Time.deltaTime;
                countFrame++;
                if (timeEslap >= 1) {
                    int fps = (int) (countFrame / timeEslap);
                    timeEslap = 0;
                    countFrame = 0;
                    txtFps.text = string.Format ("FPS: {0}", fps);
                }
            }
        }
    }
}
