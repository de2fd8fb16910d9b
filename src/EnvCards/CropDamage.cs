/*
 * Environment card that takes GP from the drawing player and pays that same amount to each buyer
 * of every green action card; button 1 ends the turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class CropDamage : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "crop-damage";
        }

        protected override void ActionStart()
        {
            // Each buyer receives the value RemoveGP returns rather than a fixed 2. If it returns
            // 1, each green buyer gains 1.
            int removed = player.RemoveGP(2);
            foreach (Card card in player.game.allCards)
            {
                var aCard = card as ActionCard;
                if (aCard == null) continue;
                if (!aCard.colorLine.color.Equals(player.game.GetGreen)) continue;
                foreach (var boughtPlayer in aCard.boughtPlayers)
                {
                    // Every buyer gets the full amount, so the total paid out can be larger than
                    // what was taken from the drawing player.
                    boughtPlayer.AddGP(removed);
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
