/*
 * Environment card that takes 1 GP from the drawing player as soon as it is shown, with a single
 * button that ends the turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class OceanAcid : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "ocean-acid";
        }

        protected override void ActionStart()
        {
            player.RemoveGP(1);
        }

        public override Action GetAction1()
        {
            return () =>
            {
                // The GP loss was already applied in ActionStart, so this callback only ends the
                // turn.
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
