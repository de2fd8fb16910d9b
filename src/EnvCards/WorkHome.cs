/*
 * Environment card that hooks the drawing player's next roll to add roll / 2 AP, end the turn and
 * restore the default roll handler. The local client is shown the roll button.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class WorkHome : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "work-home";
        }

        protected override void ActionStart()
        {
            player.currentRollAction = (roll, playerMove) =>
            {
                // Integer division: a roll of 9 adds 4 AP and a roll of 1 adds 0.
                playerMove.AddAP(roll / 2);
                playerMove.EndTurn();
                playerMove.currentRollAction = playerMove.defaultRollAction;
            };

            if (player.isLocalPlayer) player.game.rollButton.gameObject.SetActive(true);
        }

        public override Action GetAction1()
        {
            // Button 1 only logs, because the turn ends in the roll handler.
            return () => { Debug.Log("Button1Action"); };
        }

        public override Action GetAction2()
        {
            return null;
        }
    }
}
