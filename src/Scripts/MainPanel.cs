/*
 * Root UI controller that owns the game's panels. Each serialized panel field starts as a prefab
 * reference and is replaced by a scene instance the first time it is needed, then pushed onto the
 * panel stack inherited from PanelController. Init prepares the home panel and system popup and
 * subscribes to game state changes. OnGameStateChanged then maps each state to a panel, and
 * LOADING clears the stack. Most Show methods pass the level's colors into the panel before
 * pushing it. A black layer button is kept just beneath overlay panels and backs out of the ones
 * that may be dismissed. Escape on the home screen asks to quit.
 */
using Utilities.Common;
using Utilities.Components;
using Utilities.Pattern;
using Utilities.Pattern.UI;
using UnityEngine;
using UnityEngine.UI;
using EasyMobile;

namespace DALVILIO
{
    public class MainPanel : PanelController
    {
        /// <summary>
        /// Finds the panel in the scene on first access and caches it; it stays null if no
        /// MainPanel exists.
        /// </summary>
        public static MainPanel instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<MainPanel>();
                }
                return mInstance;
            }
        }
        private static MainPanel mInstance;
        [Header("Prefabs")]
        [SerializeField] GamePlayPanel mGamePlayPanel;
        [SerializeField] LevelListPanel mLevelListPanel;
        [SerializeField] SettingPanel mSettingPanel;
        [SerializeField] GameoverPanel mGameoverPanel;
        [SerializeField] PausePanel mPausePanel;
        [SerializeField] MessagePopup mMessagePopup;
        [SerializeField] NextLevelPanel mNextLevelPanel;
        [SerializeField] SystemPopup mSystemPopup;
        public HomePanel homePanel;
        public Button btnBlackLayer;
        public DebugWidget debugWidget;

        /// <summary>
        /// Goes through CreatePanel so callers always receive the scene instance, never the prefab
        /// asset.
        /// </summary>
        public LevelListPanel levelListPanel
        {
            get
            {
                CreatePanel(ref mLevelListPanel);
                return mLevelListPanel;
            }
        }

        void Start()
        {
            btnBlackLayer.onClick.AddListener(OnBtnBlackLayer_Pressed);
            // The debug widget is always removed at startup.
            Destroy(debugWidget.gameObject);
        }

        void OnDestroy()
        {
            // Pairs with the subscription made in Init.
            EventDispatcher.JustRemove<GameStateChangedEvent>(OnGameStateChanged);
        }

        void Update()
        {
            // Quit confirmation is offered only while the home panel is on top, so Escape does
            // nothing inside other panels.
            if (Input.GetKeyDown(KeyCode.Escape) && topPanel == homePanel)
            {
                ShowQuitPopup();
            }
        }

        internal override void Init()
        {
            // homePanel is only initialised here when it is already a scene object. A prefab
            // reference is left for CreatePanel in ShowHomePanel.
            InitPanel(homePanel);
            CreatePanel(ref mSystemPopup);
            EventDispatcher.JustAdd<GameStateChangedEvent>(OnGameStateChanged);
        }
        public void ShowSettingPanel()
        {
            CreatePanel(ref mSettingPanel);
            Color[] sColors = NB_Singleton<LevelController>.Instance.GetColors();
            mSettingPanel.Init(sColors);
            PushPanel(mSettingPanel, true, true, true);
        }

        public void ShowHomePanel()
        {
            CreatePanel(ref homePanel);
            Color[] sColors = NB_Singleton<LevelController>.Instance.GetColors();
            homePanel.Init(sColors);
            PushPanel(homePanel, false, true, true);
        }

        public void ShowGameOverPanel()
        {
            CreatePanel(ref mGameoverPanel);
            Color[] sColors = NB_Singleton<LevelController>.Instance.GetColors();
            mGameoverPanel.Init(sColors);
            PushPanel(mGameoverPanel, false, true, true);
        }

        public void ShowGamePlayPanel()
        {
            CreatePanel(ref mGamePlayPanel);
            PushPanel(mGamePlayPanel, false, true, true);
        }

        public void ShowPausePanel()
        {
            CreatePanel(ref mPausePanel);
            Color[] sColors = NB_Singleton<LevelController>.Instance.GetColors();
            mPausePanel.Init(sColors);
            PushPanel(mPausePanel, true, true, true);
        }

        public void ShowLevelsPanel()
        {
            CreatePanel(ref mLevelListPanel);
            Color[] sColors = NB_Singleton<LevelController>.Instance.GetColors();
            mLevelListPanel.Init(sColors);
            PushPanel(mLevelListPanel, true, true, true);
        }

        public void ShowQuitPopup()
        {
            CreatePanel(ref mMessagePopup);
            Color[] sColors = NB_Singleton<LevelController>.Instance.GetColors();
            mMessagePopup.Init(sColors);
            // Called after the color Init. Yes quits the application through AdManager; No has no
            // action and the popup simply backs out.
            mMessagePopup.Init("DO YOU WANT TO QUIT?", delegate ()
            {
                MonoSingleton<AdManager>.Instance.ApplicationQuit();
            }
            , null);
            PushPanel(mMessagePopup, true, true, true);
        }

        public void ShowNextLevelPanel()
        {
            CreatePanel(ref mNextLevelPanel);
            Color[] sColors = NB_Singleton<LevelController>.Instance.GetColors();
            mNextLevelPanel.Init(sColors);
            PushPanel(mNextLevelPanel, false, true, true);
        }

        #region CALLBACK
        void OnGameStateChanged(GameStateChangedEvent e)
        {
            // States not listed leave the panel stack unchanged.
            switch(e.curState)
            {
                case GameState.HOME:
                    ShowHomePanel();
                    break;
                case GameState.PLAY:
                    ShowGamePlayPanel();
                    break;
                case GameState.PAUSE:
                    ShowPausePanel();
                    break;
                case GameState.GAMEOVER:
                    ShowGameOverPanel();
                    break;
                case GameState.COMPLETE:
                    ShowNextLevelPanel();
                    break;
                case GameState.LOADING:
                    PopAllPanel();
                    break;
            }
        }

        protected override void OnAnyChildHide()
        {
            // The layer shows only for overlays: a top panel exists and it is neither home nor
            // gameplay.
            btnBlackLayer.SetActive(topPanel != null && topPanel != homePanel && topPanel != mGamePlayPanel);
            if (topPanel != null)
            {
                // Placing the layer one sibling below the top panel draws it over everything
                // beneath that panel but under the panel itself.
                btnBlackLayer.transform.SetSiblingIndex(topPanel.transform.GetSiblingIndex() - 1);
            }
        }

        protected override void OnAnyChildShow()
        {
            btnBlackLayer.SetActive(topPanel != null && topPanel != homePanel && topPanel != mGamePlayPanel);
            btnBlackLayer.transform.SetSiblingIndex(topPanel.transform.GetSiblingIndex() - 1);
        }

        #endregion
        public void InitPanel(PanelController pPanel)
        {
            // Only scene instances are initialised here. Prefab references are left untouched so
            // that CreatePanel can instantiate them later.
            if (!pPanel.gameObject.IsPrefab())
            {
                pPanel.SetActive(false);
                pPanel.Init();
            }
        }
        void CreatePanel<T>(ref T pPanel) where T : PanelController
        {
            // Runs once per field. The ref parameter overwrites the caller's field with the
            // hidden, initialised instance parented under this panel, so later calls see an
            // instance and do nothing.
            if (pPanel.gameObject.IsPrefab())
            {
                pPanel = Instantiate<T>(pPanel, transform);
                pPanel.SetActive(false);
                pPanel.Init();
            }
        }

        private void OnBtnBlackLayer_Pressed()
        {
            // Game over, next level and pause ignore taps outside them, so the player must use
            // their own buttons.
            if (topPanel != mGameoverPanel && topPanel != mNextLevelPanel && topPanel != mPausePanel)
            {
                topPanel.Back();
            }
        }
    }
}
