/*
 * Environment card that costs the drawing player 2 AP and adds one skipped turn to the next
 * player; button 1 ends the turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class Cyclone : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "cyclone";
        }

        protected override void ActionStart()
        {
            player.RemoveAP(2);
            var nextPlayer = player.GetNextPlayer();
            // The value is read from skipsTurns and written through NetworkskipsTurns. It adds to
            // any skips already pending instead of replacing them.
            nextPlayer.NetworkskipsTurns = nextPlayer.skipsTurns + 1;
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
