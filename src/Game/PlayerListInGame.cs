/*
 * Keeps one in-game indicator per player, keyed by the Player object. AddPlayer ignores a player
 * who is already present, and RemovePlayer ignores one who is absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Turnbased.Game
{
    public class PlayerListInGame : MonoBehaviour
    {
        [SerializeField] private GameObject playerIndicatorPrefab;
        [SerializeField] private GameObject holder;

        private Dictionary<Player, PlayerInGameIndicator> players = new Dictionary<Player, PlayerInGameIndicator>();

        public void AddPlayer(Player player)
        {
            if (!players.ContainsKey(player))
            {
                var indicator = Instantiate(playerIndicatorPrefab, holder.transform, false).GetComponent<PlayerInGameIndicator>();
                indicator.image.sprite = player.playerIcon;
                indicator.text.text = player.GetPlayerName();
                players.Add(player, indicator);
            }
        }

        public void RemovePlayer(Player player)
        {
            if (!players.ContainsKey(player)) return;
            Destroy(players[player].gameObject);
            players.Remove(player);
        }

        /// <summary>
        /// The player must have been added first, or the dictionary lookup throws. The text shows
        /// current AP and GP out of a fixed 20.
        /// </summary>
        public void UpdateStats(Player player)
        {
            players[player].textStats.text = $"{player.GetAP()} AP {player.GetGP()}/20 GP";
        }
    }
}
