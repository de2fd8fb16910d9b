/*
 * Shows one lobby player's name and icon in a row; SetPlayer copies both once, so later changes
 * are not reflected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Turnbased
{
    public class UIPlayer : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private Image icon;
        private Player player;
        public void SetPlayer(Player player)
        {
            this.player = player;
            text.text = player.GetPlayerName();
            icon.sprite = player.playerIcon;
        }
    }
}
