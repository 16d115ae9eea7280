// Stand-in for the Unity engine's UI and EventSystems: components that keep their state (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds the state of Unity UI controls without drawing anything. Events call a copy of their
    /// listener list, so a listener may add or remove listeners while it runs. A Slider clamps its
    /// value, rounds it under wholeNumbers and fires onValueChanged only when the result differs.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } public BaseEventData() { } }
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public class UIBehaviour : MonoBehaviour { public virtual bool IsActive() => isActiveAndEnabled; }
    public class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        GameObject selected;
        public static EventSystem current { get => currentSystem != null ? currentSystem : currentSystem = FindObjectOfType<EventSystem>(); set => currentSystem = value; }
        public GameObject currentSelectedGameObject => selected;
        void OnEnable() { if (currentSystem == null) currentSystem = this; }
        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject go, BaseEventData data)
        {
            if (go == selected) return;
            selected = go;
            // Only the newly selected object is told here; Unity's EventSystem also sends
            // OnDeselect to the one selected before.
            if (go != null) foreach (var h in go.GetComponents<ISelectHandler>()) h.OnSelect(data);
        }
    }

}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public float fillAmount = 1f;
        public Type type;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.grey, selectedColor = Color.white, disabledColor = Color.grey, colorMultiplier = 1, fadeDuration = 0.1f };
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field: unlike Unity's Toggle, setting isOn fires no event and no toggle group is
        /// kept.
        /// </summary>
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        public bool wholeNumbers;
        float v;
        public float value
        {
            get => v;
            set
            {
                float n = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) n = Mathf.Round(n);
                if (n == v) return;
                v = n; onValueChanged.Invoke(n);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float v;
        public float value { get => v; set => v = Mathf.Clamp01(value); }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        int v;
        public int value
        {
            get => v;
            set { v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1); RefreshShownValue(); }
        }
        public void RefreshShownValue() { if (captionText != null && v < options.Count) captionText.text = options[v].text; }
        public void AddOptions(List<string> names) { foreach (var n in names) options.Add(new OptionData(n)); }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}
