// Stand-in for the Unity engine's UI and EventSystems: components that keep their state (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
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
    public class PointerEventData : BaseEventData { public PointerEventData(EventSystem eventSystem) { } }
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class UIBehaviour : MonoBehaviour { public virtual bool IsActive() => isActiveAndEnabled; }
    public class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule
    {
        public string submitButton = "Submit", cancelButton = "Cancel", horizontalAxis = "Horizontal", verticalAxis = "Vertical";
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        GameObject selected;
        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        public static EventSystem current { get => currentSystem != null ? currentSystem : currentSystem = FindObjectOfType<EventSystem>(); set => currentSystem = value; }
        public GameObject currentSelectedGameObject => selected;
        void OnEnable() { if (currentSystem == null) currentSystem = this; }
        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject go, BaseEventData data)
        {
            if (go == selected) return;
            var old = selected;
            selected = go;
            if (old != null) foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            if (go != null) foreach (var h in go.GetComponents<ISelectHandler>()) h.OnSelect(data);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);
        public static EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static bool Execute<T>(GameObject target, BaseEventData data, EventFunction<T> f) where T : IEventSystemHandler
        {
            var handlers = target.GetComponents<T>();
            foreach (var h in handlers) f(h, data);
            return handlers.Length > 0;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite, overrideSprite;
        public float fillAmount = 1f;
        public Type type;
        public bool preserveAspect;
    }
    public class RawImage : MaskableGraphic { public Texture texture; }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.grey, selectedColor = Color.white, disabledColor = Color.grey, colorMultiplier = 1, fadeDuration = 0.1f };
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        public virtual void OnSelect(BaseEventData eventData) { }
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnSubmit(BaseEventData eventData) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
        public void OnPointerClick(PointerEventData eventData) => OnSubmit(eventData);
    }

    public class Toggle : Selectable, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        public ToggleGroup group;
        bool on;
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
        public void OnSubmit(BaseEventData eventData) => isOn = !isOn;
    }
    public class ToggleGroup : UIBehaviour { public bool allowSwitchOff; }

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
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float size = 0.2f;
        public int numberOfSteps;
        float v;
        public float value { get => v; set { float n = Mathf.Clamp01(value); if (n == v) return; v = n; onValueChanged.Invoke(n); } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text; public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;
        int v;
        public int value
        {
            get => v;
            set
            {
                int n = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (n == v) return;
                v = n; RefreshShownValue(); onValueChanged.Invoke(n);
            }
        }
        public void RefreshShownValue() { if (captionText != null && v < options.Count) captionText.text = options[v].text; }
        public void AddOptions(List<string> names) { foreach (var n in names) options.Add(new OptionData(n)); }
        public void AddOptions(List<OptionData> list) => options.AddRange(list);
        public void ClearOptions() { options.Clear(); v = 0; }
    }

    public class InputField : Selectable, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        public Graphic placeholder;
        public ContentType contentType;
        public int characterLimit;
        string t = "";
        public bool isFocused { get; private set; }
        public string text
        {
            get => t;
            set
            {
                string n = value ?? "";
                if (characterLimit > 0 && n.Length > characterLimit) n = n.Substring(0, characterLimit);
                if (n == t) return;
                t = n;
                if (textComponent != null) textComponent.text = n;
                onValueChanged.Invoke(n);
            }
        }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
        public override void OnSelect(BaseEventData eventData) { isFocused = true; }
        public void OnSubmit(BaseEventData eventData) { isFocused = false; onEndEdit.Invoke(t); }
    }

    public class ScrollRect : UIBehaviour { public float verticalNormalizedPosition = 1f; public RectTransform content; }
    public class LayoutElement : UIBehaviour { public float preferredWidth, preferredHeight; }
    public class CanvasScaler : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { public int sortingOrder; }
    public class CanvasGroup : Component { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true; }
}
