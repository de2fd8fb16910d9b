/*
 * Holds the widgets for one player's in-game entry: name, stats and icon.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace Turnbased.Game
{
    public class PlayerInGameIndicator : MonoBehaviour
    {
        public TextMeshProUGUI text;
        public TextMeshProUGUI textStats;
        public Image image;
    }
}
