using System.Collections.Generic;
using System.IO;
using System.Linq;
using DALVILIO;
using EasyMobile;
using Jbooth;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Utilities.Common;
using Utilities.Components;
using Xunit;

namespace Tests
{
    // One test a job of the game, as a player runs it.
    public class JobTests : GameTest
    {
        public override void Dispose()
        {
            InAppPurchasing.SetOwnedForTest("NoAds", false);
            Advertising.ResetRemoveAds();
            base.Dispose();
        }

        [Fact]
        public void Start_SplashLoadsMainAndTheHomeShowsTheHighestLevel()
        {
            Engine.LoadScene("Splash");
            Wait(0.9f);
            Assert.Null(Object.FindObjectOfType<GameManager>());
            Wait(0.3f);

            Assert.Equal(GameState.HOME, State);
            Assert.NotNull(Find("homePanel"));
            Assert.Equal("1", Text("mTxtCurrentLevel"));
            var music = AudioController.instance.GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.Equal("Home", music.clip.name);
        }

        [Fact]
        public void Play_RunsTheLevelAndSpawnsLasersOnTheSongsEvents()
        {
            StartMain();
            Wait(1f);
            Assert.Contains("can't be clicked", Type("click mBtnPlay"));
            Wait(1.1f);
            Type("click mBtnPlay");
            Collide(false);

            Assert.Equal(GameState.PLAY, State);
            Assert.NotNull(Find("mGamePlayPanel(Clone)"));
            var music = AudioController.instance.GetComponent<AudioSource>();
            Assert.Equal("DigitalEspionage", music.clip.name);
            var triggers = Get<List<float>>(Level, "mTriggersTime");
            Assert.Equal(2f, triggers[0]);
            Assert.Empty(Lasers);
            WaitUntil(() => Get<float>(Level, "mElapsedTime") >= triggers[2], 5);
            Assert.InRange(Get<float>(Level, "mElapsedTime") - music.time, -0.05f, 0.05f);
            Assert.NotEmpty(Lasers);
            Assert.All(Lasers, l => Assert.Equal(IDs.LASER_TINY, l.laserType));
            Assert.Contains("关卡 1", Text("mTxtLevel"));
            Assert.Contains("Digital Espionage", Text("mTxtSong"));
        }

        [Fact]
        public void Steer_DraggingTurnsTheBalls_WithTheMouseOrATouchOnAndroid()
        {
            Play();
            var right = Player.transform.right;
            Type("press 540 960");
            Type("drag 900 960");
            Type("release");
            Assert.True(right != Player.transform.right);

            Application.platform = RuntimePlatform.Android;
            right = Player.transform.right;
            Type("press 540 960");
            Type("drag 540 1400");
            Assert.True(right != Player.transform.right);
        }

        [Fact]
        public void Hit_ABallDestroysALaserOfItsColour()
        {
            Play();
            var laser = Hit(true);

            Assert.All(laser.GetComponentsInChildren<RayController>(true), r => Assert.False(r.gameObject.activeSelf));
            Assert.True(Level.levelProgress > 0);
            Assert.True(Shown().Any(go => go.name.StartsWith("mShockWaveFX") && go.GetComponent<CFX_ParticleController>().fx.isPlaying));
            Assert.True(Logged("Handheld.Vibrate"));
            Wait(2.6f);
            Assert.False(laser.gameObject.activeSelf);
            Assert.Equal(GameState.PLAY, State);
        }

        [Fact]
        public void Hit_ALaserOfAnotherColourKillsThePlayer()
        {
            Play();
            Hit(false);

            Assert.Equal(1, DataManager.Instance.playerGroup.deadCounter);
            Wait(2.4f);
            Assert.Equal(GameState.PLAY, State);
            Wait(0.2f);
            Assert.Equal(GameState.GAMEOVER, State);
            Assert.Equal("GAMEOVER", Text("mTxtState"));
        }

        [Fact]
        public void Laser_ReachingItsEndHidesAndCountsTowardProgress()
        {
            Play();
            WaitUntil(() => Lasers.Any());
            var laser = Lasers.First();
            Wait(3.1f);

            Assert.False(laser.gameObject.activeSelf);
            Assert.True(Level.levelProgress > 0);
            Assert.Equal(Level.levelProgress, LevelData(0).progress.Value);
        }

        [Fact]
        public void Background_BumpsOnTheSongsEvents_AndScalesAtHalfTheMusic()
        {
            Play();
            var tiles = Object.FindObjectOfType<TileMapController>();
            var layer2 = Get<TileMapAnimationController>(tiles, "mBgTilemapController_layer2").tileMap;
            WaitUntil(() => layer2.gameObject.activeSelf && layer2.color.a > 0, 3);

            WaitUntil(() => Level.musicProgress >= 0.5f);
            Wait(0.2f);
            Assert.True(tiles.transform.localScale.x > 1);
        }

        [Fact]
        public void Background_BumpsOnTheCurvesPeaks()
        {
            StartMain();
            Level.StartAtLevel(LevelData(1));
            WaitUntil(() => State == GameState.PLAY);
            Collide(false);

            var peaks = AudioController.instance.GetEventsTime();
            var music = AudioController.instance.GetComponent<AudioSource>();
            WaitUntil(() => music.time > peaks[1]);
            Assert.True(AudioController.instance.GetAudioEventIndex() >= 2);
            Assert.True(Get<float>(AudioController.instance, "mLastimeFX") > 0);
        }

        [Fact]
        public void Complete_SavesTheLevelAndStartsTheNextOne()
        {
            Play();
            WaitUntil(() => Text("mTxtComplete") != null, 40);

            Assert.Equal("完成关卡 1", Text("mTxtComplete"));
            WaitUntil(() => LevelData(0).completed.Value, 5);
            Assert.Equal(1, DataManager.Instance.playerGroup.playCounter);
            Assert.True(Logged("report score 1"));
            Assert.True(Get<CFX_ParticleController>(Object.FindObjectOfType<BackgroundController>(), "mCompleteVFX").fx.isPlaying);
            Assert.Contains("\"2.0.0.0\":\"True\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "game.json")));
            WaitUntil(() => State == GameState.PLAY, 5);
            Assert.Equal(1, Level.level.id);
        }

        [Fact]
        public void Complete_OfALowerLevelOffersNextOrHome_AndEveryThirdPlayPastLevel4ShowsAnInterstitial()
        {
            StartMain();
            for (int i = 0; i < 4; i++)
            {
                LevelData(i).completed.Value = true;
            }
            DataManager.Instance.playerGroup.playCounter = 1;
            Level.StartAtLevel(LevelData(3));
            WaitUntil(() => State == GameState.PLAY);
            Collide(false);
            WaitUntil(() => State == GameState.COMPLETE, 40);

            Assert.False(Logged("show interstitial"));
            Wait(0.5f);
            Assert.True(Clickable("mBtnNextLevel"));
            Type("click mBtnNextLevel");
            WaitUntil(() => State == GameState.PLAY);
            Assert.Equal(4, Level.level.id);

            WaitUntil(() => State == GameState.HOME, 40);
            Assert.True(Logged("show interstitial"));
            Assert.Equal(3, DataManager.Instance.playerGroup.playCounter);
        }

        [Fact]
        public void Gameover_BeforeAThirdOfTheMusic_OffersRestartAndHomeAndAnInterstitial()
        {
            Play();
            Hit(false);
            WaitUntil(() => State == GameState.GAMEOVER);
            Wait(0.3f);

            Assert.Null(Find("mBtnContinue"));
            Assert.True(Clickable("mBtnRestart"));
            Assert.True(Clickable("mBtnBackHome"));
            Assert.True(Logged("show interstitial"));
        }

        [Fact]
        public void Gameover_PastAThirdOfTheMusic_CountsDownTheContinueFor8Seconds()
        {
            Play();
            WaitUntil(() => Level.musicProgress >= 0.34f);
            Hit(false);
            WaitUntil(() => State == GameState.GAMEOVER);
            Wait(0.3f);

            Assert.True(Clickable("mBtnContinue"));
            Assert.Null(Find("mBtnRestart"));
            var countdown = Find("mImgContinueCountdown").GetComponent<Image>();
            Assert.InRange(countdown.fillAmount, 0.9f, 1f);
            Wait(8.2f);
            Assert.False(Clickable("mBtnContinue"));
            Assert.True(Clickable("mBtnRestart"));
            Assert.Single(mLogs, l => l.Contains("show interstitial"));
        }

        [Fact]
        public void Revive_ResumesFromTheLastSpawnPointWithTheMusicSoughtBack()
        {
            Play();
            WaitUntil(() => Level.musicProgress >= 0.34f);
            Hit(false);
            var history = Get<List<SpawnHistory>>(Level, "mSpawnHistory").Last();
            WaitUntil(() => State == GameState.GAMEOVER);
            Wait(0.3f);
            Type("click mBtnContinue");

            Assert.True(Logged("rewarded"));
            Assert.Equal(GameState.LOADING, State);
            WaitUntil(() => State == GameState.PLAY);
            Assert.Equal(history.spawnTriggerIndex, Get<int>(Level, "mSpawnTriggerIndex"));
            Assert.InRange(AudioController.instance.GetComponent<AudioSource>().timeSamples, history.sampleRate, history.sampleRate + 2000);
            Assert.False(Level.CanRevive());
        }

        [Fact]
        public void Restart_PlaysTheLevelAgain_AndBackHomeShowsTheHome()
        {
            Play();
            Hit(false);
            WaitUntil(() => Clickable("mBtnRestart"));
            Type("click mBtnRestart");
            WaitUntil(() => State == GameState.PLAY);
            Assert.Equal(0, Level.musicProgress);

            Collide(false);
            Hit(false);
            WaitUntil(() => Clickable("mBtnBackHome"));
            Type("click mBtnBackHome");
            WaitUntil(() => State == GameState.HOME);
            Wait(0.3f);
            Assert.NotNull(Find("homePanel"));
            Assert.Null(Find("mGameoverPanel(Clone)"));
        }

        [Fact]
        public void Pause_OnLosingFocusFreezesThePlay_AndContinueResumes()
        {
            Play();
            WaitUntil(() => Lasers.Any());
            var laser = Get<Transform>(Lasers.First(), "mLaser");
            Type("focus off");
            Wait(0.3f);

            Assert.Equal(GameState.PAUSE, State);
            Assert.NotNull(Find("mPausePanel(Clone)"));
            var music = AudioController.instance.GetComponent<AudioSource>();
            Assert.False(music.isPlaying);
            var position = laser.position;
            var right = Player.transform.right;
            Type("press 540 960");
            Type("drag 900 960");
            Type("release");
            Wait(1);
            Assert.True(position == laser.position);
            Assert.True(right == Player.transform.right);

            Type("click mBtnContinue");
            Assert.Equal(GameState.PLAY, State);
            Assert.True(music.isPlaying);
        }

        [Fact]
        public void LevelList_ShowsLocksAndPlaysOnlyCompletedOrHighestLevels()
        {
            StartMain();
            LevelData(0).completed.Value = true;
            Wait(2);
            Type("click mBtnAllLevels");
            Wait(0.3f);

            var items = Shown().Select(go => go.GetComponent<LevelScrollItem>()).Where(i => i != null).ToList();
            Assert.Equal(new[] { "Lvl 1: Digital Espionage", "Lvl 2", "Lvl 3", "Lvl 4", "Lvl 5" }, items.Select(i => Get<Text>(i, "mTxtLevel").text));
            Assert.Equal(new[] { "mSptUnlockIcon", "mSptUnlockIcon", "mSptLockIcon" }, items.Take(3).Select(i => Get<Image>(i, "mImgLock").sprite.name));
            Assert.Contains("can't be clicked", Type("click mPlayButton 3"));
            Type("click mPlayButton 2");
            WaitUntil(() => State == GameState.PLAY);
            Assert.Equal(1, Level.level.id);
        }

        [Fact]
        public void Settings_AreToggledSavedAndTakeEffect()
        {
            StartMain();
            Type("click mBtnSettingPanel");
            Wait(0.3f);
            Type("click mBtnMusic");
            Type("click mBtnSFX");
            Type("click mBtnVibration");
            Type("click mBtnCameraFX");
            Type("click mBtnLeaderboard");

            Assert.Equal("Music: OFF", Find("mBtnMusic").GetComponent<SimpleTMPButton>().label.text);
            Assert.Equal("Sfx: OFF", Find("mBtnSFX").GetComponent<SimpleTMPButton>().label.text);
            Assert.Equal("mSptVibrationOff", Find("mImgVibrationIcon").GetComponent<Image>().sprite.name);
            Assert.True(AudioController.instance.GetComponent<AudioSource>().mute);
            Assert.True(AudioController.instance.fxSource.mute);
            Assert.False(Object.FindObjectOfType<DistortionImageEffect>().enabled);
            Assert.True(Logged("show leaderboard"));
            mLogs.Clear();
            AdManager.Instance.Snake(250);
            Assert.False(Logged("Handheld.Vibrate"));
            Assert.Contains("\"1.2\":\"False\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "game.json")));

            Type("click btnBlackLayer");
            Wait(0.3f);
            Assert.Null(Find("mSettingPanel(Clone)"));
        }

        [Fact]
        public void NoAds_TheStoreAnswersUnpaid_AndAnOwnedProductOrARestoreRemovesAds()
        {
            StartMain();
            Wait(2);
            Type("click mBtnNoAds");
            Assert.True(Logged("purchase failed"));
            Assert.False(DataManager.Instance.playerGroup.removedAds);

            InAppPurchasing.SetOwnedForTest("NoAds");
            Type("click mBtnNoAds");
            Assert.True(DataManager.Instance.playerGroup.removedAds);
            Assert.False(Clickable("mBtnNoAds"));
            Assert.Equal(0.6f, Find("mBtnNoAds").GetComponent<CanvasGroup>().alpha);

            StartMain();
            Assert.False(DataManager.Instance.playerGroup.removedAds);
            IAPManager.Instance.RestorePurchase();
            Wait(0.1f);
            Assert.True(DataManager.Instance.playerGroup.removedAds);
            Assert.True(Logged("Restore Completed"));
        }

        [Fact]
        public void QuitPopup_OnTheBackKey_NoClosesAndYesQuits()
        {
            StartMain();
            Type("key Escape");
            Wait(0.3f);
            Assert.Equal("DO YOU WANT TO QUIT?", Text("mTxtMessage"));
            Type("click mBtnNo");
            Wait(0.3f);
            Assert.Null(Find("mMessagePopup(Clone)"));

            Type("key Escape");
            Wait(0.3f);
            Type("click mBtnYes");
            Assert.True(Logged("Application.Quit"));
        }

        class Faulty : MonoBehaviour
        {
            void Update()
            {
                throw new System.InvalidOperationException("broken");
            }
        }

        [Fact]
        public void SystemPopup_ShowsAnExceptionOnTopLocked_AndQuitQuits()
        {
            StartMain();
            var faulty = new GameObject("faulty").AddComponent<Faulty>();
            Engine.Step();
            Object.Destroy(faulty.gameObject);
            Wait(0.3f);

            Assert.StartsWith("LOG ENTRY: InvalidOperationException: broken", Text("mTxtMessage"));
            Assert.Equal(MainPanel.instance.topPanel.name, "mSystemPopup(Clone)");
            Type("click btnBlackLayer");
            Assert.NotNull(Find("mSystemPopup(Clone)"));
            Type("click mBtnQuit");
            Assert.True(Logged("Application.Quit"));
        }

        [Fact]
        public void SavedData_IsLoadedOnTheNextStart()
        {
            StartMain();
            var data = DataManager.Instance;
            data.playerGroup.deadCounter = 3;
            data.playerGroup.removedAds = true;
            data.configGroup.EnableSFX(false);
            LevelData(0).completed.Value = true;
            LevelData(1).progress.Value = 0.5f;
            Application.Quit();

            StartMain();
            data = DataManager.Instance;
            Assert.Equal(3, data.playerGroup.deadCounter);
            Assert.True(data.playerGroup.removedAds);
            Assert.False(data.configGroup.enableSfx);
            Assert.Equal(0.5f, LevelData(1).progress.Value);
            Assert.Equal("2", Text("mTxtCurrentLevel"));
            Assert.Equal(0.5f, Find("mImgCurrentProgress").GetComponent<Image>().fillAmount);
        }

        [Fact]
        public void Camera_ShakesAndBenchmarksTheDistortionEffect()
        {
            StartMain();
            var camera = MainCamera.Instance;
            camera.Shake();
            Wait(0.1f);
            Assert.True(camera.transform.right != Vector3.right);
            Wait(0.2f);
            Assert.True(camera.transform.right == Vector3.right);

            DataManager.Instance.configGroup.EnableDistortionFX(false);
            Wait(12);
            Assert.True(Logged("Result:60"));
            Assert.True(camera.disortionFX.enabled);
            Assert.True(DataManager.Instance.configGroup.enableDisortionFX);
        }

        [Fact]
        public void RateUs_AndTheDebugWidget_AndInitData()
        {
            StartMain();
            Type("click mBtnRateUs");
            Assert.True(Logged("request rating"));

            var widget = new GameObject("debug").AddComponent<DebugWidget>();
            widget.showFps = true;
            widget.txtFps = widget.gameObject.AddComponent<Text>();
            Wait(1.1f);
            Assert.Equal("FPS: 60", widget.txtFps.text);

            LevelsCollection.instance.musics = null;
            LevelsCollection.instance.InitData();
            Assert.Equal(new[] { "Digital Espionage", "Fire (Pull Up Babe)", "Error 404" }, LevelsCollection.instance.musics.Select(m => m.name));
        }

        [Fact]
        public void LaserEditorHelpers_LayOutThePath()
        {
            StartMain();
            var laser = Object.Instantiate(Get<LaserRoutine>(Level, "mWallLaserPrefab"));
            var start = Get<Transform>(laser, "mStartPoint");
            var end = Get<Transform>(laser, "mEndPoint");
            var beam = Get<Transform>(laser, "mLaser");

            laser.transform.position = new Vector3(1, 0);
            laser.AutoArangePoints();
            Assert.True(start.position == new Vector3(-11, 0) && end.position == new Vector3(13, 0));
            laser.RotateFollowPath();
            Assert.True(beam.right == Vector3.right);
            laser.Rotate90Path();
            Assert.True(beam.right == Vector3.up);
            start.position = new Vector3(-3, 3);
            end.position = new Vector3(3, -3);
            laser.RotateFollowPath();
            Assert.True(beam.right == new Vector3(1, -1) * Mathf.Sqrt(0.5f));
            laser.Rotate90Path();
            Assert.True(beam.right == new Vector3(1, 1) * Mathf.Sqrt(0.5f));

            start.position = new Vector3(3, 1);
            laser.CorrectLengthFollowX();
            Assert.Equal(12f, start.position.magnitude, 3);
            Assert.True(end.position == new Vector3(2 - 3, -start.position.y));
            start.position = new Vector3(-1, -5);
            laser.CorrectLengthFollowY();
            Assert.True(start.position == new Vector3(-Mathf.Sqrt(119), -5));
            laser.SwithStartEnd();
            Assert.True(end.position == new Vector3(-Mathf.Sqrt(119), -5));
        }
    }
}
