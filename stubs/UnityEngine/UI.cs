// Stand-in for Unity's UI (not the real engine): nothing is drawn; the parts hold what is set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Transform rectTransform { get { return transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public static Button selected; // stand-in: the event system's selection

        // Relays deselect/select to the objects as an EventTrigger would.
        public void Select()
        {
            if (selected == this) return;
            if (selected) selected.gameObject.SendMessage("OnDeselect", new BaseEventData());
            selected = this;
            gameObject.SendMessage("OnSelect", new BaseEventData());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
}
