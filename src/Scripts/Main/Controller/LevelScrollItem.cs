/*
 * One row of the level list. Each time the row is reused for an index, it loads that level and
 * updates the label, lock icon, play button and glow tint. Pressing play starts the row's current
 * level. The label shows a 1-based level number, plus the music name once the level is completed.
 */
using System.Collections.Generic;
using Utilities;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern.Data;
using Utilities.Pattern.UI;

namespace DALVILIO
{
    public class LevelScrollItem : OptimizedScrollItem
    {
        [SerializeField] private Sprite mSptLockIcon;
        [SerializeField] private Sprite mSptUnlockIcon;
        [SerializeField] private Image mImgLock;
        [SerializeField] private Text mTxtLevel;
        [SerializeField] private SimpleButton mPlayButton;

        private List<GlowingSprite> mGlowingSprites;

        private LevelData mLevel;

        private void Start()
        {
            this.mGlowingSprites = gameObject.FindComponentsInChildren<GlowingSprite>();
            this.mPlayButton.onClick.AddListener(BtnEnter_Pressed);
        }

        public override void UpdateContent(int pIndex)
        {
            base.UpdateContent(pIndex);
            this.mLevel = MainPanel.instance.levelListPanel.GetLevel(pIndex);

            if (mLevel.completed.Value)
            {
                var music = LevelsCollection.instance.GetMusic(mLevel.baseData.musicId);
                // The music name is shown only for completed levels, with the id shifted to a
                // 1-based number.
                this.mTxtLevel.text = string.Format("Lvl {0}: {1}", this.mLevel.id + 1, music.name);
            }
            else{
                this.mTxtLevel.text = string.Format("Lvl {0}", this.mLevel.id + 1);
            }

            // Completed levels and the current frontier level appear unlocked and playable. All
            // later levels stay locked.
            this.mImgLock.sprite = mLevel.completed.Value || mLevel.IsHighestLevel() ? mSptUnlockIcon : mSptLockIcon;

            this.mPlayButton.enabled = mLevel.completed.Value || mLevel.IsHighestLevel();

            if (this.mGlowingSprites != null)
            {
                var colors = LevelController.Instance.GetColors();
                foreach (var glow in mGlowingSprites)
                {
                    // Uses the same halfway blend of the two ball colors as the list panel.
                    glow.GetImage().color = Color.Lerp(colors[0], colors[1], 0.5f);
                }
            }
        }

        private void BtnEnter_Pressed()
        {
            LevelController.Instance.StartAtLevel(mLevel);
        }
    }
}
