/*
 * Environment card that hooks the drawing player's next roll. A roll above 7 gains 2 GP and any
 * other roll loses 2 AP. The turn then ends and the default roll handler is restored.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class InvestCarbon : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "invest-carbon";
        }

        protected override void ActionStart()
        {
            player.currentRollAction = (roll, playerMove) =>
            {
                // The test is strict: a roll of 8 pays 2 GP, while a roll of exactly 7 costs 2 AP.
                if (roll > 7)
                    playerMove.AddGP(2);
                else
                    playerMove.RemoveAP(2);
                playerMove.EndTurn();
                playerMove.currentRollAction = playerMove.defaultRollAction;
            };

            if (player.isLocalPlayer) player.game.rollButton.gameObject.SetActive(true);
        }

        public override Action GetAction1()
        {
            // Button 1 only logs, because the turn ends inside the roll handler.
            return () => { Debug.Log("Button1Action"); };
        }

        public override Action GetAction2()
        {
            return null;
        }
    }
}
