/*
 * Maps a departments_request XML document onto one department's fields. The fields are integer ids
 * that refer to other records, a DepartmentType, a company, a subunit and a list of parking
 * counters. Any int element left out of the XML reads as 0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Departments
{
    [XmlRootAttribute("departments_request")]
    public class DepartmentsServiceRequest
    {
        public DepartmentsServiceRequest()
        {
        }

        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("name")]        
        public String Name { get; set; }

        [XmlElement("code")]        
        public String Code { get; set; }

        [XmlElement("defaultpassageid")]        
        public int DefaultPassageId { get; set; }

        [XmlElement("departmentheadid")]        
        public int DepartmentHeadId { get; set; }

        [XmlElement("departmentheaddeputyid")]        
        public int DepartmentHeadDeputyId { get; set; }

        [XmlElement("departmenttype")]
        public DepartmentType Type{ get; set; }

        [XmlElement("parentid")]
        public Int32 ParentId { get; set; }

        [XmlElement("position")]
        public Int32 Position { get; set; }

        /// <summary>
        /// With no name given, this element is named after the property itself,
        /// LAReplacementRequired, unlike the lowercase names of the other elements.
        /// </summary>
        [XmlElement]
        public bool LAReplacementRequired { get; set; }

        [XmlElement("company")]
        public Company Company { get; set; }

        [XmlElement("subunit")]
        public Subunit Subunit { get; set; }

        /// <summary>
        /// With no XmlArray wrapper, each Counter is written as a repeated ParkingCounterData
        /// element directly under the root.
        /// </summary>
        [XmlElement]
        public List<Counter> ParkingCounterData { get; set; }
    }
}
