/*
 * Environment card whose start effect matches CarbonTax: the drawing player loses 3 AP and gains 1
 * GP, and each blue-card buyer gains 2 GP per card. Button 1 then trades a further 2 AP for 1 GP
 * before ending the turn. Button 2 ends the turn with no further change.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class HomeAudit : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "home-audit";
        }

        protected override void ActionStart()
        {
            player.RemoveAP(3);
            player.AddGP(1);
            foreach (Card card in player.game.allCards)
            {
                var aCard = card as ActionCard;
                if (aCard == null) continue;
                if (!aCard.colorLine.color.Equals(player.game.GetBlue)) continue;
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
                // Added to ActionStart, choosing button 1 comes to a net 5 AP lost and 2 GP
                // gained, not counting any blue-card payout.
                player.RemoveAP(2);
                player.AddGP(1);
                player.EndTurn();
            };
        }

        public override Action GetAction2()
        {
            return () =>
            {
                Debug.Log("Button2Action");
                player.EndTurn();
            };
        }
    }
}
