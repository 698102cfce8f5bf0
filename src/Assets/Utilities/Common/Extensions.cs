/*
 * Small helpers: null-safe callback invocation, component shortcuts, a scale pulse tween and an
 * in-place list shuffle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Common
{
    public static class ActionExtension
    {
        public static void Raise(this Action pAction)
        {
            if (pAction != null)
            {
                pAction();
            }
        }

        public static void Raise<T>(this Action<T> pAction, T pValue)
        {
            if (pAction != null)
            {
                pAction(pValue);
            }
        }
    }

    public static class ComponentExtension
    {
        public static void SetActive(this Component pComponent, bool pValue)
        {
            pComponent.gameObject.SetActive(pValue);
        }

        public static List<T> FindComponentsInChildren<T>(this GameObject pGameObject) where T : Component
        {
            // true includes inactive children, which the default call leaves out.
            return new List<T>(pGameObject.GetComponentsInChildren<T>(true));
        }

        public static bool IsPrefab(this GameObject pGameObject)
        {
            // A prefab asset has no valid scene, unlike an object placed in a loaded scene.
            return !pGameObject.scene.IsValid();
        }

        public static void Bubble(this Transform pTransform, float pTime)
        {
            // Scales up to 1.2 over half the time, then back to 1 over the other half; Bubble(0.4)
            // peaks at 0.2 seconds.
            LeanTween.value(pTransform.gameObject, 1f, 1.2f, pTime / 2f)
                     .setOnUpdate(val => pTransform.localScale = Vector3.one * val)
                     .setOnComplete(() =>
                     {
                         LeanTween.value(pTransform.gameObject, 1.2f, 1f, pTime / 2f)
                                  .setOnUpdate(val => pTransform.localScale = Vector3.one * val);
                     });
        }
    }

    public static class RandomExtension
    {
        public static void Shuffle<T>(this System.Random pRandom, IList<T> pList)
        {
            // Fisher–Yates: from the end, each position swaps with a random index at or before it,
            // so every order is equally likely. Lists of 0 or 1 items are unchanged.
            for (int i = pList.Count - 1; i > 0; i--)
            {
                int j = pRandom.Next(i + 1);
                T temp = pList[i];
                pList[i] = pList[j];
                pList[j] = temp;
            }
        }
    }
}
