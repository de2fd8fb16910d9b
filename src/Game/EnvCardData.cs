/*
 * Asset for an event card's text, image and two button labels. button1Title defaults to OK when no
 * value is set.
 */
using UnityEngine;

namespace Turnbased.Game
{
    [CreateAssetMenu(fileName = "New Env CardData", menuName = "Env Card Data", order = 52)]
    public class EnvCardData : ScriptableObject
    {
        [SerializeField] public string title;
        [SerializeField] public string subtext;
        [SerializeField] public Sprite image;
        [SerializeField] public string button2Title;
        [SerializeField] public string button1Title = "OK";
    }
}
