/*
 * Corner tile that opens the conference menu and hides the roll button only for the local player;
 * it does not end the turn.
 */
using System;
namespace Turnbased.Game
{
    public class ConferenceCornerCard : CornerCard
    {
        public override void Action(Player player)
        {
            if (player.isLocalPlayer)
            {
                player.conferenceMenu.SetActive(true);
                player.game.rollButton.gameObject.SetActive(false);
            }
        }
    }
}
