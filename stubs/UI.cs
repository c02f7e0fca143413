// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems). Plain: the elements hold their values; the host presses buttons,
// sets fields and sliders, and hands pointer presses to the pickers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        // For Instantiate: a listener on a copied object follows the copy.
        internal UnityEventBase Copy(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(d => remap(d.Target) is object t && t != d.Target ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.Cast<UnityAction>().ToList().ForEach(c => c());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) => calls.Cast<UnityAction<T0>>().ToList().ForEach(c => c(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        public ColorBlock colors = new ColorBlock { normalColor = Color.white };
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float current;

        // As in Unity, a new value fires onValueChanged; the same value does not.
        public float value
        {
            get => current;
            set
            {
                if (current == value)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        // UI is used through the host's press command, never through the mouse.
        public bool IsPointerOverGameObject() => false;
    }

    public class PointerEventData
    {
        public Vector2 position, pressPosition;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
