/*
 * Holds the text component that Chat writes each message into.
 */
using TMPro;
using UnityEngine;

namespace Turnbased.Game
{
    public class ChatItem : MonoBehaviour
    {
        public TextMeshProUGUI message;
    }
}
