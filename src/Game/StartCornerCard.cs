/*
 * Start corner tile. Passing it grants 3 AP and, once only, switches the dice range from a maximum
 * of 6 to 2–12 together with 2 GP.
 */
using System;
namespace Turnbased.Game
{
    public class StartCornerCard : CornerCard
    {
        public override void Action(Player player)
        {
            Passed(player);

            if (player.isLocalPlayer)
            {
                // Landing here does not end the turn; instead the roll button is shown to the
                // local player when it is their turn.
                player.game.rollButton.gameObject.SetActive(player.myTurn);
            }
            
        }

        public void Passed(Player player)
        {
            player.AddAP(3);
            player.game.playLogger.Add(player.GetBoldName() + " passed the initial tile and received 3AP");
            // After the switch, maxRoll is 12, so later passes grant only the 3 AP.
            if (player.maxRoll == 6)
            {
                player.maxRoll = 12;
                player.minRoll = 2;
                player.AddGP(2);
            }
        }
    }
}
