/*
 * Environment card with two choices: button 1 sets the drawing player's roll range to 1–6 and ends
 * the turn, and button 2 ends the turn with no change.
 */
using System;
using Turnbased.Game;
using UnityEngine;

namespace Turnbased.EnvCards
{
    public class TrainPlane : EnvCard
    {
        protected override string GetScriptableName()
        {
            return "train-plane";
        }

        protected override void ActionStart()
        {
        }

        public override Action GetAction1()
        {
            return () =>
            {
                Debug.Log("Button1Action");
                // Nothing in this card restores the previous range, so minRoll and maxRoll keep
                // these values after the turn.
                player.maxRoll = 6;
                player.minRoll = 1;
                player.EndTurn();
            };
        }

        public override Action GetAction2()
        {
            return () =>
            {
                Debug.Log("Button2Action");
                player.EndTurn();
            };
        }
    }
}
