// Stand-in for the game engine's UI (Unity UI and event system): buttons, sliders, images and
// rect transforms, with nothing drawn. A plain stand-in written for this project, not the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A UI transform: a rect of sizeDelta around its position, in screen pixels.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 30);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        internal override Component CloneShallow()
        {
            var b = (Button)base.CloneShallow();
            b.onClick = new Events.UnityEvent();
            return b;
        }
    }

    public class Slider : Behaviour
    {
        float current = 1f;
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
