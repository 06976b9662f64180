/*
 * Carries an absence confirmation action in two forms. For XML it travels as an attribute through
 * Action, and for JSON and DataContract it travels as text named "Action" through ActionJSON.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats;

[XmlRoot]
[DataContract]
public class AddonAbsenceConfirmation
{
    [XmlAttribute]
    [JsonIgnore]
    public FentevoLib.Definitions.AbsenceConfirmationAction Action { get; set; }

    [JsonPropertyName("Action")]
    [DataMember(Name = "Action")]
    [XmlIgnore]
    public string ActionJSON
    {
        get => Action.ToString();
        // Enum.Parse throws on null or an unknown name, and it also accepts a numeric string.
        set => Action = (FentevoLib.Definitions.AbsenceConfirmationAction)Enum.Parse(typeof(FentevoLib.Definitions.AbsenceConfirmationAction), value);
    }
}
