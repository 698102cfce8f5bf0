/*
 * Registers two scene builders with the engine and, for Main, builds the managers, camera,
 * background, level (with laser and player prefabs) and UI canvas in code. Child objects are
 * created and put into the owners' fields, private ones included, by reflection (Add, Set). Wire
 * then fills every serialized component or sprite field that is still null with a new child or
 * sprite, recursing into each child. Order matters: a field set by hand before Wire keeps its
 * value, because Wire only fills nulls. Objects passed to Prefab are registered with the engine
 * after they are built.
 */
using System;
using System.Reflection;
using DALVILIO;
using Jbooth;
using SonicBloom.Koreo;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern.UI;

namespace Example
{
    // The host's part: builds the Splash and Main scenes and their prefabs as the scene files would hold them.
    // Each object is named after the field that holds it.
    public static class Scenes
    {
        /// <summary>
        /// Includes non-public fields, because most scene references here are private serialized
        /// fields.
        /// </summary>
        const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Register()
        {
            // Splash is one object; Main is built by BuildMain when that scene loads.
            Engine.RegisterScene("Splash", () => new GameObject("Splash").AddComponent<Splash>());
            Engine.RegisterScene("Main", BuildMain);
        }

        #region Main scene
        static void BuildMain()
        {
            new GameObject("GameManager").AddComponent<GameManager>();
            new GameObject("DataManager").AddComponent<DataManager>();
            new GameObject("IAPManager").AddComponent<IAPManager>();
            new GameObject("AdManager").AddComponent<AdManager>();
            new GameObject("Koreographer").AddComponent<Koreographer>();

            var audio = new GameObject("AudioController").AddComponent<AudioController>();
            Add<AudioSource>(audio, "fxSource");
            foreach (var clip in new[] { "burstSound", "rotationSound", "completeSound" })
            {
                // Each clip is 44100 samples at 44100 per second, so one second long.
                Set(audio, clip, new AudioClip { name = clip, frequency = 44100, samples = 44100 });
            }

            var camera = new GameObject("Main Camera").AddComponent<MainCamera>();
            camera.gameObject.AddComponent<Camera>();
            camera.disortionFX = camera.gameObject.AddComponent<DistortionImageEffect>();

            var background = new GameObject("BackgroundController").AddComponent<BackgroundController>();
            // The tile map controller is created as a field of the background and then filled with
            // its layers.
            BuildTileMaps(Add<TileMapController>(background, "mTileMapController"));
            var shockWave = Add<CFX_ParticleController>(background, "mShockWaveFX");
            // Set before Wire, so Wire leaves it alone; with 1 second, Play hides the shock wave
            // one second after it starts.
            Set(shockWave, "mLifeTime", 1f);
            // Wiring the shock wave creates its fx child; the background is wired after it and
            // keeps the fields already set.
            Wire(shockWave);
            Wire(background);

            var level = new GameObject("LevelController").AddComponent<LevelController>();
            Set(level, "mBackgroundController", background);
            // Lasers differ by ray offset and length: offset 0 gives one centred ray, a positive
            // offset gives two rays at plus and minus the offset. The hole laser has rays at 7.25
            // and -7.25, each 9.5 long.
            Set(level, "mWallLaserPrefab", BuildLaser("mWallLaserPrefab", 0, 24f));
            Set(level, "mTinyLaserPrefab", BuildLaser("mTinyLaserPrefab", 0, 3f));
            Set(level, "mHoleLaserPrefab", BuildLaser("mHoleLaserPrefab", 7.25f, 9.5f));
            Set(level, "mPlayerController", BuildPlayer());

            BuildCanvas();
        }

        static void BuildTileMaps(TileMapController pController)
        {
            Add<Grid>(pController, "mGrid", null);
            foreach (var layer in new[] { "ground", "layer0", "layer1", "layer2" })
            {
                // Each layer's controller goes into the field named after the layer, e.g.
                // mBgTilemapController_layer1.
                var tiles = Add<TileMapAnimationController>(pController, "mBgTilemapController_" + layer);
                tiles.tileMap = tiles.gameObject.AddComponent<Tilemap>();
                // Origin (-4,-7) and size (8,14) cover cells x -4 to 3 and y -7 to 6.
                tiles.tileMap.origin = new Vector3Int(-4, -7, 0);
                tiles.tileMap.size = new Vector3Int(8, 14, 1);
                tiles.fx = tiles.gameObject.AddComponent<CFX_Animation>();
                tiles.fx.animator = tiles.gameObject.AddComponent<Animator>();
            }
            // The ground layer's tilemap also becomes the controller's ground map, so it is read
            // back after the loop has made it.
            var ground = (TileMapAnimationController)Get(pController, "mBgTilemapController_ground");
            Set(pController, "mGroundTileMap", ground.tileMap);
        }

        // A laser sweeps its beam from its start point to its end point; each ray is a bar across the path.
        static LaserRoutine BuildLaser(string pName, float pRayOffset, float pRayLength)
        {
            var laser = new GameObject(pName).AddComponent<LaserRoutine>();
            var beam = Add<Transform>(laser, "mLaser");
            // One ray when the offset is 0, two when it is positive.
            var rays = new RayController[pRayOffset > 0 ? 2 : 1];
            var renderers = new SpriteRenderer[rays.Length];
            for (int i = 0; i < rays.Length; i++)
            {
                var ray = Child<RayController>(beam, "ray" + i);
                // Ray 0 sits at +offset and ray 1 at -offset; with offset 0 the single ray is
                // centred.
                ray.transform.localPosition = new Vector3(i == 0 ? pRayOffset : -pRayOffset, 0);
                ray.gameObject.tag = "Enemy";
                ray.laserRoutine = laser;
                // The collider spans pRayLength along x and 0.3 along y.
                ray.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(pRayLength, 0.3f);
                renderers[i] = ray.gameObject.AddComponent<SpriteRenderer>();
                renderers[i].color = new Color(1, 1, 1, 0.6f);
                rays[i] = ray;
            }
            // Rays, renderers and core are set before Wire, so Wire only adds the laser's
            // remaining fields.
            Set(laser, "mRayControllers", rays);
            Set(laser, "mOuterRenderers", renderers);
            Set(laser, "mCoreRenderers", new[] { Child<SpriteRenderer>(beam, "core") });
            var particles = Add<Transform>(laser, "mParticleContainer");
            Set(laser, "mParticleSystems", new[] { particles.gameObject.AddComponent<CFX_Particle>() });
            Wire(laser);
            laser.AutoArangePoints();
            laser.Rotate90Path();
            // Registered as a prefab and returned for the level controller's field.
            return Prefab(laser);
        }

        static PlayerController BuildPlayer()
        {
            var player = new GameObject("mPlayerController").AddComponent<PlayerController>();
            Set(player, "mRotateSpeedMobile", 1200f);
            var anim = Add<PlayerAnimation>(player, "mAnim");
            Set(anim, "mAnimator", anim.gameObject.AddComponent<Animator>());
            foreach (var name in new[] { "mBall1", "mBall2" })
            {
                var ball = Add<BallController>(player, name);
                // The two balls are mirrored at x 1.5 and -1.5, 3 units apart, each with a 0.35
                // radius collider.
                ball.transform.localPosition = new Vector3(name == "mBall1" ? 1.5f : -1.5f, 0);
                ball.gameObject.AddComponent<CircleCollider2D>().radius = 0.35f;
                Set(ball, "mMainRenderers", new[] { ball.gameObject.AddComponent<SpriteRenderer>() });
                var highlight = Child<SpriteRenderer>(ball.transform, "highlight");
                highlight.color = new Color(1, 1, 1, 0.5f);
                Set(ball, "mHighlightRenderers", new[] { highlight });
                // Each ball is wired after its renderers are set, so Wire keeps them and fills
                // only the rest.
                Wire(ball);
            }
            // The player is wired last; mAnim and both balls already exist, so only its other
            // fields are filled.
            Wire(player);
            return Prefab(player);
        }
        #endregion

        #region UI
        static void BuildCanvas()
        {
            // The canvas has no component of its own; every panel hangs under MainPanel.
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            var main = Child<MainPanel>(canvas.transform, "MainPanel");
            Add<Button>(main, "btnBlackLayer");
            var debugWidget = Add<DebugWidget>(main, "debugWidget");
            debugWidget.txtFps = Child<Text>(debugWidget.transform, "txtFps");

            var home = Add<HomePanel>(main, "homePanel");
            // Wiring creates the home panel's mPointer, mPointerStart and mPointerEnd children,
            // which the next lines need to exist.
            Wire(home);
            Get<RectTransform>(home, "mPointer").gameObject.AddComponent<CanvasGroup>();
            // Pointer start and end sit at (-2,-3) and (2,-3), 4 units apart.
            Get<RectTransform>(home, "mPointerStart").position = new Vector3(-2, -3);
            Get<RectTransform>(home, "mPointerEnd").position = new Vector3(2, -3);

            var gamePlay = Panel<GamePlayPanel>(main, "mGamePlayPanel");
            // mImgProcess goes under a progressBar child rather than directly under the panel.
            Add<Image>(gamePlay, "mImgProcess", Child<RectTransform>(gamePlay.transform, "progressBar"));
            // The curve rises from 0 to 1 by 0.2, holds until 0.8 and falls back to 0 at 1.
            Set(gamePlay, "mLevelNameAnim", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(0.8f, 1), new Keyframe(1, 0)));

            var levels = Panel<LevelListPanel>(main, "mLevelListPanel");
            var item = new GameObject("LevelScrollItem", typeof(RectTransform)).AddComponent<LevelScrollItem>();
            Wire(item);
            // The scroll view's item prefab is the LevelScrollItem; Initialize copies it once per
            // index.
            Set(Add<OptimizedVerticalScrollView>(levels, "mScrollView"), "mItemPrefab", Prefab(item));

            var gameover = Panel<GameoverPanel>(main, "mGameoverPanel");
            // The continue button and countdown image sit under one CanvasGroup, so the group
            // covers both.
            var group = Add<CanvasGroup>(gameover, "mGroupContinueButton");
            Add<SimpleTMPButton>(gameover, "mBtnContinue", group.transform);
            Add<Image>(gameover, "mImgContinueCountdown", group.transform);

            // The Panel calls in this array create and store the remaining panels. Each panel,
            // including the three filled by hand above, is wired, gets a glow child, starts
            // inactive and is registered as a prefab.
            foreach (var panel in new PanelController[] { gamePlay, levels, gameover, Panel<SettingPanel>(main, "mSettingPanel"),
                Panel<PausePanel>(main, "mPausePanel"), Panel<MessagePopup>(main, "mMessagePopup"),
                Panel<NextLevelPanel>(main, "mNextLevelPanel"), Panel<SystemPopup>(main, "mSystemPopup") })
            {
                Wire(panel);
                Child<GlowingSprite>(panel.transform, "glow");
                panel.gameObject.SetActive(false);
                Prefab(panel);
            }
        }

        static T Panel<T>(MainPanel pMain, string pField) where T : PanelController
        {
            // The panel object is named after MainPanel's field and stored in it.
            var panel = new GameObject(pField, typeof(RectTransform)).AddComponent<T>();
            Set(pMain, pField, panel);
            return panel;
        }
        #endregion

        #region Helpers
        static T Prefab<T>(T pComponent) where T : Component
        {
            // Returns the component so a call can be passed straight into Set.
            Engine.MakePrefab(pComponent.gameObject);
            return pComponent;
        }

        static T Child<T>(Transform pParent, string pName) where T : Component
        {
            return (T)Child(pParent, pName, typeof(T));
        }

        static Component Child(Transform pParent, string pName, Type pType)
        {
            // Every child gets a RectTransform, so UI and world objects are made the same way.
            var go = new GameObject(pName, typeof(RectTransform));
            // worldPositionStays false keeps the child at local position zero under its parent.
            go.transform.SetParent(pParent, false);
            // A request for Transform or RectTransform returns the object's own transform, since a
            // GameObject can hold only one.
            return typeof(Transform).IsAssignableFrom(pType) ? go.transform : go.AddComponent(pType);
        }

        // Makes a child named after pOwner's field pField under pParent (default: the owner) and puts it in the field.
        static T Add<T>(Component pOwner, string pField, Transform pParent = null) where T : Component
        {
            // With no parent given, the child goes under the owner itself.
            var component = Child<T>(pParent ?? pOwner.transform, pField);
            Set(pOwner, pField, component);
            return component;
        }

        // Fills every empty serialized field of a component type with a new child (or a blank sprite), recursively,
        // through the game's own classes.
        static void Wire(Component pOwner)
        {
            // Walks the type and its base types as long as they come from the game's assembly, so
            // Unity's own base classes are not touched.
            for (var type = pOwner.GetType(); type.Assembly == typeof(GameManager).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(FIELDS | BindingFlags.DeclaredOnly))
                {
                    // Skips private fields without SerializeField and any field that already has a
                    // value; this is what keeps fields set by hand.
                    if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(pOwner) != null)
                    {
                        continue;
                    }
                    if (field.FieldType == typeof(Sprite))
                    {
                        // A sprite field gets an empty sprite named after the field.
                        field.SetValue(pOwner, new Sprite { name = field.Name });
                    }
                    else if (typeof(Component).IsAssignableFrom(field.FieldType))
                    {
                        // A component field gets a new child named after the field, and Wire
                        // recurses into it. Other types, such as numbers or arrays, are left as
                        // they are.
                        var component = Child(pOwner.transform, field.Name, field.FieldType);
                        field.SetValue(pOwner, component);
                        Wire(component);
                    }
                }
            }
        }

        static void Set(object pOwner, string pField, object pValue)
        {
            Field(pOwner, pField).SetValue(pOwner, pValue);
        }

        static object Get(object pOwner, string pField)
        {
            return Field(pOwner, pField).GetValue(pOwner);
        }

        static T Get<T>(object pOwner, string pField)
        {
            return (T)Get(pOwner, pField);
        }

        static FieldInfo Field(object pOwner, string pField)
        {
            // Checks the declared fields of each type up the chain, so private fields declared in
            // a base class are found too.
            for (var type = pOwner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(pField, FIELDS | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
            // A misspelled field name fails here while the scene is built.
            throw new MissingFieldException(pOwner.GetType().Name, pField);
        }
        #endregion
    }
}
