/*
 * A key/value setting, mapped for mobile use, with a short value and a large text value. XML and
 * JSON only see the Protected wrappers: for the three password keys the getters hide the real
 * value, and a setter handed the mask keeps the current one.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace Fentevo.Domain
{
    [XmlRoot("setting")]
    [DBTable(UsedInMobile = true)]
    public class Setting : FentevoObject
    {
        [XmlAttribute("key")]
        [Property(column: "codekskey")]
        public string Key { get; set; }

        [XmlIgnoreElement]
        [JsonIgnore]
        [Property]
        public string Value { get; set; }

        [XmlAttribute("value")]
        [System.Text.Json.Serialization.JsonPropertyName("Value")]
        public string ProtectedValue
        {
            get => IsProtected("******") ? "******" : Value;
            // Writing back the mask that was read leaves the stored password unchanged; any other
            // text replaces it.
            set => Value = IsProtected(value) ? Value : value;
        }

        [XmlIgnoreElement]
        [JsonIgnore]
        [Property(ColumnType = "StringClob")]
        public string ExtendedValue { get; set; }

        [XmlElement("ExtendedValue")]
        [JsonPropertyName("ExtendedValue")]
        public string ProtectedExtendedValue
        {
            // Returns null for password keys rather than the mask, so XmlSerializer leaves the
            // ExtendedValue element out entirely.
            get => IsProtected("******") ? null : ExtendedValue;
            set => ExtendedValue = IsProtected(value) ? ExtendedValue : value;
        }

        private bool IsProtected(string value)
        {
            // Protection depends on Key, so if Key is still unset when a protected setter runs,
            // the mask itself is stored.
            switch (Key)
            {
                case "ExternalEventProcessorPassword":
                case "mail_password":
                case "pop3_password":
                    return value == "******";
                default:
                    return false;
            }
        }

    }
}
