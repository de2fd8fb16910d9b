/*
 * Implements the chat panel. Typed text goes to the server through the local Player's chat
 * command. AddMessage builds a rich-text line for each incoming message and attaches it to the
 * holder after a short delay.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Turnbased.Game
{
    public class Chat : MonoBehaviour
    {
        [SerializeField] private GameObject messagePrefab;
        [SerializeField] private Transform holder; 
        public Button sendButton;
        public TMP_InputField inputField;

        private GameObject messageBox;

        public void Awake()
        {
            sendButton.onClick.AddListener(SendMessage);
            inputField.onEndEdit.AddListener(RelayMessage);
        }

        private void RelayMessage(string text)
        {
            // onEndEdit also fires when focus is lost, so a message is sent only if Submit was
            // pressed in that frame.
            if (Input.GetButtonDown("Submit"))
            {
                SendMessage();
            }
        }

        private void SendMessage()
        {
            string message = inputField.text;
            // Empty input is not sent, but input made only of spaces is.
            if (message.Length > 0)
            {
                inputField.text = string.Empty;
                Player.localPlayer.CmdSendChatMessage(Player.localPlayer, message);
            }
        }

        public void AddMessage(Player from, string message)
        {
            GameObject newItem = Instantiate(messagePrefab);
            ChatItem item = newItem.GetComponent<ChatItem>();
            // The prefix is the local time as HH:mm, then the sender name in bold with a fixed
            // colour, then the raw message. Any rich-text tags inside the message are left as they
            // are.
            item.message.text = GetBold(DateTime.Now.ToString("HH:mm ")) +
                                GetBold(GetColor(from.GetPlayerName() + "> ", new Color(0.09f, 0.53f, 0.27f)))
                                + message;
            
            // Holds only the latest item, so an earlier item is parented before it is replaced. The
            // delayed call parents whatever this field holds when it runs.
            if (messageBox != null) UpdateParentLayoutGroup();
            messageBox = newItem;
            Invoke(nameof(UpdateParentLayoutGroup), 0.05f);
        }

        public string GetBold(string text) => $"<b>{text}</b>";

        public string GetColor(string text, Color color) => $"<color=#{ColorUtility.ToHtmlStringRGB(color)}>{text}</color>";

        private void UpdateParentLayoutGroup()
        {
            messageBox.transform.SetParent(holder);
            // Toggling the object off and on after reparenting makes the layout place the new
            // item.
            messageBox.gameObject.SetActive(false);
            messageBox.gameObject.SetActive(true);
        }
    }
}
