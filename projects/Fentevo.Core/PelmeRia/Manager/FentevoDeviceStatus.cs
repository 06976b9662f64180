using PelmeRia.Definitions;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace PelmeRia.Manager
{
    /// <summary>
    /// Holds the connection state of one controller and is passed as the event args of its
    /// StatusChanged handler. XML uses the DateTime attributes, while JSON uses the string twins in
    /// the sortable "s" form, which carries no time zone offset.
    /// </summary>
    [XmlRoot("devicestatus")]
    [DataContract]
    public class FentevoDeviceStatus : EventArgs
    {
        public enum Statuses { INIT, OK, ERROR, FAILED, Busy };

        /// <summary>
        /// Controller address
        /// </summary>
        [DataMember]
        [XmlAttribute("controllerid")]
        public int ControllerId { get; set; }

        /// <summary>
        /// Count of packets well received
        /// </summary>
        [DataMember]
        [XmlAttribute("packetnumok")]
        public int PacketNumOK { get; set; }

        /// <summary>
        /// Count of packets wrong received
        /// </summary>
        [DataMember]
        [XmlAttribute("packetnumerror")]
        public int PacketNumError { get; set; }


        /// <summary>
        /// Last contact
        /// </summary>
        [IgnoreDataMember]
        [XmlAttribute("lastcontact")]
        public DateTime LastContact { get; set; }

        /// <summary>
        /// For JSON serializer
        /// </summary>
        [DataMember(Name = "LastContact")]
        [XmlIgnore]
        public string LastContactJSON { get => LastContact.ToString("s"); set => LastContact = DateTime.Parse(value); }


        /// <summary>
        /// Last success when communicating the device
        /// </summary>
        [IgnoreDataMember]
        [XmlAttribute("lastsuccess")]
        public DateTime LastSuccess { get; set; }

        /// <summary>
        /// For JSON serializer
        /// </summary>
        [DataMember(Name = "LastSuccess")]
        [XmlIgnore]
        public string LastSuccessJSON { get => LastSuccess.ToString("s"); set => LastSuccess = DateTime.Parse(value); }


        /// <summary>
        /// Last error when communicating the device
        /// </summary>
        [IgnoreDataMember]
        [XmlAttribute("lasterror")]
        public DateTime LastError { get; set; }

        /// <summary>
        /// For JSON serializer
        /// </summary>
        [DataMember(Name = "LastError")]
        [XmlIgnore]
        public string LastErrorJSON { get => LastError.ToString("s"); set => LastError = DateTime.Parse(value); }

        /// <summary>
        /// Last error message
        /// </summary>
        [DataMember]
        [XmlAttribute("lasterrormsg")]
        public string LastErrorMsg { get; set; }


        /// <summary>
        /// Device Status
        /// </summary>
        #region

        private Statuses status;
        /// <summary>
        /// Only the two-argument constructor assigns this handler. With the parameterless
        /// constructor it stays null.
        /// </summary>
        private event EventHandler<FentevoDeviceStatus> StatusChanged;

        /// <summary>
        /// Notifies when the device status changes
        /// </summary>
        [DataMember]
        [XmlAttribute("status")]
        public Statuses Status
        {
            get => status; set
            {
                // Only a real change raises the event, so assigning the current status again is
                // silent. The Status setter passes null as the sender.
                bool isChanged = status != value ? true : false;
                // The field is stored before the event fires, so handlers that read Status see the
                // new value.
                status = value;
                if (isChanged)
                    StatusChanged?.Invoke(null, this);
            }
        }

        /// <summary>
        /// Only OK counts as connected; INIT, ERROR and FAILED all report false. This value is
        /// derived from Status, so neither serializer writes it.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsConnected { get => status == Statuses.OK; }

        #endregion

        /// <summary>
        /// Readers
        /// </summary>
        #region
        /// <summary>
        /// Contains reader names for a Reader-capable unit 
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public List<PelmeRia.Definitions.ReaderStatus> ReaderStatuses { get; set; }

        /// <summary>
        /// Updates the reader statuses and notifies the change
        /// </summary>
        public void DeviceReaderStateChanged(object sender, DeviceReaderInfo args)
        {
            // Reader info counts as contact but not as success, so Status and LastSuccess stay
            // unchanged.
            Contact();
            ReaderStatuses = args.ReaderStatuses;

            // This fires on every call, whether or not anything changed, and forwards the caller's
            // sender instead of null.
            StatusChanged(sender, this);
        }

        #endregion

        /// <summary>
        /// Door status
        /// </summary>
        #region
        /// <summary>
        /// Contains door information for some controllers
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public List<DoorStatus> DoorStatuses { get; set; }

        /// <summary>
        /// Updates the door statuses and notifies the change
        /// </summary>
        public void DeviceDoorStateChanged(object sender, DeviceDoorInfo args)
        {
            // Door info counts as contact but not as success, so Status and LastSuccess stay
            // unchanged.
            Contact();
            DoorStatuses = args.DoorStatuses;

            StatusChanged(sender, this);
        }

        #endregion


        /// <summary>
        /// Constructors
        /// </summary>
        #region
        public FentevoDeviceStatus() { }

        /// <summary>
        /// The lists are created only here. An instance from the parameterless constructor has null
        /// ReaderStatuses and DoorStatuses until they are assigned or deserialized.
        /// </summary>
        public FentevoDeviceStatus(int controllerId, EventHandler<FentevoDeviceStatus> statusChanged)
        {
            ControllerId = controllerId;
            StatusChanged = statusChanged;

            ReaderStatuses = new List<PelmeRia.Definitions.ReaderStatus>();
            DoorStatuses = new List<DoorStatus>();
        }

        #endregion


        /// <summary>
        /// Events
        /// </summary>
        #region

        public void Success()
        {
            LastSuccess = DateTime.Now;
            // This reuses the same timestamp instead of a second DateTime.Now, so LastContact
            // equals LastSuccess after a success.
            LastContact = LastSuccess;
            // Status is set last, so a handler raised by the change already sees the updated
            // timestamps.
            Status = Statuses.OK;
        }

        public void Contact()
        {
            LastContact = DateTime.Now;
        }

        /// <summary>
        /// Error and Failure differ only in the status they set. Both overwrite the previous
        /// message and time, and leave LastSuccess and LastContact untouched.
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

        /// <summary>
        /// packetNum
        /// </summary>
        public void PacketNumOKInc()
        {
            PacketNumOK++;
        }
        public void PacketNumErrorInc()
        {
            PacketNumError++;
        }
        
        /// <summary>
        /// This resets both counters together; status and timestamps are left as they are.
        /// </summary>
        public void PacketNumClear()
        {
            PacketNumOK = 0;
            PacketNumError = 0;
        }

        public override string ToString()
        {
            // Dates here use the current culture's default format, unlike the "s" form used for
            // JSON.
            return "Status: " + Enum.GetName(typeof(Statuses), Status)
                + ", LastContact: " + LastContact.ToString()
                + ", LastSuccess: " + LastSuccess.ToString()
                + ", LastError: " + LastError.ToString();
        }

        #endregion
    }
}
