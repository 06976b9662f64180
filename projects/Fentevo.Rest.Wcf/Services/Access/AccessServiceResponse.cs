/*
 * Describes the XML reply of the access management service, which XmlSerializer writes under the
 * root element access_response. A new instance starts out reporting success, so only a failure
 * needs Status and Message changed. The negative codes below cover session, access group and
 * access revision errors, and the lists carry whichever groups, accesses, deleted ids or keypads
 * the reply returns.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Access
{
    /// <summary>
    /// Класс описывает XML ответ от сервиса управлением доступами.
    /// </summary>
    [XmlRoot("access_response")]
    public class AccessServiceResponse : ServiceResponseBase, IServiceResponse
    {
        #region [Public constants]

        /// <summary>
        /// Zero means success and each error code here is negative, so a client can detect any
        /// failure by testing for Status below zero.
        /// </summary>
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;

        // Группа доступа
        public const int StatusInvalidAccessAction           = -2;
        public const int StatusInvalidAccessGroup            = -3;
        public const int StatusAccessGroupHasUsers           = -4;
        public const int StatusAccessGroupHasCards           = -5;
        public const int StatusAccessGroupFrontDesk          = -6;
        public const int StatusAccessGroupIsImpExpDefault    = -7;
        public const int StatusInvalidAccessLocation         = -8;
        public const int InsufficientRights                  = -9;
        public const int StatusInvalidAccessRevision         = -10;
        public const int StatusInvalidAccessRevisionTimetable= -11;
        public const int StatusInvalidAccessRevisionCalendar = -12;
        public const int StatusInvalidAccessRevisionRegion   = -13;
        public const int StatusInvalidAccessRevisionShift    = -14;

        #endregion
        #region [.ctor()]

        public AccessServiceResponse()
        {
            Message = "Success";
            Status  = StatusSuccess;
        }

        #endregion
        #region [Properties]

        [XmlElement("id")]
        public int Id { get; set; }

        /// <summary>
        /// Each list is written as repeated elements directly under the root, with no wrapper
        /// element, and a null list writes no elements at all.
        /// </summary>
        [XmlElement("accessgroup")]
        public List<AccessesCollection> AccessGroups { get; set; }

        [XmlElement("access")]
        public List<Domain.Access> Accesses { get; set; }

        [XmlElement("deleted")]
        public List<int> DeletedAccesses { get; set; }

        [XmlElement("keypad")]
        public List<AccessKeypad> Keypads { get; set; }

        #endregion
    }
}
