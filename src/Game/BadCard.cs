/*
 * Defines a harmful board tile flanked by two ActionCards. Once both neighbours reach their
 * purchase limit, CheckReformed flips it to its solved image and colour, and this change cannot be
 * reversed. Landing on a reformed tile rewards the lander and the neighbours' buyers with GP.
 * Landing on an unreformed tile costs 1 AP. Either way the turn ends.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Turnbased.Game
{
    public class BadCard : Card
    {
        [SerializeField] protected Sprite _imageSolved;
        [SerializeField] private Color reformedColor;
        [SerializeField] private Image background;
        public bool isReformed;
        public ActionCard actionNeighbor1;
        public ActionCard actionNeighbor2;

        public override void Init(CardData cardData)
        {
            title.text = cardData.title;
            _image.sprite = cardData.image;
            _imageSolved = cardData.imageSecondary;
        }


        public override void Action(Player player)
        {
            if (isReformed)
            {
                player.AddGP(1);
                player.game.playLogger.Add(player.GetBoldName() + " received 1GP");
                // Neighbours are found by position in game.allCards, one before and one after,
                // rather than through actionNeighbor1 and actionNeighbor2.
                int thisIndex = player.game.allCards.IndexOf(this);
                ActionCard action1 = player.game.allCards[thisIndex - 1] as ActionCard;
                ActionCard action2 = player.game.allCards[thisIndex + 1] as ActionCard;
                List<Player> playersList = new List<Player>();
                playersList.AddRange(action1.boughtPlayers);
                playersList.AddRange(action2.boughtPlayers);
                

                List<Player> uniquePlayers = new List<Player>();

                foreach (Player p in playersList)
                {
                    if (uniquePlayers.Contains(p)) continue;
                    uniquePlayers.Add(p);
                    int amount = 0;
                    // Every purchase entry is paid at the cost of the neighbour it was made on.
                    // For example, if action1 costs 2, action2 costs 3 and A bought once on each
                    // side, A receives 5 GP.
                    foreach (Player op in action1.boughtPlayers)
                    {
                        if (op == p) amount += action1.costAP;
                    }
                    foreach (Player op in action2.boughtPlayers)
                    {
                        if (op == p) amount += action2.costAP;
                    }
                    p.AddGP(amount);
                    player.game.playLogger.Add($"{p.GetBoldName()} received {amount}GP");
                }
            }
            else
            {
                player.RemoveAP(1);
                player.game.playLogger.Add(player.GetBoldName() + " lost 1AP");
            }
            player.EndTurn();
        }

        public void CheckReformed(int playerAmount)
        {
            // Needs both neighbour fields assigned. Once isReformed is set, later calls change
            // nothing.
            if (!isReformed && actionNeighbor1.IsFull(playerAmount) &&
                actionNeighbor2.IsFull(playerAmount))
            {
                isReformed = true;
                _image.sprite = _imageSolved;
                background.color = reformedColor;
            }
        }
    }
}
