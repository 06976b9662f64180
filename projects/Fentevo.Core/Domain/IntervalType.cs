/*
 * Declares XML-serializable catalog records: interval types with a visibility flag, an order and a
 * translation keyword, and interval modifiers that each hold a list of named actions with
 * descriptions. The lowercase properties map to explicitly named XML attributes. An empty
 * attribute class is declared alongside them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
  [XmlRoot("intervaltypes")]
  public class IntervalType
  {
    [XmlAttribute("id")]
    public int id { get; set; }
    [XmlAttribute("name")]
    public string name { get; set; }
    [XmlAttribute("type")]
    public IntervalTypeType type { get; set; }
    [XmlAttribute("visible")]
    public bool visible { get; set; }
    [XmlAttribute("order")]
    public int order { get; set; }
    [XmlAttribute("system")]
    public bool system { get; set; }
    [XmlAttribute("translatekeyword")]
    public string translateKeyword { get; set; }
  }

  [XmlRoot("modifieraction")]
  public class ModifierAction
  {
    [XmlAttribute("modifiername")]
    public string modifierName { get; set; }
    [XmlAttribute("modifierdescription")]
    public string modifierDescription { get; set; }
  }


  [XmlRoot("intervalmodifier")]
  public class IntervalModifier
  {
    [XmlAttribute("type")]
    public IntervalModifierType type { get; set; }

    [XmlAttribute("translatekeyword")]
    public string translateKeyword { get; set; }

    /// <summary>
    /// Without a wrapper element, each repeated modifieraction child becomes one item of this list.
    /// </summary>
    [XmlElement("modifieraction")]
    public List<ModifierAction> modifier { get; set; }
  }

  public class FentevoActiveRecordPropertyAttribute : System.Attribute
  {
  }
}
