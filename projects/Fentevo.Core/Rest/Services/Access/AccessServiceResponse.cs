/*
 * Reply for access operations. Status and Message come from ServiceResponseBase, and the
 * constructor presets success. The lists carry access groups, accesses, deleted ids and keypads,
 * and AccessKeypad is the keypad entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Access
{
    [XmlRoot("access_response")]
    public class AccessServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// The failure codes run from -2 to -14 and are set in Status; 0 means success.
        /// </summary>
        public const int StatusInvalidAccessAction = -2;
        public const int StatusInvalidAccessGroup = -3;
        public const int StatusAccessGroupHasUsers = -4;
        public const int StatusAccessGroupHasCards = -5;
        public const int StatusAccessGroupFrontDesk = -6;
        public const int StatusAccessGroupIsImpExpDefault = -7;
        public const int StatusInvalidAccessLocation = -8;
        /// <summary>
        /// It lacks the Status prefix of its neighbours but is read from Status the same way.
        /// </summary>
        public const int InsufficientRights = -9;
        public const int StatusInvalidAccessRevision = -10;
        public const int StatusInvalidAccessRevisionTimetable = -11;
        public const int StatusInvalidAccessRevisionCalendar = -12;
        public const int StatusInvalidAccessRevisionRegion = -13;
        public const int StatusInvalidAccessRevisionShift = -14;

        /// <summary>
        /// Starts every response as success, so a handler only has to overwrite Status and Message
        /// on failure.
        /// </summary>
        public AccessServiceResponse()
        {
            Message = "Success";
            Status = 0;
        }

        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("accessgroup")]
        public List<AccessesCollection> AccessGroups { get; set; }

        [XmlElement("access")]
        public List<Fentevo.Domain.Access> Accesses { get; set; }

        [XmlElement("deleted")]
        public List<int> DeletedAccesses { get; set; }

        [XmlElement("keypad")]
        public List<AccessKeypad> Keypads { get; set; }
    }

    [XmlRoot("keypad")]
    public class AccessKeypad
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to build instances while reading.
        /// </summary>
        public AccessKeypad()
        {
        }

        public AccessKeypad(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// The id and name are attributes of the keypad element, not child elements.
        /// </summary>
        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
