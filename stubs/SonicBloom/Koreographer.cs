// Stand-in for Koreographer's event dispatcher: each frame it sends the events of the loaded koreography whose
// start sample the playing music has just passed to the callbacks registered for their track's event ID.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SonicBloom.Koreo
{
    public class Koreographer : MonoBehaviour
    {
        #region Fields
        private static Koreographer mInstance;

        private readonly Dictionary<string, List<KoreographyEventCallback>> mCallbacks =
            new Dictionary<string, List<KoreographyEventCallback>>();
        private Koreography mKoreo;
        private AudioSource mSource;
        private int mLast;
        #endregion

        #region Singleton
        public static Koreographer Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<Koreographer>();
                }
                return mInstance;
            }
        }
        #endregion

        #region Registration
        public void RegisterForEvents(string pEventID, KoreographyEventCallback pCallback)
        {
            List<KoreographyEventCallback> list;
            if (!mCallbacks.TryGetValue(pEventID, out list))
            {
                list = new List<KoreographyEventCallback>();
                mCallbacks.Add(pEventID, list);
            }
            list.Add(pCallback);
        }

        public void UnregisterForEvents(string pEventID, KoreographyEventCallback pCallback)
        {
            List<KoreographyEventCallback> list;
            if (mCallbacks.TryGetValue(pEventID, out list))
            {
                list.Remove(pCallback);
            }
        }
        #endregion

        #region Music
        public int GetMusicSampleTime()
        {
            return mSource != null ? mSource.timeSamples : 0;
        }

        internal void LoadKoreography(Koreography pKoreo, AudioSource pSource, int pStartSampleTime)
        {
            mKoreo = pKoreo;
            mSource = pSource;
            mLast = pStartSampleTime;
            mKoreo.mLatestSampleTimeDelta = 0;
        }
        #endregion

        #region Unity methods
        void Update()
        {
            if (mKoreo == null || mSource == null || !mSource.isPlaying)
            {
                return;
            }
            int now = mSource.timeSamples;
            if (now < mLast)
            {
                mLast = now;
                mKoreo.mLatestSampleTimeDelta = 0;
                return;
            }

            int from = mLast;
            mKoreo.mLatestSampleTimeDelta = now - from;
            mLast = now;
            if (mKoreo.tracks == null)
            {
                return;
            }
            KoreographyTrackBase[] tracks = mKoreo.tracks.ToArray();
            for (int t = 0; t < tracks.Length; t++)
            {
                List<KoreographyEventCallback> list;
                if (tracks[t] == null || tracks[t].events == null || tracks[t].eventID == null
                    || !mCallbacks.TryGetValue(tracks[t].eventID, out list))
                {
                    continue;
                }
                List<KoreographyEvent> events = tracks[t].events;
                for (int e = 0; e < events.Count; e++)
                {
                    // Only the start sample is tested, in the half-open range from the last
                    // frame's time to now, so a span event is sent once, in the frame its start is
                    // passed; Koreographer sends a span event in every frame the music overlaps
                    // it.
                    if (events[e].StartSample < from || events[e].StartSample >= now)
                    {
                        continue;
                    }
                    // Callbacks may register or unregister: call the ones registered when this event is sent.
                    KoreographyEventCallback[] callbacks = list.ToArray();
                    for (int c = 0; c < callbacks.Length; c++)
                    {
                        try
                        {
                            callbacks[c](events[e]);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogException(ex);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
