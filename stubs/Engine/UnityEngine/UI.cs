// Stand-in for the engine's UnityEngine.UI components: they hold their values and fire their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font = new Font();
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Any pointer button clicks here. Unity's Button ignores every button but the left one,
        /// and its interactable test also weighs the CanvasGroups above it.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled && gameObject.activeInHierarchy && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;
    }

    public class Slider : Selectable
    {
        // Set the range before the value: a value is clamped when it is set.
        public float minValue = 0f, maxValue = 1f;
        /// <summary>
        /// Changing minValue, maxValue or wholeNumbers here leaves the stored value as it is.
        /// Unity's Slider re-clamps and re-rounds the value whenever any of them changes.
        /// </summary>
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float m_Value;

        public float value
        {
            get { return m_Value; }
            set { if (Set(value)) onValueChanged.Invoke(m_Value); }
        }

        public void SetValueWithoutNotify(float input) => Set(input);

        // Clamps (and rounds) the input; true when the value changed.
        bool Set(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) v = (float)Math.Round(v);
            if (m_Value == v) return false;
            m_Value = v;
            return true;
        }
    }

    public class InputField : Selectable
    {
        // Only one field has the keyboard at a time.
        static InputField focused;

        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        public bool isFocused => focused == this;

        public void SetTextWithoutNotify(string value) => m_Text = value ?? "";

        public void Select()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy || isFocused) return;
            if (focused != null) focused.DeactivateInputField();
            focused = this;
        }

        // Ends editing: the field loses the keyboard and onEndEdit gets its text.
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            focused = null;
            onEndEdit.Invoke(m_Text);
        }

        // Runs after Update and OnGUI, so scripts still see isFocused in the frame Enter goes down.
        void LateUpdate()
        {
            if (isFocused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) DeactivateInputField();
        }

        void OnDisable() => DeactivateInputField();
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }

        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        int m_Value;

        // Without options the value stays; otherwise it is clamped to them.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (options.Count == 0) return;
                int v = Math.Clamp(value, 0, options.Count - 1);
                if (m_Value == v) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            // Here the caption is emptied when the value lies past the end of the options, for
            // example after options were removed. Unity clamps the index and shows the last
            // option.
            if (captionText != null) captionText.text = m_Value < options.Count ? options[m_Value].text : "";
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float scaleFactor = 1f;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Axis { Horizontal, Vertical }

        public Axis startAxis;
    }
}
