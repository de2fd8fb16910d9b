/*
 * Environment card that gives the drawing player 1 GP and takes 2 AP. It shows the roll button to
 * the local client without replacing the roll handler.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class RenewableEnergy : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "renewable-energy";
        }

        protected override void ActionStart()
        {
            player.AddGP(1);
            player.RemoveAP(2);
            // Roll die button
            if (player.isLocalPlayer) player.game.rollButton.gameObject.SetActive(true);
        }

        public override Action GetAction1()
        {
            // Button 1 only logs and does not end the turn, so the roll that follows goes through
            // whatever roll handler the player has at that time.
            return () => { Debug.Log("Button1Action"); };
        }

        public override Action GetAction2()
        {
            return null;
        }
    }
}
