// Part of the engine stand-in (stubs/UnityEngine): Selectable and the controls built on it (Button, InputField, Slider, Dropdown) — they hold their values and fire their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public Graphic targetGraphic { get; set; }

        /// <summary>Whether the control takes input: interactable, active and enabled.</summary>
        public bool IsInteractable()
        {
            return interactable && isActiveAndEnabled;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A left click on an interactable button fires onClick.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }

    /// <summary>
    /// A text field. Setting text fires onValueChanged (when it changes) and shows the text in
    /// textComponent; onEndEdit is fired by whoever ends the edit.
    /// </summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";

        public Text textComponent { get; set; }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? "";
                if (newText == m_Text)
                {
                    return;
                }
                m_Text = newText;
                if (textComponent != null)
                {
                    textComponent.text = m_Text;
                }
                onValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Gives the field the keyboard focus; there is no keyboard here, so nothing changes.</summary>
        public void ActivateInputField()
        {
        }
    }

    /// <summary>A slider: value is kept within minValue..maxValue; a change fires onValueChanged.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_Value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                float newValue = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers)
                {
                    newValue = Mathf.Round(newValue);
                }
                if (newValue == m_Value)
                {
                    return;
                }
                m_Value = newValue;
                onValueChanged.Invoke(m_Value);
            }
        }
    }

    /// <summary>A drop-down list: value picks an option; a change fires onValueChanged and shows the option in captionText.</summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_Value;
        private List<OptionData> m_Options = new List<OptionData>();

        public Text captionText { get; set; }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public int value
        {
            get { return m_Value; }
            set
            {
                int newValue = Mathf.Clamp(value, 0, Math.Max(m_Options.Count - 1, 0));
                if (newValue == m_Value)
                {
                    return;
                }
                m_Value = newValue;
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_Value < m_Options.Count && m_Options[m_Value] != null ? m_Options[m_Value].text : "";
            }
        }
    }
}
