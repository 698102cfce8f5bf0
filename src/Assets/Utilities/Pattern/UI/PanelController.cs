/*
 * Runs a tree of panel stacks: a parent pushes a child onto its stack, becomes its parent, moves
 * it last among its siblings so it is drawn on top, and shows it; a child's Back asks its parent
 * to pop it. Showing runs BeforeShowing, the optional show effect, then AfterShowing; hiding runs
 * BeforeHiding, the optional hide effect, then deactivates the object. Both run as coroutines on
 * the child, and each start stops the child's running ones, so the latest call wins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Pattern.UI
{
    // A panel of the UI, and the parent of the panels pushed on it (a stack: the last pushed is on top).
    public abstract class PanelController : MonoBehaviour
    {
        #region Fields
        public bool isLock;

        private CanvasGroup mCanvasGroup;
        private PanelController mParent;
        private List<PanelController> mPanelStack = new List<PanelController>();
        #endregion

        #region Properties
        public CanvasGroup canvasGroup
        {
            get
            {
                // Made on first read: the object's own CanvasGroup is reused, or one is added.
                if (mCanvasGroup == null)
                {
                    mCanvasGroup = GetComponent<CanvasGroup>();
                    if (mCanvasGroup == null)
                    {
                        mCanvasGroup = gameObject.AddComponent<CanvasGroup>();
                    }
                }
                return mCanvasGroup;
            }
        }

        public PanelController topPanel
        {
            get
            {
                return mPanelStack.Count > 0 ? mPanelStack[mPanelStack.Count - 1] : null;
            }
        }
        #endregion

        #region Panel
        internal abstract void Init();

        protected virtual void OnDisable()
        {
        }

        protected virtual void BeforeShowing()
        {
        }

        protected virtual void AfterShowing()
        {
        }

        protected virtual void BeforeHiding()
        {
        }

        protected virtual IEnumerator IE_ShowFX()
        {
            yield break;
        }

        protected virtual IEnumerator IE_HideFX()
        {
            yield break;
        }

        public void Back()
        {
            // A locked panel, or one never pushed and so without a parent, ignores Back.
            if (!isLock && mParent != null)
            {
                mParent.PopPanel(this);
            }
        }

        private void Show(bool pWithFX)
        {
            // Stopping first keeps a hide effect still running from deactivating the panel after
            // it is shown again.
            StopAllCoroutines();
            gameObject.SetActive(true);
            StartCoroutine(IEShow(pWithFX));
        }

        private void Hide(bool pWithFX)
        {
            // Coroutines can't start on an inactive object, so a panel already hidden skips
            // BeforeHiding and its effect.
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(IEHide(pWithFX));
            }
        }

        private IEnumerator IEShow(bool pWithFX)
        {
            BeforeShowing();
            if (pWithFX)
            {
                yield return StartCoroutine(IE_ShowFX());
            }
            AfterShowing();
        }

        private IEnumerator IEHide(bool pWithFX)
        {
            BeforeHiding();
            if (pWithFX)
            {
                yield return StartCoroutine(IE_HideFX());
            }
            gameObject.SetActive(false);
        }
        #endregion

        #region Parent
        protected virtual void OnAnyChildShow()
        {
        }

        protected virtual void OnAnyChildHide()
        {
        }

        // pKeepCurrent: the panels shown stay below the new one; else they are hidden and leave the stack.
        public void PushPanel(PanelController pPanel, bool pKeepCurrent, bool pShowFX = true, bool pHideFX = true)
        {
            if (!pKeepCurrent)
            {
                // A copy is walked because the list shrinks inside the loop; pPanel is spared, so
                // it is not hidden only to be shown again.
                foreach (var panel in mPanelStack.ToArray())
                {
                    if (panel != pPanel)
                    {
                        mPanelStack.Remove(panel);
                        panel.Hide(pHideFX);
                    }
                }
            }

            // Removing then adding moves a panel already stacked to the top; it is shown again
            // only if new to the stack or inactive, so re-pushing a visible panel skips the show
            // hooks.
            bool wasInStack = mPanelStack.Remove(pPanel);
            mPanelStack.Add(pPanel);
            pPanel.mParent = this;
            pPanel.transform.SetAsLastSibling();
            if (!wasInStack || !pPanel.gameObject.activeSelf)
            {
                pPanel.Show(pShowFX);
            }
            OnAnyChildShow();
        }

        public void PushPanelToTop(PanelController pPanel)
        {
            PushPanel(pPanel, true);
        }

        public void PopPanel(PanelController pPanel)
        {
            // Remove returning false means the panel is not in this stack, and then nothing is
            // hidden or raised.
            if (mPanelStack.Remove(pPanel))
            {
                pPanel.Hide(true);
                OnAnyChildHide();
            }
        }

        public void PopAllPanel()
        {
            // Each child hides with its effect, then OnAnyChildHide runs once, even for an empty
            // stack.
            foreach (var panel in mPanelStack)
            {
                panel.Hide(true);
            }
            mPanelStack.Clear();
            OnAnyChildHide();
        }
        #endregion
    }
}
