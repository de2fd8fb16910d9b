/*
 * Corner tile that costs 2 AP and grants 1 GP, then ends the turn. The log records only the GP
 * gain.
 */
using System;
namespace Turnbased.Game
{
    public class GasEmissionsCornerCard : CornerCard
    {
        public override void Action(Player player)
        {
            player.RemoveAP(2);
            player.AddGP(1);
            player.game.playLogger.Add(player.GetBoldName() + " received 1GP");
            player.EndTurn();
        }
    }
}
