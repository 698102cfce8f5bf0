/*
 * Reuses copies of one prefab component. Copies wait in an inactive list until Spawn activates
 * them and moves them to activeList. They return either through ReleaseAll, or by being
 * deactivated elsewhere and then collected by RelocateInactive; until one of these runs, a
 * deactivated copy is not reused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Pattern
{
    public class CustomPool<T> where T : Component
    {
        public List<T> activeList = new List<T>();
        /// <summary>
        /// When set, each spawned object moves last under its parent, so in UI it draws on top.
        /// </summary>
        public bool pushToLastSibling;

        private List<T> mInactiveList = new List<T>();
        private T mPrefab;
        private Transform mParent;

        // pBuiltInPrefab: the prefab is an object placed in the scene; it stays hidden as the pool's template.
        public CustomPool(T pPrefab, int pInitialCount, Transform pParent, bool pBuiltInPrefab = false)
        {
            mPrefab = pPrefab;
            mParent = pParent;
            if (pBuiltInPrefab)
            {
                // The scene template is hidden; copies made from it start inactive too, and Spawn
                // activates them.
                pPrefab.gameObject.SetActive(false);
            }

            for (int i = 0; i < pInitialCount; i++)
            {
                T obj = Object.Instantiate(mPrefab, mParent);
                obj.gameObject.SetActive(false);
                mInactiveList.Add(obj);
            }
        }

        public T Spawn()
        {
            T obj;
            if (mInactiveList.Count > 0)
            {
                // Takes the inactive object that has waited longest first.
                obj = mInactiveList[0];
                mInactiveList.RemoveAt(0);
            }
            else
            {
                // An empty pool grows by one new copy.
                obj = Object.Instantiate(mPrefab, mParent);
            }

            obj.gameObject.SetActive(true);
            if (pushToLastSibling)
            {
                obj.transform.SetAsLastSibling();
            }
            activeList.Add(obj);
            return obj;
        }

        public T Spawn(Vector3 pPosition)
        {
            T obj = Spawn();
            obj.transform.position = pPosition;
            return obj;
        }

        public void RelocateInactive()
        {
            // Goes backwards so RemoveAt doesn't skip the next element.
            for (int i = activeList.Count - 1; i >= 0; i--)
            {
                // activeSelf, not activeInHierarchy: an object hidden only through its parent
                // stays in activeList.
                if (!activeList[i].gameObject.activeSelf)
                {
                    mInactiveList.Add(activeList[i]);
                    activeList.RemoveAt(i);
                }
            }
        }

        public void ReleaseAll()
        {
            foreach (var obj in activeList)
            {
                obj.gameObject.SetActive(false);
                mInactiveList.Add(obj);
            }
            activeList.Clear();
        }
    }
}
