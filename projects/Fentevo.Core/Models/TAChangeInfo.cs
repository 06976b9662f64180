/*
 * Records one time-attendance change: the action, editor, affected user, period and per-property
 * old and new values. Editor and user ids stored as 0 read back as null through their properties.
 * Dates cross the data contract as "s" strings, and nothing sets them back from those strings.
 */
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Models
{
    [XmlRoot()]
    [DataContract]
    public class TAChangeInfo
    {
        /// <summary>
        /// The private backing fields are not serialised. Only the public properties decide what is
        /// written.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        private int? _EditorAdmin;

        [XmlIgnore]
        [IgnoreDataMember]
        private int? _EditorUser;

        [XmlIgnore]
        [IgnoreDataMember]
        private int? _UserId;

        public TAChangeInfo()
        {
            Details = new List<TaChangeInfoDetail>();
        }

        [XmlAttribute]
        [DataMember]
        public TaChangeActions ChangeAction { get; set; }

        [XmlElement]
        [DataMember]
        public string Notes { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public int? EditorAdmin
        {
            // Zero maps to null, e.g. setting EditorAdmin to 0 reads back as null. Any other
            // value, including null, is returned as stored.
            get
            {
                return _EditorAdmin == 0 ? null : _EditorAdmin;
            }
            set
            {
                _EditorAdmin = value;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public int? EditorUser
        {
            get
            {
                return _EditorUser == 0 ? null : _EditorUser;
            }
            set
            {
                _EditorUser = value;
            }
        }

        [DataMember]
        [XmlIgnore]
        public string EditorLastName { get; set; }

        [DataMember]
        [XmlIgnore]
        public string EditorFirstName { get; set; }

        [DataMember]
        [XmlIgnore]
        public ServiceCallerTypes CallerType { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public DateTime ActionTime { get; set; }

        /// <summary>
        /// The setter ignores its value, so deserialising leaves ActionTime at its default. This
        /// property has no XmlIgnore, so XmlSerializer writes it too.
        /// </summary>
        [DataMember(Name = "ActionTime")]
        public string ActionTimeSON
        {
            get { return ActionTime.ToString("s"); }
            set { }
        }

        [DataMember]
        [XmlIgnore]
        public string? RemoteAddress { get; set; }   // IP address of caller device/person.

        [DataMember]
        [XmlIgnore]
        public int? UserId
        {
            // Serialised through this getter, so a stored 0 goes out as null.
            get
            {
                return _UserId == 0 ? null : _UserId;
            }
            set
            {
                _UserId = value;
            }
        }

        [DataMember]
        [XmlIgnore]
        public string? UserLastName { get; set; }

        [DataMember]
        [XmlIgnore]
        public string? UserFirstName { get; set; }

        [IgnoreDataMember]
        [XmlIgnore]
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// Written as "s" text, and the setter ignores input. Like DateToJSON, it has no XmlIgnore
        /// and so also appears in XML.
        /// </summary>
        [DataMember(Name = "DateFrom")]
        public string DateFromJSON
        {
            get { return DateFrom.ToString("s"); }
            set { }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        public DateTime DateTo { get; set; }

        [DataMember(Name = "DateTo")]
        public string DateToJSON
        {
            get { return DateTo.ToString("s"); }
            set { }
        }

        /// <summary>
        /// Filled with an empty list by the constructor. DataContractSerializer does not run
        /// constructors, so after deserialisation its value comes only from the payload.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public List<TaChangeInfoDetail> Details { get; set; }
    }

    /// <summary>
    /// One changed property of a change record, with its old and new values as text.
    /// </summary>
    [DataContract]
    public class TaChangeInfoDetail
    {
        [DataMember]
        public TaChangeProperties ChangedProperty { get; set; }
        [DataMember]
        public string? OldValue { get; set; }
        [DataMember]
        public string? NewValue { get; set; }

        public TaChangeInfoDetail()
        { }
    }
}
