/*
 * Popup that shows any logged exception with its stack trace and offers only a quit button. Init
 * subscribes to Unity's log event and OnDestroy unsubscribes. On an Exception entry the message
 * text is replaced, the panel is pushed to the top, and isLock is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Utilities.Components;
using Utilities.Pattern;
using Utilities.Common;
using Utilities.Pattern.UI;
using Utilities.EasyMobile.Ads;
using EasyMobile;

namespace DALVILIO
{
    public class SystemPopup : PanelController
    {
        #region PROPERTIES
        [SerializeField]
        private Text mTxtMessage;
        [SerializeField]
        private SimpleTMPButton mBtnQuit;

        #endregion

        #region BUILTIN METHODS
        private void Start()
        {
            mBtnQuit.onClick.AddListener(BtnQuit_Pressed);
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= onLogMessageReceived;
        }

        internal override void Init()
        {
            Application.logMessageReceived += onLogMessageReceived;
        }

        private void onLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            // Other log types are ignored, and a later exception overwrites the earlier message.
            if (type.Equals(LogType.Exception))
            {
                var message = "LOG ENTRY: " + condition + "\n" + stackTrace;
                mTxtMessage.text = message;
                MainPanel.instance.PushPanelToTop(this);
                isLock = true;
            }
        }
        #endregion

        private void BtnQuit_Pressed()
        {
            Application.Quit();
        }

    }
}
