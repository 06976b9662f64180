/*
 * XML contracts for user saldo operations. There is an update request with per-user saldo entries
 * and boolean attributes, and a reset request by year, month, user ids and property names. There
 * is also a fond request for one user's monthly statistic sums, month and year, and a response
 * whose Status starts at success.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Services;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLibEX;
using Fentevo.Rest.Services.UsersSaldo;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Web;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.UsersSaldo
{
    [XmlRoot("userssaldo_request")]
    public class UsersSaldoServiceRequest
    {
        public UsersSaldoServiceRequest()
        {
        }

        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlElement("usersaldo")]
        public List<UserSaldo> UserSaldo { get; set; }

        /// <summary>
        /// A boolean attribute that is absent from the XML stays false.
        /// </summary>
        [XmlAttribute("isleave")]
        public Boolean isLeave { get; set; }

        [XmlAttribute("isoldleave")]
        public Boolean isOldLeave { get; set; }

        [XmlAttribute("istotalleave")]
        public Boolean isTotalLeave { get; set; }

        [XmlAttribute("ismaxplus")]
        public Boolean isMaxPlus { get; set; }

        /// <summary>
        /// With no name given, XmlSerializer uses the property name, so this attribute is written
        /// as "isMaxMonthyPlus", unlike the lowercase names around it; the same holds for
        /// isAllowedOldLeaveAfterExpired.
        /// </summary>
        [XmlAttribute]
        public Boolean isMaxMonthyPlus { get; set; }

        [XmlAttribute("iscannegativeplus")]
        public Boolean isCanNegativePlus { get; set; }

        [XmlAttribute("ismaxovertime")]
        public Boolean isMaxOvertime { get; set; }

        [XmlAttribute("ismaxstimulation")]
        public Boolean isMaxStimulation { get; set; }

        [XmlAttribute]
        public Boolean isAllowedOldLeaveAfterExpired { get; set; }
    }

    [XmlRoot("userssaldoreset_request")]
    public class UsersSaldoServiceResetRequest
    {
        public UsersSaldoServiceResetRequest()
        {
        }

        [XmlAttribute("id")]
        public int Id { get; set; }

        [XmlAttribute("foryear")]
        public int ForYear { get; set; }

        [XmlAttribute("month")]
        public int Month { get; set; }

        /// <summary>
        /// Each user id and each property name is its own repeated element, with no wrapper.
        /// </summary>
        [XmlElement("userid")]
        public List<Int32> UserIds { get; set; }

        [XmlElement("saldopropertyname")]
        public List<String> SaldoPropertyNames { get; set; }
    }

    [XmlRoot("usersaldoservicefond_request")]
    public class UserSaldoServiceFondRequest
    {
        public UserSaldoServiceFondRequest()
        {
            
        }

        /// <summary>
        /// These attributes keep their property names (FondId, ForUser, Month, Year), and each
        /// statistic sum is a repeated StatisticSums element.
        /// </summary>
        [XmlAttribute]
        public int FondId { get; set; }
        [XmlAttribute]
        public int ForUser { get; set; }
        [XmlAttribute]
        public int Month { get; set; }
        [XmlAttribute]
        public int Year { get; set; }
        [XmlElement]
        public List<Fentevo.Domain.TA.MonthlyStatisticSum> StatisticSums { get; set; }
    }

    [XmlRoot("userssaldo_response")]
    public class UsersSaldoServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Starts as StatusSuccess with the message "Success"; every failure code below is
        /// negative.
        /// </summary>
        public UsersSaldoServiceResponse()
        {
            Status = StatusSuccess;
            Message = "Success";
        }

        public const Int32 StatusSuccess = 0;
        public const Int32 StatusInvalidSession = -1;
        public const Int32 UnknownUser = -2;
        public const Int32 InvalidLicense = -3;
        public const Int32 UserDoNotHaveRight = -4;
        public const Int32 MonthAlreadyLocked = -5;
    }
}
