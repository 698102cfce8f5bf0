/*
 * Checks gameplay rules by booting the game through the GameTest harness and driving the level,
 * tile map, panels and saved data. Private members of Level and TileMapController are read,
 * written and invoked by their string names through Get, Set and Call, so those strings must match
 * the field and method names exactly. Each fact sets the state it needs before calling the code
 * under test, then asserts on the fields that code changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DALVILIO;
using SonicBloom.Koreo;
using UnityEngine;
using Utilities.Common;
using Xunit;

namespace Tests
{
    // The rules the jobs rest on.
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Collide(false) is applied only after the state reaches PLAY, so it acts on the running
        /// level.
        /// </summary>
        static void PlayLevel(int pId)
        {
            StartMain();
            Level.StartAtLevel(LevelData(pId));
            WaitUntil(() => State == GameState.PLAY);
            Collide(false);
        }

        [Fact]
        public void Waves_TakeTheirSizeFromTheChosenRayType_MinimalEarlyAndAfterAFullWave()
        {
            // The first 20 rounds put the trigger index at 0, the start of the music; the other
            // 180 put it halfway through the triggers.
            PlayLevel(2);
            var definition = Level.levelDefinition;
            var triggers = Get<List<float>>(Level, "mTriggersTime");
            var chosen = new HashSet<int>();
            for (int i = 0; i < 200; i++)
            {
                bool early = i < 20;
                Set(Level, "mSpawnTriggerIndex", early ? 0 : triggers.Count / 2);
                // This is read before StartNewWave, so it holds the size of the previous wave.
                int last = Get<int>(Level, "mLastTotalRay");
                Call(Level, "StartNewWave");

                int type = Array.IndexOf(definition.rayTypes, Get<int>(Level, "mCurrentRayType"));
                int total = Get<int>(Level, "mTotalRayOfWave");
                chosen.Add(type);
                Assert.InRange(total, definition.minRaysOfWave[type], definition.maxRaysOfWave[type]);
                // The previous size is compared with the maximum of the newly chosen type; for a
                // type with min 3 and max 6, a previous wave of 6 forces this wave to exactly 3.
                if (early || last == definition.maxRaysOfWave[type])
                {
                    Assert.Equal(definition.minRaysOfWave[type], total);
                }
            }
            // Over 200 waves, three distinct ray types must come up, so every entry of level 2's
            // rayTypes must be reachable.
            Assert.Equal(3, chosen.Count);
        }

        [Fact]
        public void Chances_NeverPickAnEntryWithoutChance()
        {
            for (int i = 0; i < 100; i++)
            {
                // A zero weight must never win: with {0,3,0} only index 1 can be picked, and with
                // {2,0,5} index 1 never can; 100 repetitions make a wrong pick likely to show.
                Assert.Equal(1, TileMapController.CalcRandomWithChances(new float[] { 0, 3, 0 }));
                Assert.NotEqual(1, TileMapController.CalcRandomWithChances(new float[] { 2, 0, 5 }));
            }
        }

        [Fact]
        public void Revive_NeedsAThirdOfTheMusicAndOnlyOnce_AndProgressIsCountedOnTheTriggers()
        {
            StartMain();
            // Before Run, progress is 0 and revive is refused.
            Assert.Equal(0, Level.levelProgress);
            Assert.False(Level.CanRevive());
            Level.Run();
            Collide(false);
            int count = Get<List<float>>(Level, "mTriggersTime").Count;

            // With 40 triggers, ceil(0.33 × 40) = 14, so index 13 refuses revive, 14 allows it,
            // and musicProgress reads 14/40.
            int third = (int)Math.Ceiling(0.33 * count);
            Set(Level, "mSpawnTriggerIndex", third - 1);
            Assert.False(Level.CanRevive());
            Set(Level, "mSpawnTriggerIndex", third);
            Assert.True(Level.CanRevive());
            Assert.Equal(third * 1f / count, Level.musicProgress);

            // Two tiny-laser hides of 10 and 5 leave progress at 10/count rather than 15/count, so
            // the values are not summed. The same value is stored on level 0, the level StartMain
            // begins.
            EventDispatcher.JustRaise(new LaserHideEvent(IDs.LASER_TINY, 10));
            EventDispatcher.JustRaise(new LaserHideEvent(IDs.LASER_TINY, 5));
            Assert.Equal(10f / count, Level.levelProgress);
            Assert.Equal(10f / count, LevelData(0).progress.Value);

            // Once mRevived is set, revive is refused even past the threshold.
            Set(Level, "mRevived", true);
            Assert.False(Level.CanRevive());
        }

        [Fact]
        public void HighestLevel_IsTheFirstNotCompleted_AndAfterTheLastTheGameGoesHome()
        {
            StartMain();
            var group = DataManager.Instance.levelGroup;
            // With levels 0 and 2 completed, the highest level is 1, the first one not completed.
            // Its next level is still 2.
            LevelData(0).completed.Value = true;
            LevelData(2).completed.Value = true;
            Assert.Equal(1, group.GetHighestLevel().id);
            Assert.True(LevelData(1).IsHighestLevel());
            Assert.Equal(2, ((LevelData)Call(LevelData(1), "GetNextLevel")).id);

            // After UnlockAll the last level, 4, is highest and has no next level, so
            // StartNextLevel returns HOME and leaves level 4 current.
            Call(group, "UnlockAll");
            Assert.Equal(4, group.GetHighestLevel().id);
            Assert.Null(Call(LevelData(4), "GetNextLevel"));
            Level.StartAtLevel(LevelData(4));
            WaitUntil(() => State == GameState.PLAY);
            Level.StartNextLevel();
            WaitUntil(() => State == GameState.HOME);
            Assert.Equal(4, Level.level.id);
        }

        [Fact]
        public void TileLayouts_SelectTheirCells()
        {
            StartMain();
            var tiles = UnityEngine.Object.FindObjectOfType<TileMapController>();
            var selective = typeof(TileMapController).GetNestedType("Selective", System.Reflection.BindingFlags.NonPublic);
            // mIndex is set before each call because GetPointsOfLayout reads it as the layout's
            // parameter. Points are shifted by (4,7) onto a grid with x 0..7 and y 0..13, 112
            // cells in all.
            Func<int, int, List<(int x, int y)>> layout = (pType, pIndex) =>
            {
                Set(tiles, "mIndex", pIndex);
                var points = (List<Vector3Int>)Call(tiles, "GetPointsOfLayout", Enum.ToObject(selective, pType));
                return points.Select(p => (p.x + 4, p.y + 7)).ToList();
            };
            // The ring test checks for the rectangle border inset i cells. For i=1, columns 1 and
            // 6 over y 1..12 give 24 cells and rows 1 and 12 add 8 more, 32 in all.
            Func<(int x, int y), int, bool> onRing = (p, i) => (p.x == i || p.x == 7 - i) && p.y >= i && p.y <= 13 - i || (p.y == i || p.y == 13 - i) && p.x >= i && p.x <= 7 - i;

            Assert.Equal(8 * 14, layout(0, 0).Count);
            // Layout 1 with index 1 is exactly the full columns 1 and 6, 2 × 14 = 28 cells.
            Assert.Equal(28, layout(1, 1).Count(p => p.x == 1 || p.x == 6));
            Assert.Equal(28, layout(1, 1).Count);
            Assert.True(layout(2, 2).All(p => p.y == 2 || p.y == 11) && layout(2, 2).Count == 16);
            Assert.True(layout(3, 1).All(p => onRing(p, 1)) && layout(3, 1).Count == 32);
            var chain = layout(4, 1);
            Assert.Equal(56, chain.Count);
            // Layout 4 holds half the grid, and no cell has its right neighbour selected.
            Assert.DoesNotContain(chain, p => chain.Contains((p.x + 1, p.y)));
            Assert.Equal(40 + 24, layout(5, 0).Count);
            Assert.Equal(32 + 16, layout(5, 1).Count);
            // Layout 6 equals layout 4 without ring 1, in the same order.
            Assert.Equal(chain.Where(p => !onRing(p, 1)), layout(6, 1));
            Assert.True(layout(7, 0).All(p => p.x >= 2 && p.x <= 5 && p.y >= 5 && p.y <= 8));
            // The last call set mIndex to 0, so reading 1 shows that layout 7 changes mIndex
            // itself.
            Assert.Equal(1, Get<int>(tiles, "mIndex"));
        }

        [Fact]
        public void CurveTracker_KeepsThePeaksAboveTheAverage()
        {
            var tracker = new CurveKoreoTracker(Resources.Load<Koreography>("Koreo/FirePullUpBabe"), "Curve");
            // Event times are rounded to three decimals so float noise cannot fail the comparison.
            var times = tracker.eventsTime.Take(5).Select(t => (float)Math.Round(t, 3));
            Assert.Equal(new[] { 2f, 3f, 4.5f, 6f, 7f }, times);

            var bumps = new OneOffKoreoTracker(Resources.Load<Koreography>("Koreo/Home"), "Bump");
            Assert.Equal(new[] { 0.5f, 1f, 1.5f }, bumps.eventsTime.Take(3));
            // A track that yields no one-off events leaves eventsTime null, not empty.
            Assert.Null(new OneOffKoreoTracker(Resources.Load<Koreography>("Koreo/Home"), "Curve").eventsTime);
        }

        [Fact]
        public void PanelStack_OverlaysKeepTheScreen_ScreensReplaceIt_LockedPanelsStay()
        {
            StartMain();
            var main = MainPanel.instance;
            main.ShowSettingPanel();
            // Each Wait(0.3f) lets the panel transition finish before the scene is searched.
            Wait(0.3f);
            Assert.NotNull(Find("homePanel"));
            Assert.Equal("mSettingPanel(Clone)", main.topPanel.name);
            // An overlay keeps the home panel, with the black layer placed directly below it.
            Assert.True(Find("btnBlackLayer").transform.GetSiblingIndex() == main.topPanel.transform.GetSiblingIndex() - 1);

            main.ShowHomePanel();
            Wait(0.3f);
            Assert.Equal(main.homePanel, main.topPanel);
            Assert.Null(Find("mSettingPanel(Clone)"));
            Assert.Null(Find("btnBlackLayer"));

            main.ShowSettingPanel();
            // A locked top panel ignores clicks on the black layer; once unlocked, the same click
            // closes it.
            main.topPanel.isLock = true;
            Type("click btnBlackLayer");
            Wait(0.3f);
            Assert.Equal("mSettingPanel(Clone)", main.topPanel.name);
            main.topPanel.isLock = false;
            Type("click btnBlackLayer");
            Wait(0.3f);
            Assert.Equal(main.homePanel, main.topPanel);
            main.ShowSettingPanel();

            // A full screen replaces the whole stack, removing both home and the open settings
            // overlay.
            main.ShowGamePlayPanel();
            Wait(0.3f);
            Assert.Null(Find("homePanel"));
            Assert.Null(Find("mSettingPanel(Clone)"));
            main.PopAllPanel();
            Wait(0.3f);
            Assert.Null(main.topPanel);
            Assert.Null(Find("mGamePlayPanel(Clone)"));
        }

        [Fact]
        public void SavedData_KeepsEachValueUnderItsGroupPath_InAnyCulture_WrittenWhenAsked()
        {
            var culture = CultureInfo.CurrentCulture;
            // German formatting writes 0.25 as "0,25", so the save must round-trip across
            // cultures. The finally block restores the previous culture for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                StartMain();
                LevelData(1).progress.Value = 0.25f;
                LevelData(1).completed.Value = true;
                // Save(false) writes nothing, so the values are back to defaults after a restart.
                DataManager.Instance.Save(false);
                StartMain();
                Assert.Equal(0f, LevelData(1).progress.Value);

                LevelData(1).progress.Value = 0.25f;
                LevelData(1).completed.Value = true;
                DataManager.Instance.Save(true);
                StartMain();
                Assert.Equal(0.25f, LevelData(1).progress.Value);
                Assert.True(LevelData(1).completed.Value);
                // Level 0 keeps its defaults, so each value is stored separately per level.
                Assert.False(LevelData(0).completed.Value);
                Assert.Equal(0f, LevelData(0).progress.Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
