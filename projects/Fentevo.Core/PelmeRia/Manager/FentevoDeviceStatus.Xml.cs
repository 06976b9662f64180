/*
 * Tracks the status of one controller and reports changes. Success, Error and Failure stamp the
 * time, store any message and set Status, whose setter calls the private StatusChanged handler
 * only when the value actually changes. The reader and door handlers stamp LastContact, take over
 * the list from their argument and always call the handler. The two-argument constructor supplies
 * the handler, while the parameterless one leaves the handler and both lists null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using PelmeRia.Definitions;

using Statuses = PelmeRia.FentevoDeviceStatus.Statuses;

namespace PelmeRia.Manager
{
    [XmlRoot(ElementName = "devicestatus")]
    [DataContract]
    public class FentevoDeviceStatus : EventArgs
    {
        [XmlAttribute(AttributeName = "controllerid")]
        [DataMember]
        public int ControllerId { get; set; }

        [XmlAttribute(AttributeName = "packetnumok")]
        [DataMember]
        public int PacketNumOK { get; set; }

        [XmlAttribute(AttributeName = "packetnumerror")]
        [DataMember]
        public int PacketNumError { get; set; }

        /// <summary>
        /// This property has no DataMember, so the data-contract serializer leaves it out; the same
        /// holds for LastSuccess and LastError.
        /// </summary>
        [XmlAttribute(AttributeName = "lastcontact")]
        public DateTime LastContact { get; set; }


        [XmlAttribute(AttributeName = "lastsuccess")]
        public DateTime LastSuccess { get; set; }


        [XmlAttribute(AttributeName = "lasterror")]
        public DateTime LastError { get; set; }

        [XmlAttribute(AttributeName = "lasterrormsg")]
        [DataMember]
        public string LastErrorMsg { get; set; }

        Statuses status;

        [XmlAttribute(AttributeName = "status")]
        [DataMember]
        public Statuses Status
        {
            get { return status; }
            set
            {
                // The old value is compared before assigning, so calling Success twice raises the
                // event once: OK to OK raises nothing, and OK to ERROR raises. The sender passed
                // here is null.
                bool changed = (status != value);
                status = value;
                if (changed) StatusChanged?.Invoke(null, this);
            }
        }

        /// <summary>
        /// Only OK counts as connected; ERROR and FAILED do not.
        /// </summary>
        public bool IsConnected
        {
            get => (status == Statuses.OK);
        }



        public List<ReaderStatus> ReaderStatuses { get; set; }

        /// <summary>
        /// Stores the argument's list reference rather than a copy, so later writes through that
        /// DeviceReaderInfo show up here. The event is raised with the caller's sender.
        /// </summary>
        public void DeviceReaderStateChanged(object sender, DeviceReaderInfo args)
        {
            Contact();
            ReaderStatuses = args.ReaderStatuses;
            StatusChanged?.Invoke(sender, this);
        }


        public List<DoorStatus> DoorStatuses { get; set; }

        public void DeviceDoorStateChanged(object sender, DeviceDoorInfo args)
        {
            Contact();
            DoorStatuses = args.DoorStatuses;
            StatusChanged?.Invoke(sender, this);
        }


        public FentevoDeviceStatus()
        {}

        public FentevoDeviceStatus(int controllerId, EventHandler<FentevoDeviceStatus> statusChanged)
        {
            ControllerId = controllerId;
            StatusChanged = statusChanged;
            ReaderStatuses = new List<ReaderStatus>();
            DoorStatuses = new List<DoorStatus>();
        }

        /// <summary>
        /// LastContact gets the same instant as LastSuccess rather than a second DateTime.Now
        /// reading.
        /// </summary>
        public void Success()
        {
            LastSuccess = DateTime.Now;
            LastContact = LastSuccess;
            Status = Statuses.OK;
        }

        public void Contact()
        {
            LastContact = DateTime.Now;
        }

        /// <summary>
        /// Differs from Failure only in the status it sets, and neither method touches LastContact.
        /// </summary>
        public void Error(string msg)
        {
            LastError = DateTime.Now;
            LastErrorMsg = msg;
            Status = Statuses.ERROR;
        }

        public void Failure(string msg)
        {
            LastError = DateTime.Now;
            LastErrorMsg = msg;
            Status = Statuses.FAILED;
        }

        public void PacketNumOKInc()
        {
            PacketNumOK++;
        }

        public void PacketNumErrorInc()
        {
            PacketNumError++;
        }

        /// <summary>
        /// Resets both counters together and does not raise StatusChanged.
        /// </summary>
        public void PacketNumClear()
        {
            PacketNumOK = 0;
            PacketNumError = 0;
        }

        public override string ToString()
        {
            return "Status: " + Enum.GetName(typeof(Statuses), Status) + ", LastContact: " + LastContact.ToString() + ", LastSuccess: " + LastSuccess.ToString() + ", LastError: " + LastError.ToString();
        }

        /// <summary>
        /// The event is private, so handlers can come only from the constructor.
        /// </summary>
        private event EventHandler<FentevoDeviceStatus> StatusChanged;
    }
}
