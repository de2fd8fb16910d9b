/*
 * Defines a buyable board tile. Landing on it first pays every earlier buyer 1 AP per purchase.
 * Then the turn either ends, if the tile has reached its purchase limit or the lander cannot
 * afford it, or the buy menu opens with this tile's text and image. Purchases are kept in
 * boughtPlayers, and each one adds an icon object under playerBoughtHolder; BadCard reads both the
 * list and costAP.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

namespace Turnbased.Game
{
    public class ActionCard : Card
    {
        [SerializeField] private TextMeshProUGUI bottomText;
        [SerializeField] public Image colorLine;
        [SerializeField] private Transform playerBoughtHolder;
        [SerializeField] private VerticalLayoutGroup verticalLayout;
        public int costAP;
        public BadCard badNeighbor;
        public List<Player> boughtPlayers = new List<Player>();

        /// <summary>
        /// The purchase limit is one fewer than the player count, but never below one: with 4
        /// players the limit is 3, and with 1 or 2 players it is 1. Repeat purchases by the same
        /// player each count.
        /// </summary>
        public bool IsFull(int playerAmount) => boughtPlayers.Count >= Mathf.Max(1, playerAmount - 1);

        public override void Init(CardData cardData)
        {
            _image.sprite = cardData.image;
            // Turns literal backslash-n sequences in the asset text into real line breaks.
            title.text = cardData.title.Replace("\\n", "\n");
            bottomText.text = cardData.ap + " AP";
            costAP = cardData.ap;
        }

        public override void Action(Player player)
        {
            List<Player> uniquePlayers = new List<Player>();
            foreach (Player p in boughtPlayers)
            {
                if (uniquePlayers.Contains(p)) continue;
                uniquePlayers.Add(p);
                // Counts every entry for this buyer, so a list of [A, A, B] gives A 2 AP and B 1
                // AP.
                int amount = 0;
                foreach (Player op in boughtPlayers)
                {
                    if (op == p) amount++;
                }
                p.AddAP(amount);
                player.game.playLogger.Add($"{p.GetBoldName()} received {amount}AP");
            }

            if (IsFull(player.currentMatch.players.Count) || player.GetAP() < costAP)
            {
                player.EndTurn();
            }
            else
            {
                player.buyMenu.gameObject.SetActive(true);
                player.buyMenu.cost.text = bottomText.text;
                player.buyMenu.title.text = title.text;
                player.buyMenu.image.sprite = _image.sprite;
            }
        }

        public void SetColor(Color color)
        {
            colorLine.color = color;
        }

        public void AddBoughtPlayer(Player player)
        {
            boughtPlayers.Add(player);
            // The icon object is named after the sprite so that RemoveBoughtPlayer can find it by
            // name.
            GameObject newPlayerIcon = new GameObject(player.playerIcon.name);
            Image img = newPlayerIcon.AddComponent<Image>();
            img.sprite = player.playerIcon;
            newPlayerIcon.transform.SetParent(playerBoughtHolder);
        }

        public void RemoveBoughtPlayer(Player player)
        {
            if (!boughtPlayers.Contains(player)) return;
            // Only one list entry is removed, but the loop below destroys every child named after
            // the player's icon, this object included if its name matches.
            boughtPlayers.Remove(player);
            Transform[] children = GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                if (child.name.Equals(player.playerIcon.name))
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }
}
