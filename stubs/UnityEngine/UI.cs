// Stand-in for the Unity engine API (not the engine itself): UI graphics, texts, images, buttons, sliders, dropdowns, CanvasRenderer.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        float alpha = 1f;

        public void SetAlpha(float value) { alpha = value; }
        public float GetAlpha() { return alpha; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        float fadeFrom, fadeTo, fadeDuration, fadeElapsed;
        bool fading, fadeUnscaled;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = canvasRenderer.GetAlpha();
            fadeTo = alpha;
            fadeDuration = duration;
            fadeElapsed = 0f;
            fadeUnscaled = ignoreTimeScale;
            fading = true;
            if (duration <= 0f) EngineUpdate();
        }

        internal override void EngineUpdate()
        {
            if (!fading) return;
            fadeElapsed += fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = fadeDuration > 0f ? Mathf.Clamp01(fadeElapsed / fadeDuration) : 1f;
            canvasRenderer.SetAlpha(Mathf.Lerp(fadeFrom, fadeTo, t));
            if (t >= 1f) fading = false;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    /// <summary>
    /// Image adds nothing to Graphic here, while Unity's Image also has sprite, image type and fill
    /// settings.
    /// </summary>
    public class Image : Graphic
    {
    }

    public class Selectable : MonoBehaviour
    {
        /// <summary>
        /// This field alone gates clicks here, while in Unity a parent CanvasGroup that is not
        /// interactable also blocks them.
        /// </summary>
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// Any click invokes onClick, since this PointerEventData holds no button, but Unity's
        /// Button reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled && interactable && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float min, max = 1f, current;
        bool whole;

        public float minValue { get { return min; } set { min = value; Set(current); } }
        public float maxValue { get { return max; } set { max = value; Set(current); } }
        public bool wholeNumbers { get { return whole; } set { whole = value; Set(current); } }
        public float value { get { return current; } set { Set(value); } }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, min, max);
            if (whole) v = Mathf.Round(v);
            if (v == current) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public Text captionText;
        int current;

        public int value
        {
            get { return current; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == current) return;
                current = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> names)
        {
            foreach (string name in names) options.Add(new OptionData(name));
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = current < options.Count ? options[current].text : "";
        }
    }
}
