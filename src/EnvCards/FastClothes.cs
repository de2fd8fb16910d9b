/*
 * Environment card that takes 1 GP from the drawing player and gives 1 GP to each buyer of every
 * grey action card; button 1 ends the turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class FastClothes : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "fast-clothes";
        }

        protected override void ActionStart()
        {
            // The return value of RemoveGP is ignored, so grey buyers get 1 GP each however much
            // was actually taken.
            player.RemoveGP(1);
            foreach (Card card in player.game.allCards)
            {
                var aCard = card as ActionCard;
                if (aCard == null) continue;
                if (!aCard.colorLine.color.Equals(player.game.GetGrey)) continue;
                // A player who bought two grey cards gains 2 GP, one for each card.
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
