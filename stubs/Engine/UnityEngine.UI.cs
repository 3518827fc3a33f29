// Stand-in for UnityEngine.UI: the widgets the screens look up, without rendering.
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
                onValueChanged.Invoke(value);
            }
        }

        internal override void CopyFrom(Component kSource) => m_bIsOn = ((Toggle)kSource).m_bIsOn;
        internal override void Load(XmlElement kNode) => m_bIsOn = kNode.GetAttribute("isOn") == "true";
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Behaviour
    {
        public virtual string text { get; set; } = "";

        internal override void CopyFrom(Component kSource) => text = ((Text)kSource).text;
        internal override void Load(XmlElement kNode) => text = kNode.GetAttribute("text");
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = "";
    }
}
