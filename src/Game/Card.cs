/*
 * Base of every board tile: its image and title, filled from CardData by Init, and the Action that
 * runs when a player lands on it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Turnbased.Game
{
    public abstract class Card : MonoBehaviour
    {
        [SerializeField] protected Image _image;
        [SerializeField] protected TextMeshProUGUI title;

        public abstract void Init(CardData cardData);

        public abstract void Action(Player player);
    }
}
