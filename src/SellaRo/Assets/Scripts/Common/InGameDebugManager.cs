/*
 * Keeps one persistent object that listens to Unity's log, buffers error and exception text for an
 * in-game debug screen, and reports errors to the server at a limited rate. Awake sets up the
 * single instance and the log hook. Update refills the report allowance and handles the Ctrl+D
 * toggle. OnGUI draws the button that opens the screen. Other code reads the buffer through
 * GetMessages and the two events, and ClearAll empties it.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.UI.BasicControls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common
{
    public class InGameDebugManager : MonoBehaviour
    {
        private const int MaxSendErrorCount = 3;
        private float _time;

        public static InGameDebugManager Instance;
        public bool DebugScreenOpened;
        private bool _hideEntryButton;
        /// <summary>
        /// Reports left before the limit is reached. It starts full and Update adds one back per
        /// minute.
        /// </summary>
        private int _allowSendErrorCount = MaxSendErrorCount;
        public event System.Action<string> NewMessageAppended;
        public event System.Action MessagesCleared;
        private List<string> _msgs = new List<string>();

        private void Awake()
        {
            // A second copy destroys its own game object, so only the first instance stays hooked
            // to the log.
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                Application.logMessageReceived += OnLogMessageReceived;
            }
        }

        private void Update()
        {
            _time += Time.deltaTime;
            // Example: with all three reports spent, one comes back at 60 s, a second at 120 s and
            // a third at 180 s, after which the cap holds it at 3. Subtracting 60 instead of
            // resetting keeps the leftover fraction of a frame.
            if (_time > 60f)
            {
                _time -= 60f;
                _allowSendErrorCount = Mathf.Min(MaxSendErrorCount, _allowSendErrorCount + 1);
            }

            if (!DebugScreenOpened)
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    if (Input.GetKeyDown(KeyCode.D))
                    {
                        _hideEntryButton = !_hideEntryButton;
                    }
                }
            }
        }

        private void OnLogMessageReceived(string log, string stacktrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                Append(log);
                Append(stacktrace);
                // Text is buffered only in debug builds (see Append), but reports go out in every
                // build, limited by the allowance.
                if (_allowSendErrorCount > 0)
                {
                    _allowSendErrorCount--;
                    ReportError(log, stacktrace, type);
                }
            }
        }

        public void Append(string msg)
        {
            if (!Debug.isDebugBuild) return;

            _msgs.Add(msg);
            if (NewMessageAppended != null)
                NewMessageAppended(msg);
        }

        public string GetMessages()
        {
            var sb = new StringBuilder();
            foreach (var msg in _msgs)
            {                    
                sb.AppendLine(msg);
            }

            return sb.ToString();
        }

        public void ClearAll()
        {
            _msgs.Clear();
            if (MessagesCleared != null)
                MessagesCleared();
        }

        private void OnGUI()
        {
            if (!Debug.isDebugBuild) return;
            if (DebugScreenOpened) return;
            if (_hideEntryButton) return;

            // Sizes scale with the screen using integer division. On 1920×1080 the font is 18, and
            // the button is 640 wide and 128 tall, with its left edge at x 640 along the top.
            var debugButtonStyle = new GUIStyle(GUI.skin.button) { fontSize = UnityEngine.Screen.height/60 };
            
            if (GUI.Button(new Rect(UnityEngine.Screen.width / 2 - UnityEngine.Screen.width / 6, 0, UnityEngine.Screen.width / 3, UnityEngine.Screen.width / 15), "Open Debug Screen", debugButtonStyle))
            {
                StartCoroutine(ScreenStack.Instance.PushScreenNew<Client.UI.Screens.InGameDebugScreen>("Screens/InGameDebugScreen/Screen"));
                // Setting this hides the button and stops the Ctrl+D toggle; nothing in this class
                // sets it back to false.
                DebugScreenOpened = true;
            }
        }

        private void ReportError(string logString, string stacktrace, LogType type)
        {
            var message = new ClientReportErrorMessage(new ClientReportErrorMessage.RequestData
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                Platform = Application.platform,
                Log = logString,
                LogType = type,
                Stacktrace = stacktrace,
            });
            HttpMessageManager.SendHttpMessage(message);
        }
    }
}
