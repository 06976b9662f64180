/*
 * Maps an XML element with the ds, nazivVpogledovalca and namen values, and normalizes ds as it is
 * set.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.eVem.DTO
{
    [XmlRoot]
    public class Vpogledovalec
    {
        [XmlElement]
        public string ds { 
            get {
                return _ds;
            }
            // Drops a leading "SI" in any letter case, so "si123" and "SI123" both store "123";
            // otherwise the value is kept unchanged.
            set
            {
                if(value.ToUpper().StartsWith("SI"))
                    _ds = value.Substring(2);
                else
                    _ds = value;
            }
        }

        private string _ds = "";

        [XmlElement]
        public string nazivVpogledovalca { get; set; }

        [XmlElement]
        public string namen { get; set; }

    }
}
