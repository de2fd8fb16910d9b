/*
 * Environment card that costs the drawing player 3 AP and gives them 1 GP. It also pays 2 GP to
 * each buyer of every action card whose colour line equals the table's blue, then ends the turn
 * from button 1.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class CarbonTax : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "carbon-tax";
        }

        protected override void ActionStart()
        {
            player.RemoveAP(3);
            player.AddGP(1);
            // Entries that aren't ActionCard, such as corner and bad cards, are skipped by the
            // cast check below.
            foreach (Card card in player.game.allCards)
            {
                var aCard = card as ActionCard;
                if (aCard == null) continue;
                if (!aCard.colorLine.color.Equals(player.game.GetBlue)) continue;
                // A player listed as a buyer on several blue cards is paid 2 GP for each of those
                // cards.
                foreach (var boughtPlayer in aCard.boughtPlayers)
                {
                    boughtPlayer.AddGP(2);
                }
            }
        }

        public override Action GetAction1()
        {
            return () =>
            {
                Debug.Log("Button1Action");
                player.EndTurn();
            };
        }

        public override Action GetAction2()
        {
            return null;
        }
    }
}
