/*
 * Corner tile that sets the player's skipped turns to 2 and opens the jail menu. It does not end
 * the turn, and it shows the menu whether or not the player is local.
 */
using System;
namespace Turnbased.Game
{
    public class JailCornerCard : CornerCard
    {
        public override void Action(Player player)
        {
            player.NetworkskipsTurns = 2;
            player.jailMenu.gameObject.SetActive(true);
            player.game.playLogger.Add(player.GetBoldName() + " got jailed");
        }
    }
}
