/*
 * A keypad button pairs a key code with its caption, mapped to XML and to a table also marked for
 * mobile use, with a readable ToString and a copy method.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    /// <summary>
    /// Кнопка пункта обслуживания.
    /// </summary>
    [XmlRoot("KeypadButton")]
    [DBTable(UsedInMobile = true)]
    public class KeypadButton : FentevoObject
    {
        [XmlAttribute("keycode")]
        [Property]
        public int KeyCode { get; set; }

        [XmlAttribute("buttontext")]
        [Property]
        public string ButtonText { get; set; }

        public KeypadButton() { }

        public KeypadButton(int keyCode, string buttonText)
        {
            KeyCode = keyCode;
            ButtonText = buttonText;
        }

        public override string ToString()
        {
            // For example, KeyCode 5 with ButtonText "Break" gives "[5] Break".
            return string.Format("[{0}] {1}", KeyCode, ButtonText);
        }

        public KeypadButton Clone()
        {
            // Copies both fields; the string caption is shared, but strings are immutable.
            return (KeypadButton)this.MemberwiseClone();
        }
    }
}
