/*
 * Builds the board on Awake. It gathers the four corner cards and each row's child cards into
 * allCards in board order, then initialises the action, corner and bad cards from their serialized
 * data arrays. Action cards take data and colour in the order they appear in allCards, and each
 * bad card is linked to the action cards on either side of it. The colour getters and public
 * references are what the environment cards read for their effects and UI.
 */
using System.Collections.Generic;
using System.Linq;
using Turnbased.EnvCards;
using Turnbased.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Turnbased.Game
{
    public class TableInit : MonoBehaviour
    {
        [SerializeField] [FormerlySerializedAs("actionCards")]
        private CardData[] actionCardsData;

        [SerializeField] private CardData[] cornerCardsData, badCardsData;

        [SerializeField] private Transform[] rows;

        [SerializeField]
        private CornerCard[] cornerCards;

        [SerializeField]
        private CardData[] badCards, pickCards;

        /// <summary>
        /// Board-order list filled by InitAllCards; RisingSea wraps player positions using its
        /// Count.
        /// </summary>
        [SerializeField] public List<Card> allCards;

        [SerializeField] private Color[] colors;

        [SerializeField] public GameObject board;

        [SerializeField] public PlayLogger playLogger;

        [SerializeField] public Button leaveButton;

        [SerializeField] public PlayerListInGame playerListInGame;

        [SerializeField] public Chat chat;
        [SerializeField] public Button rollButton;

        public StartCornerCard startCornerCard;
        public ConferenceCornerCard conferenceCornerCard;

        /// <summary>
        /// The palette slots are fixed. Action card number y (counting from 0) gets colors[y / 2],
        /// so blue goes to action cards y = 14 and 15, and purple to y = 4 and 5.
        /// </summary>
        public Color GetBlue => colors[7];
        public Color GetPurple => colors[2];
        public Color GetGreen => colors[3];
        public Color GetGrey => colors[4];
        public Color GetBrown => colors[5];

        private const bool IsClockwise = false;

        private void Awake()
        {
            InitAllCards();
        }

        private void InitAllCards()
        {
            allCards = new List<Card>();
            // Corner x is added before row x, so the list runs corner 0, row 0, corner 1, row 1
            // and so on around the board.
            for (var x = 0; x < 4; x++)
            {
                allCards.Add(cornerCards[x]);
                allCards.AddRange(rows[x].GetComponentsInChildren<Card>());
            }

            InitActionCards();
            InitCornerCards();
            InitBadCards();
        }

        private void InitBadCards()
        {
            var b = 0;
            for (var i = 0; i < allCards.Count; i++)
            {
                if (!(allCards[i] is BadCard badCard)) continue;
                // badCardsData is used in the order bad cards appear in allCards, one entry per
                // bad card.
                badCard.Init(badCardsData[b]);
                b++;
                // The neighbours are the entries at i - 1 and i + 1, so every bad card must sit
                // between two action cards. It can't be the first or last entry of allCards.
                badCard.actionNeighbor1 = allCards[i - 1] as ActionCard;
                badCard.actionNeighbor2 = allCards[i + 1] as ActionCard;
                badCard.actionNeighbor1.badNeighbor = badCard;
                badCard.actionNeighbor2.badNeighbor = badCard;
            }
        }

        private void InitCornerCards()
        {
            for (var i = 0; i < cornerCards.Length; i++)
            {
                // cornerCardsData[i] is paired with cornerCards[i] by index, so the two arrays
                // must line up.
                cornerCards[i].Init(cornerCardsData[i]);
            }
        }

        private void InitActionCards()
        {
            var y = 0;
            // y counts only action cards, so data and colour follow action-card order and skip
            // corners and bad cards. Each pair of consecutive action cards shares a colour; for
            // example, y = 6 and y = 7 both get colors[3].
            foreach (var card in allCards.OfType<ActionCard>())
            {
                card.Init(actionCardsData[y]);
                card.SetColor(colors[y / 2]);
                y++;
            }
        }
    }
}
