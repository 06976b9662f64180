/*
 * XML request describing a department: id, name, code, default passage, head and deputy ids, type,
 * parent and position, two LA flags, company, subunit and parking counter data.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain;


namespace Fentevo.Rest.Services.Departments
{
    [XmlRoot("departments_request")]
    public class DepartmentsServiceRequest
    {
        public DepartmentsServiceRequest()
        {
        }

        /// <summary>
        /// Most elements carry explicit lowercase names, while LAReplacementRequired,
        /// LAMiddleAddresseeRequired and ParkingCounterData keep their property names.
        /// </summary>
        [XmlElement("id")]
        public int Id { get; set; }
        [XmlElement("name")]
        public string Name { get; set; }
        [XmlElement("code")]
        public string Code { get; set; }
        [XmlElement("defaultpassageid")]
        public int DefaultPassageId { get; set; }
        [XmlElement("departmentheadid")]
        public int DepartmentHeadId { get; set; }
        [XmlElement("departmentheaddeputyid")]
        public int DepartmentHeadDeputyId { get; set; }
        /// <summary>
        /// The DepartmentType value is written by its enum member name inside the departmenttype
        /// element.
        /// </summary>
        [XmlElement("departmenttype")]
        public DepartmentType Type { get; set; }
        [XmlElement("parentid")]
        public int ParentId { get; set; }
        [XmlElement("position")]
        public int Position { get; set; }
        [XmlElement]
        public bool LAReplacementRequired { get; set; }
        [XmlElement("company")]
        public Company Company { get; set; }
        [XmlElement("subunit")]
        public Subunit Subunit { get; set; }
        /// <summary>
        /// ParkingCounterData is written as repeated ParkingCounterData elements without a wrapper.
        /// </summary>
        [XmlElement]
        public List<Counter> ParkingCounterData { get; set; }

        [XmlElement]
        public bool LAMiddleAddresseeRequired { get; set; }
    }
}
