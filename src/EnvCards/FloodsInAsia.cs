/*
 * Environment card with the same effect as Bushfires: the drawing player loses 2 AP, every other
 * player from GetPlayers loses 1 AP, and button 1 ends the turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class FloodsInAsia : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "floods-in-asia";
        }

        protected override void ActionStart()
        {
            player.RemoveAP(2);
            foreach (var other in player.GetPlayers())
            {
                // The drawing player is excluded here so they pay only the 2 AP taken above.
                if (other != player)
                {
                    other.RemoveAP(1);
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
