/*
 * Asset holding a tile's text, AP cost and images. imageSecondary becomes BadCard's solved image.
 */
using UnityEngine;

namespace Turnbased.Game
{
    [CreateAssetMenu(fileName = "New CardData", menuName = "Card Data", order = 51)]
    public class CardData : ScriptableObject
    {
        [SerializeField] public string title;
        [SerializeField] public string subtext;
        [SerializeField] public int ap;
        [SerializeField] public Sprite image;
        [SerializeField] public Sprite imageSecondary;
    }
}
