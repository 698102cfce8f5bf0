/*
 * Koreography tracker that also converts each event's start sample into seconds, which it stores
 * in eventsTime.
 */
using System.Collections.Generic;
using UnityEngine;
using SonicBloom.Koreo;

namespace DALVILIO
{
    [System.Serializable]
    public class OneOffKoreoTracker : SimpleKoreoTracker
    {
        public List<float> eventsTime;

        public OneOffKoreoTracker(Koreography koreo, string pEventId) : base(koreo, pEventId)
        {
            // Returns early when no track has this event ID, leaving eventsTime null rather than
            // empty.
            if (!koreo.DoesTrackWithEventIDExist(pEventId))
                return;
            eventsTime = new List<float>();

            if (trackBase != null)
            {
                var frequency = koreo.SourceClip.frequency;
                var allEvents = trackBase.GetAllEvents();

                for (int i = 0; i < allEvents.Count; i++)
                {
                    // Start sample divided by the clip's sample rate gives seconds; 88200 at 44100
                    // Hz is 2.0 s. The 1f forces float division.
                    var eventTime = allEvents[i].StartSample * 1f / frequency;
                    eventsTime.Add(eventTime);
                }
            }
        }
    }
}
