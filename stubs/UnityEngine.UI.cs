/*
 * Stand-in for Unity UI (UnityEngine.UI, and Canvas from UnityEngine): the widgets that the game
 * reads and writes. What they show is printed by the console's `show` command.
 */
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Selectable
    {
        public Text textComponent;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        /// <summary>The text also shows in textComponent.</summary>
        public string text
        {
            get => textComponent.text;
            set => textComponent.text = value;
        }
    }

    public class VerticalLayoutGroup : Behaviour { }
}
