/*
 * Defines a persisted, XML-serializable macro record. The domain mapper maps each property marked
 * [Property] to a column of the macro table, and the XML attributes fix the names used when a
 * macro is written to or read from a "macro" document. Most of the record is flat numbered slots
 * of plain ints: outputs, input conditions with their macros, timers with their macros, and
 * readers. The one member that is not a column, MC, ties the record to its MacroController rows by
 * looking them up through this object's Id. No member checks or links the slot values; the code
 * that reads or writes them decides what they mean.
 */
using Fentevo.DomainMapper;
using PelmeRia;

namespace Fentevo.Domain;

/// <summary>
/// The XML root name and the DBTable mapping do not depend on the class name. Changing "macro" here
/// means XmlSerializer no longer accepts documents that were written with the old root element.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute("macro")]
[DBTable]
public class Macro : FentevoObject
{
    /// <summary>
    /// Name and most other members are XML attributes on the root element, while Description is a
    /// child element. Switching either kind changes the document shape, and existing files would no
    /// longer bind that value.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("name")]
    [Property]
    public string Name { get; set; }

    [System.Xml.Serialization.XmlElementAttribute("description")]
    [Property]
    public string Description { get; set; }

    /// <summary>
    /// The explicit Column, together with ReservedKeyword = true, tells the mapper that the column
    /// name "Show" is a reserved word. Keep the flag paired with the column name if either one is
    /// changed.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("show")]
    [Property(Column = "Show", ReservedKeyword = true)]
    public bool Show { get; set; }

    /// <summary>
    /// MC has no [Property], so it is not a column. Each read asks FentevoObjectCollection for the
    /// MacroController rows whose "Macro" property (MacroController.FK_MACRO) equals this Id, so
    /// changing Id changes what it returns. It is written out as repeated "mc" elements.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("mc")]
    public System.Collections.Generic.List<MacroController> MC
    { get { return FentevoObjectCollection<MacroController>.GetByPropertyIfSet(MacroController.FK_MACRO, Id); } }

    /// <summary>
    /// EventId and EventReader are stored as raw ints; nothing in this class checks them against
    /// any other record.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("eventid")]
    [Property]
    public int EventId { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("eventreader")]
    [Property]
    public int EventReader { get; set; }

    /// <summary>
    /// Only Output0 to Output3 are declared here; Output4 to Output15 come further down, after
    /// Reader4. The split is in declaration order only, and the XML names follow the slot numbers,
    /// not the position.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("output0")]
    [Property]
    public int Output0 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output1")]
    [Property]
    public int Output1 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output2")]
    [Property]
    public int Output2 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output3")]
    [Property]
    public int Output3 { get; set; }

    /// <summary>
    /// Each input slot N is a pair, InputNCondition and InputNMacro, both plain ints. Slots 0 to 7
    /// are declared here and 8 to 15 after Output15, so a new slot needs both halves with matching
    /// "inputNcondition" and "inputNmacro" XML names.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("input0condition")]
    [Property]
    public int Input0Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input0macro")]
    [Property]
    public int Input0Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input1condition")]
    [Property]
    public int Input1Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input1macro")]
    [Property]
    public int Input1Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input2condition")]
    [Property]
    public int Input2Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input2macro")]
    [Property]
    public int Input2Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input3condition")]
    [Property]
    public int Input3Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input3macro")]
    [Property]
    public int Input3Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input4condition")]
    [Property]
    public int Input4Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input4macro")]
    [Property]
    public int Input4Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input5condition")]
    [Property]
    public int Input5Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input5macro")]
    [Property]
    public int Input5Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input6condition")]
    [Property]
    public int Input6Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input6macro")]
    [Property]
    public int Input6Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input7condition")]
    [Property]
    public int Input7Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input7macro")]
    [Property]
    public int Input7Macro { get; set; }

    /// <summary>
    /// Timer slots 0 to 3 pair a duration with a macro value in the same way as the inputs. This
    /// class does not fix the unit of the duration.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("time0duration")]
    [Property]
    public int Time0Duration { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("time0macro")]
    [Property]
    public int Time0Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("time1duration")]
    [Property]
    public int Time1Duration { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("time1macro")]
    [Property]
    public int Time1Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("time2duration")]
    [Property]
    public int Time2Duration { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("time2macro")]
    [Property]
    public int Time2Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("time3duration")]
    [Property]
    public int Time3Duration { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("time3macro")]
    [Property]
    public int Time3Macro { get; set; }

    /// <summary>
    /// Reader1 to Reader4 are numbered from 1, unlike the zero-based output, input and timer slots.
    /// Reader5 to Reader16 follow after Type.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("reader1")]
    [Property]
    public int Reader1 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader2")]
    [Property]
    public int Reader2 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader3")]
    [Property]
    public int Reader3 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader4")]
    [Property]
    public int Reader4 { get; set; }

    /// <summary>
    /// Continues the output slots, giving sixteen in total, Output0 to Output15.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("output4")]
    [Property]
    public int Output4 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output5")]
    [Property]
    public int Output5 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output6")]
    [Property]
    public int Output6 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output7")]
    [Property]
    public int Output7 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output8")]
    [Property]
    public int Output8 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output9")]
    [Property]
    public int Output9 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output10")]
    [Property]
    public int Output10 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output11")]
    [Property]
    public int Output11 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output12")]
    [Property]
    public int Output12 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output13")]
    [Property]
    public int Output13 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output14")]
    [Property]
    public int Output14 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("output15")]
    [Property]
    public int Output15 { get; set; }

    /// <summary>
    /// Continues the input pairs, giving sixteen slots, Input0 to Input15.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("input8condition")]
    [Property]
    public int Input8Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input8macro")]
    [Property]
    public int Input8Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input9condition")]
    [Property]
    public int Input9Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input9macro")]
    [Property]
    public int Input9Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input10condition")]
    [Property]
    public int Input10Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input10macro")]
    [Property]
    public int Input10Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input11condition")]
    [Property]
    public int Input11Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input11macro")]
    [Property]
    public int Input11Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input12condition")]
    [Property]
    public int Input12Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input12macro")]
    [Property]
    public int Input12Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input13condition")]
    [Property]
    public int Input13Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input13macro")]
    [Property]
    public int Input13Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input14condition")]
    [Property]
    public int Input14Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input14macro")]
    [Property]
    public int Input14Macro { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input15condition")]
    [Property]
    public int Input15Condition { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("input15macro")]
    [Property]
    public int Input15Macro { get; set; }

    /// <summary>
    /// No name is given, so XmlSerializer uses the property name and writes this attribute as
    /// "Type" with a capital letter, unlike the lower-case names elsewhere. The enum value is
    /// written by member name.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute]
    [Property]
    public MacroType Type { get; set; }

    /// <summary>
    /// The last block of reader slots, giving sixteen readers numbered 1 to 16.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("reader5")]
    [Property]
    public int Reader5 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader6")]
    [Property]
    public int Reader6 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader7")]
    [Property]
    public int Reader7 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader8")]
    [Property]
    public int Reader8 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader9")]
    [Property]
    public int Reader9 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader10")]
    [Property]
    public int Reader10 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader11")]
    [Property]
    public int Reader11 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader12")]
    [Property]
    public int Reader12 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader13")]
    [Property]
    public int Reader13 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader14")]
    [Property]
    public int Reader14 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader15")]
    [Property]
    public int Reader15 { get; set; }

    [System.Xml.Serialization.XmlAttributeAttribute("reader16")]
    [Property]
    public int Reader16 { get; set; }
}
