/*
 * Holds the event-card popup widgets: the image, title, subtitle and two buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Turnbased.Game
{
    public class EnvCardMenu : MonoBehaviour
    {
        [SerializeField] public Button button1;
        [SerializeField] public Button button2;
        [SerializeField] public Image image;
        public Text title;
        public Text subtitle;
    }
}
