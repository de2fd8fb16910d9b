/*
 * Environment card with no start effect. Its button moves every player five cards back along the
 * board, wrapping past the first card, and then ends the drawing player's turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class RisingSea : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "rising-sea";
        }

        protected override void ActionStart()
        {
        }

        public override Action GetAction1()
        {
            return () =>
            {
                foreach (var forPlayer in player.GetPlayers())
                {
                    int index = forPlayer.currentCardIndex - 5;
                    // A negative index wraps around the board: with 40 cards, a player at index 2
                    // moves to 40 + (2 - 5) = 37.
                    if (index < 0) index = player.game.allCards.Count + index;
                    // Each player is moved through its own CmdMoveTo call.
                    forPlayer.CmdMoveTo(forPlayer, index, false);
                }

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
