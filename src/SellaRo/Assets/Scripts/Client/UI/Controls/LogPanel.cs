/*
 * Mirrors the in-game debug log in a text box. On Start it shows the current messages, subscribes
 * to the manager's append and clear events and wires the clear button. It unsubscribes again on
 * destroy. Each append re-reads the whole message text instead of adding only the new line. The
 * clear button asks the manager to clear, and the box empties when MessagesCleared is raised.
 */
using SellaRo.Assets.Scripts.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    internal class LogPanel : MonoBehaviour
    {
        public Button ButtonClearAllLogs;
        public TMP_Text LogTextBox;

        private void Start()
        {
            InGameDebugManager.Instance.MessagesCleared += OnMessagesCleared;
            InGameDebugManager.Instance.NewMessageAppended += OnNewMessageAppended;

            LogTextBox.text = InGameDebugManager.Instance.GetMessages();
            ButtonClearAllLogs.onClick.AddListener(OnClearAllLogsClicked);
        }

        private void OnDestroy()
        {
            InGameDebugManager.Instance.MessagesCleared -= OnMessagesCleared;
            InGameDebugManager.Instance.NewMessageAppended -= OnNewMessageAppended;
        }

        private void OnClearAllLogsClicked()
        {
            InGameDebugManager.Instance.ClearAll();
        }

        private void OnNewMessageAppended(string msg)
        {
            LogTextBox.text = InGameDebugManager.Instance.GetMessages();
        }

        private void OnMessagesCleared()
        {
            LogTextBox.text = string.Empty;
        }
    }
}
