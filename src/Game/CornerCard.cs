/*
 * Base for the corner tiles. It fills the image, title and subtext from CardData, converting
 * literal backslash-n sequences into line breaks.
 */
using TMPro;
using UnityEngine;

namespace Turnbased.Game
{
    public abstract class CornerCard : Card
    {
        [SerializeField] private TextMeshProUGUI bottomText;

        public override void Init(CardData cardData)
        {
            _image.sprite = cardData.image;
            title.text = cardData.title.Replace("\\n", "\n");
            bottomText.text = cardData.subtext.Replace("\\n", "\n");
        }
    }
}
