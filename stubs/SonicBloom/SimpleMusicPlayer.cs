// Stand-in for Koreographer's simple music player: plays a koreography's clip on its object's AudioSource
// and hands the koreography to the Koreographer, which then sends its events as the music plays.
using UnityEngine;

namespace SonicBloom.Koreo.Players
{
    public class SimpleMusicPlayer : MonoBehaviour
    {
        #region Playback
        public void LoadSong(Koreography pKoreo, int pStartSampleTime, bool pAutoPlay)
        {
            AudioSource source = GetComponent<AudioSource>();
            source.clip = pKoreo.SourceClip;
            source.timeSamples = pStartSampleTime;

            Koreographer.Instance.LoadKoreography(pKoreo, source, pStartSampleTime);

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
