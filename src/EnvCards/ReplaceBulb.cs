/*
 * Environment card that gives the drawing player 1 GP and takes 1 AP. It gives 1 GP to each buyer
 * of every brown action card, once for each such card, and button 1 ends the turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class ReplaceBulb : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "replace-bulb";
        }

        protected override void ActionStart()
        {
            player.AddGP(1);
            player.RemoveAP(1);
            // This is the same scan as the other colour cards: non-ActionCard entries are skipped,
            // and only colour lines equal to colors[5] pay out.
            foreach (Card card in player.game.allCards)
            {
                var aCard = card as ActionCard;
                if (aCard == null) continue;
                if (!aCard.colorLine.color.Equals(player.game.GetBrown)) continue;
                foreach (var boughtPlayer in aCard.boughtPlayers)
                {
                    boughtPlayer.AddGP(1);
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
