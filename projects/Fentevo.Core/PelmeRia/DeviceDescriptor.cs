/*
 * Describes one controller's capabilities as a value type that XmlSerializer writes as a single
 * devicedescriptor element. Every field is stored as an XML attribute rather than as a child
 * element.
 */
using System.Xml.Serialization;


namespace PelmeRia
{
    /// <summary>
    /// Being a struct, each assignment or pass copies all ten fields, so changing a copy leaves the
    /// original untouched.
    /// </summary>
    [XmlRoot("devicedescriptor")]
    public struct DeviceDescriptor
    {
        /// <summary>
        /// XmlSerializer writes enum attributes by member name, so renaming an enum member changes
        /// the XML and stops older documents from reading back.
        /// </summary>
        [XmlAttribute("controllertype")]
        public ControllerType controllerType;
        [XmlAttribute("controllerkind")]
        public ControllerKind controllerKind;
        [XmlAttribute("readertype")]
        public ReaderType readerType;
        [XmlAttribute("maxreaders")]
        public int maxReaders;
        [XmlAttribute("maxinputs")]
        public int maxInputs;
        [XmlAttribute("maxoutputs")]
        public int maxOutputs;
        [XmlAttribute("v7legacy")]
        public bool v7Legacy;
        [XmlAttribute("v9network")]
        public bool v9Network;
        [XmlAttribute("controllermodel")]
        public string controllerModel;
        [XmlAttribute("controllerfirmwareversion")]
        public string controllerFirmwareVersion;

        /// <summary>
        /// Sets every field by position. The implicit parameterless constructor remains for
        /// XmlSerializer and leaves numbers at zero, bools false and strings null.
        /// </summary>
        public DeviceDescriptor(ControllerType controllerType, ControllerKind controllerKind, ReaderType readerType, int maxReaders, int maxInputs, int maxOutputs, bool v7Legacy, bool v9Network, string controllerModel, string controllerFirmwareVersion)
        {
            this.controllerType = controllerType;
            this.controllerKind = controllerKind;
            this.readerType = readerType;
            this.maxReaders = maxReaders;
            this.maxInputs = maxInputs;
            this.maxOutputs = maxOutputs;
            this.v7Legacy = v7Legacy;
            this.v9Network = v9Network;
            this.controllerModel = controllerModel;
            this.controllerFirmwareVersion = controllerFirmwareVersion;
        }
    }
}
