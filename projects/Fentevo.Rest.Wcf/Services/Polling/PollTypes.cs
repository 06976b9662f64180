/*
 * Request and response shapes for polling. A poll_request carries an observer id, a poll time, an
 * event count, a flag asking for device info, and lists of place and controller ids. The
 * poll_response returns the observer id with hardware events, device statuses and background
 * tasks. The response is marked for both XmlSerializer and DataContract serialization, and the two
 * do not include the same members.
 */
using System;
using System.Linq;
using System.ServiceModel;

using System.ServiceModel.Web;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using Fentevo.Domain;
using PelmeRia;
using PelmeRia.Manager;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.Application.Managers;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Polling
{

    [XmlRoot("poll_request")]
    public class PollServiceRequest
    {
        public PollServiceRequest()
        {
        }

        [XmlElement]
        public int Id { get; set; }

        [XmlElement("deviceinfo")]
        public bool ReturnDeviceInfo { get; set; }

        [XmlElement("polltime")]
        public int PollTime { get; set; }

        [XmlElement("numberofevents")]
        public int NumberOfEvents { get; set; }

        [XmlElement]
        public int ObserverId { get; set; }

        [XmlArray]
        public List<int> PlaceIds { get; set; }

        [XmlArray]
        public List<int> ControllerIds { get; set; }
    }

    [DataContract]
    [XmlRoot("poll_response")]
    public class PollServiceResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase, IServiceResponse
    {
        public PollServiceResponse()
        {
        }

        [DataMember]
        [XmlElement]
        public int ObserverId { get; set; }

        /// <summary>
        /// This list is left out of DataContract serialization but still written as an XML array,
        /// so only the XML form carries hardware events. Tasks below is handled the same way.
        /// </summary>
        [IgnoreDataMember]
        [XmlArray]
        public List<HardwareEvent> HardwareEvents { get; set; }

        [DataMember]
        [XmlElement("devicestatus")]
        public List<FentevoDeviceStatus> DeviceStatuses { get; set; }

        [IgnoreDataMember]
        [XmlElement("task")]
        public List<Application.Managers.BackgroundTask> Tasks { get; set; }
    }
}
