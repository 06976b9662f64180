/*
 * Department record persisted and written as XML, holding head and deputy ids, a parent id, a
 * type, lft/rgt and position numbers, a full name and default passage, plus two LA flags.
 */
using System;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("department")]
    [DBTable]
    public class Department : FentevoObject
    {
        public Department()
        {
            
        }

        [XmlAttribute("name")]
        [Property]
        public String Name { get; set; }

        [XmlAttribute("code")]
        [Property]
        public String Code { get; set; }

        /// <summary>
        /// Head and deputy are kept only as integer ids; no user object is resolved in this class.
        /// </summary>
        [XmlAttribute("departmentheadid")]
        [Property]
        public int DepartmentHeadId { get; set; }

        [XmlAttribute("departmentheaddeputyid")]
        [Property]
        public int DepartmentHeadDeputyId { get; set; }

        [XmlAttribute("parentid")]
        [Property]
        public int ParentId { get; set; }

        /// <summary>
        /// The property is named Type but its XML attribute is "departmenttype".
        /// </summary>
        [XmlAttribute("departmenttype")]
        [Property]
        public DepartmentType Type { get; set; }

        /// <summary>
        /// lft and rgt carry no explicit XML name, so they serialize under their property names.
        /// </summary>
        [XmlAttribute]
        [Property]
        public int lft { get; set; }

        [XmlAttribute]
        [Property]
        public int rgt { get; set; }

        [XmlAttribute("position")]
        [Property]
        public int Position { get; set; }

        /// <summary>
        /// FullName is the only column here given an explicit length, 512.
        /// </summary>
        [XmlAttribute("fullname")]
        [Property(Length = 512)]
        public String FullName { get; set; }

        [XmlAttribute("defaultpassageid")]
        [Property]
        public int DefaultPassageId { get; set; }

        [XmlAttribute]
        [Property]
        public bool LAReplacementRequired { get; set; }

        [XmlAttribute]
        [Property]
        public bool LAMiddleAddresseeRequired { get; set; }
    }
}
