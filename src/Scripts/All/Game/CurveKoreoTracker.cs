/*
 * Turns the curve payloads of one Koreography track into a list of times, in seconds, of its
 * strongest peaks.
 */
using System;
using System.Collections.Generic;
using SonicBloom.Koreo;
using UnityEngine;

namespace DALVILIO {
    [Serializable]
    public class CurveKoreoTracker : SimpleKoreoTracker {

        public List<float> eventsTime;

        public CurveKoreoTracker (SonicBloom.Koreo.Koreography koreo, string pEventId) : base (koreo, pEventId) {
            // If the track is missing, eventsTime stays null.
            if (!koreo.DoesTrackWithEventIDExist (pEventId)) {
                return;
            }
            //parse data
            eventsTime = new List<float> ();

            var tempList = new List<float> ();
            float sum = 0;

            if (trackBase != null) {
                int frequency = koreo.SourceClip.frequency;
                var events = trackBase.GetAllEvents ();
                for (int i = 0; i < events.Count; i++) {
                    if (events[i].HasCurvePayload ()) {
                        //curve
                        var curve = events[i].GetCurveValue ();
                        foreach (var keyPoint in curve.keys) {

                            // Keys at or below 0.01 are treated as silence and skipped.
                            if (keyPoint.value > .01f) {
                                float startTime = events[i].StartSample * 1.0f / frequency;
                                float length = events[i].EndSample * 1.0f / frequency - startTime;
                                // Key times are fractions of the event's length. Example:
                                // frequency 44100, samples 88200–132300 give start 2 s and length
                                // 1 s, so a key at 0.25 lands at 2.25 s.
                                float time = startTime + keyPoint.time * length;

                                eventsTime.Add (time);
                                tempList.Add (keyPoint.value);
                                sum += keyPoint.value;
                            }
                        }
                    }
                }

                // Keeps only values at least 1.1× the mean: values 0.2, 0.5, 0.8 have mean 0.5,
                // threshold 0.55, so only 0.8 remains.
                float avg = sum / tempList.Count * 1.1f;
                // Removing from the end keeps the two lists index-aligned while shrinking them.
                for (int i = tempList.Count - 1; i >= 0; i--) {
                    if (tempList[i] < avg) {
                        tempList.RemoveAt (i);
                        eventsTime.RemoveAt (i);
                    }
                }
            }
        }

    }
}
