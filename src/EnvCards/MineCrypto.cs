/*
 * Environment card that moves GP from the drawing player to the next player in turn order; button
 * 1 ends the turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class MineCrypto : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "mine-crypto";
        }

        protected override void ActionStart()
        {
            // The next player receives the value RemoveGP returns rather than a fixed 2.
            int removed = player.RemoveGP(2);
            player.GetNextPlayer().AddGP(removed);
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
