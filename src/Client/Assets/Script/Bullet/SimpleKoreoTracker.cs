/*
 * Keeps one callback per integer id for a single Koreographer event track, so callers can swap or
 * drop their own listener without touching the others. The constructor takes the track from the
 * given Koreography by event id. RegisterEvent unregisters any earlier callback stored under that
 * id before it registers the new one. Clear unregisters every stored callback and then starts a
 * new, empty dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities.Common;
using SonicBloom.Koreo;

namespace DALVILIO
{
    [System.Serializable]
    public class SimpleKoreoTracker
    {
        [EventID]
        public string eventId;
        public KoreographyTrackBase trackBase;
        public string koreoName;
        /// <summary>
        /// Maps a caller id to the callback that is currently registered for that id with
        /// Koreographer.
        /// </summary>
        Dictionary<int, KoreographyEventCallback> mCallBackDict;

        public SimpleKoreoTracker(Koreography koreo, string pEventId)
        {
            mCallBackDict = new Dictionary<int, KoreographyEventCallback>();
            koreoName = koreo.name;
            eventId = pEventId;
            trackBase = koreo.GetTrackByID(pEventId);
            
        }

        public void RegisterEvent(int pid, KoreographyEventCallback pCallBack)
		{
            if (!mCallBackDict.ContainsKey(pid))
            {
                mCallBackDict.Add(pid, pCallBack);
            }
            else
            {
                Koreographer.Instance.UnregisterForEvents(eventId, mCallBackDict[pid]);
                mCallBackDict[pid] = pCallBack;
            }

            Koreographer.Instance.RegisterForEvents(eventId, mCallBackDict[pid]);
        }

        /// <summary>
        /// Only unregisters from Koreographer and leaves the entry in the dictionary. A later
        /// RegisterEvent with the same id therefore unregisters that callback again before it
        /// replaces it.
        /// </summary>
        public void UnRegisterEvent(int pId)
        {
            if (mCallBackDict.ContainsKey(pId))
                Koreographer.Instance.UnregisterForEvents(eventId, mCallBackDict[pId]);
        }

        public void Clear()
        {
            if(mCallBackDict != null)
			{
                foreach (var item in mCallBackDict)
                {
                    Koreographer.Instance.UnregisterForEvents(eventId, item.Value);
				}
			}


            mCallBackDict = new Dictionary<int, KoreographyEventCallback>();
        }

    }
}
