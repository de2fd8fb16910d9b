/*
 * Tile that draws a random event card. Each landing creates a fresh instance of one listed type
 * and shows it to the player.
 */
using System;
using Turnbased.EnvCards;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Turnbased.Game
{
    public class PickCard : Card
    {
        /// <summary>
        /// Every listed type must derive from EnvCard and have a public parameterless constructor;
        /// otherwise the cast or CreateInstance in Action fails.
        /// </summary>
        readonly Type[] envCards = new[]
        {
            typeof(FixLeak),
            typeof(InvestCarbon),
            typeof(CarPooling),
            typeof(FloodsInAsia),
            typeof(MineCrypto),
            typeof(CropDamage),
            typeof(WorkHome),
            typeof(RisingSea),
            typeof(OceanAcid),
            typeof(CarbonTax),
            typeof(Landslides),
            typeof(FastClothes),
            typeof(RenewableEnergy),
            typeof(HomeAudit),
            typeof(Cyclone),
            typeof(TrainPlane),
            typeof(ReplaceBulb),
        };

        public override void Init(CardData cardData)
        {
            _image.sprite = cardData.image;
        }

        public override void Action(Player player)
        {
            // Draws from the shared Player.random, which UILobby reseeds from the match ID hash
            // each time it spawns a row.
            EnvCard card = (EnvCard)Activator.CreateInstance(envCards[Player.random.Next(envCards.Length)]);
            card.Show(player);
        }
    }
}
