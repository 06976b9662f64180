/*
 * Describes one controller function as an XML element whose fields all serialize as attributes;
 * XmlSerializer builds it through the empty constructor, and code builds it through the
 * four-argument one.
 */
using System.Xml.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    [XmlRoot]
    public class ControllerFunction
    {
        [XmlAttribute]
        public int Id;
        [XmlAttribute]
        /// <summary>
        /// Function hardware number
        /// </summary>
        public int HardwareNumber;
        [XmlAttribute]
        public string Class;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public bool Allowed;

        public ControllerFunction()
        {
        }

        /// <summary>
        /// Allowed is not set here, so it stays false.
        /// </summary>
        public ControllerFunction(int Id, int HardwareNumber, string Class, string Name)
        {
            this.Id = Id;
            this.HardwareNumber = HardwareNumber;
            this.Class = Class;
            this.Name = Name;
        }
    }
}
