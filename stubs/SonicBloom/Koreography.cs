// Stand-in for Koreographer's data: a Koreography asset (loaded from JSON by Resources.Load) with its tracks
// of timed events, some carrying a curve payload.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SonicBloom.Koreo
{
    public delegate void KoreographyEventCallback(KoreographyEvent koreoEvent);

    [AttributeUsage(AttributeTargets.Field)]
    public class EventIDAttribute : Attribute
    {
    }

    public class Koreography : ScriptableObject
    {
        #region Fields
        public AudioClip SourceClip;
        public List<KoreographyTrackBase> tracks;

        [NonSerialized]
        internal int mLatestSampleTimeDelta;
        #endregion

        #region Tracks
        public KoreographyTrackBase GetTrackByID(string pEventID)
        {
            if (tracks != null)
            {
                for (int i = 0; i < tracks.Count; i++)
                {
                    if (tracks[i] != null && tracks[i].eventID == pEventID)
                    {
                        return tracks[i];
                    }
                }
            }
            return null;
        }

        public bool DoesTrackWithEventIDExist(string pEventID)
        {
            return GetTrackByID(pEventID) != null;
        }
        #endregion

        #region Timing
        public int GetLatestSampleTimeDelta()
        {
            return mLatestSampleTimeDelta;
        }
        #endregion
    }

    [Serializable]
    public class KoreographyTrackBase
    {
        public string eventID;
        public List<KoreographyEvent> events;

        public List<KoreographyEvent> GetAllEvents()
        {
            return events;
        }
    }

    [Serializable]
    public class KoreographyEvent
    {
        public int StartSample;
        public int EndSample;
        public AnimationCurve curve;

        public bool HasCurvePayload()
        {
            return curve != null && curve.keys != null && curve.keys.Length > 0;
        }

        public AnimationCurve GetCurveValue()
        {
            return curve;
        }
    }
}
