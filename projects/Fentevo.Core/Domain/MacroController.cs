/*
 * Links one Macro to one Controller as a mapped, XML-serializable row, with an order value, a
 * local id, a placed flag and an event type.
 */
using Fentevo.DomainMapper;

namespace Fentevo.Domain;

[System.Xml.Serialization.XmlRootAttribute("macro_controller")]
[DBTable]
public class MacroController : FentevoObject
{
    public MacroController()
    {
    }

    /// <summary>
    /// These constants hold property names, not values. Macro.MC passes FK_MACRO, so its lookup
    /// filters on the Macro property of this class.
    /// </summary>
    public static string FK_CONTROLLER = "Controller";
    public static string FK_MACRO = "Macro";

    [System.Xml.Serialization.XmlAttributeAttribute("macro")]
    [Property]
    public int Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("controller")]
    [Property]
    public int Controller { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("order")]
    [Property]
    public int McOrder { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("localid")]
    [Property]
    public int LocalId { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("placed")]
    [Property(Default = "0")]
    public bool Placed { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute]
    [Property]
    public int EventTypeId { get; set; }
}
