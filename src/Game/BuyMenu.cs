/*
 * Holds the buy-menu widgets that ActionCard fills with a tile's title, cost and image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Turnbased.Game
{
    public class BuyMenu : MonoBehaviour
    {
        public Text title;
        public Text cost;
        public Image image;
    }
}
