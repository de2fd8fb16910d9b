/*
 * Environment card that takes 1 AP and 1 GP from the drawing player, with one button that ends the
 * turn.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class Landslides : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "landslides";
        }

        protected override void ActionStart()
        {
            // Both losses happen in ActionStart, before the menu appears, so they don't depend on
            // the button being pressed.
            player.RemoveAP(1);
            player.RemoveGP(1);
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
