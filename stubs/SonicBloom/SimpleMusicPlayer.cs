// Stand-in for Koreographer's simple music player: plays a koreography's clip on its object's AudioSource
// and hands the koreography to the Koreographer, which then sends its events as the music plays.
using UnityEngine;

namespace SonicBloom.Koreo.Players
{
    public class SimpleMusicPlayer : MonoBehaviour
    {
        #region Playback
        public void LoadSong(Koreography pKoreo, int pStartSampleTime = 0, bool pAutoPlay = true)
        {
            AudioSource source = GetComponent<AudioSource>();
            source.clip = pKoreo.SourceClip;
            source.timeSamples = pStartSampleTime;

            Koreographer koreographer = Koreographer.Instance;
            if (koreographer != null)
            {
                koreographer.LoadKoreography(pKoreo, source, pStartSampleTime);
            }
            else
            {
                Debug.LogWarning("SimpleMusicPlayer: no Koreographer in the scene; events of " + pKoreo.name + " are not sent.");
            }

            if (pAutoPlay)
            {
                source.Play();
            }
        }

        public void Play()
        {
            GetComponent<AudioSource>().Play();
        }

        public void Pause()
        {
            GetComponent<AudioSource>().Pause();
        }
        #endregion
    }
}
