// Stand-in for UnityEngine.UI: the widgets the screens look up, without rendering.
using System;
using System.Xml;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Behaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool m_bIsOn;

        /// <summary>Setting a new value raises onValueChanged, as the engine's toggle does.</summary>
        public bool isOn
        {
            get => m_bIsOn;
            set
            {
                if (m_bIsOn == value)
                    return;
                m_bIsOn = value;
                // Under a ToggleGroup, switching one on switches the others off.
                if (value && transform.parent?.GetComponent<ToggleGroup>() != null)
                    for (int i = 0; i < transform.parent.childCount; i++)
                        if (transform.parent.GetChild(i).GetComponent<Toggle>() is Toggle kOther && kOther != this)
                            kOther.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        protected internal override void CopyFrom(Component kSource) => m_bIsOn = ((Toggle)kSource).m_bIsOn;
        protected internal override void Load(XmlElement kNode) => m_bIsOn = kNode.GetAttribute("isOn") == "true";
    }

    public class ToggleGroup : Behaviour { }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>
    /// The stand-in's rendering: a changed text of a scene object is printed.
    /// </summary>
    public class Text : Behaviour
    {
        private string m_kText = "";

        public virtual string text
        {
            get => m_kText;
            set
            {
                if (m_kText != value && gameObject != null && gameObject.inScene)
                    Console.WriteLine($"[{gameObject.name}] {value}");
                m_kText = value;
            }
        }

        protected internal override void CopyFrom(Component kSource) => text = ((Text)kSource).text;
        protected internal override void Load(XmlElement kNode) => text = kNode.GetAttribute("text");
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = "";
    }
}
