/*
 * Describes a command kept for later delivery, persisted through the mapper and serialized to XML
 * as "offlinecommand". It records target addresses, payload fields, and a status with one
 * timestamp per lifecycle stage. The parameterless constructor gives an empty Undefined record.
 * The other constructor creates a command in Created state and leaves the later timestamps and
 * ReturnedAddress for other code to fill in.
 */
using Fentevo.DomainMapper;
using System;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("offlinecommand")]
    [DBTable]
    public class OfflineCommand : FentevoObject
    {
        /// <summary>
        /// XmlSerializer and the mapper call this constructor before they set properties.
        /// DateTime.MinValue stands for a stage that has not happened, and CardNumber starts as an
        /// empty string, not null.
        /// </summary>
        public OfflineCommand()
        {
            SystemId = 0;
            CommandId = 0;
            Type = OfflineCommandType.Undefined;
            Status = OfflineCommandStatus.Undefined;
            CreatedAt = DateTime.MinValue;
            EnqueuedAt = DateTime.MinValue;
            DequeuedAt = DateTime.MinValue;
            ExecutedAt = DateTime.MinValue;
            CanceledAt = DateTime.MinValue;
            ErrorAt = DateTime.MinValue;
            CommunicationAddress = 0;
            ControllerAddress = 0;
            ReturnedAddress = 0;
            NewSystemId = 0;
            TimetableId = 0;
            FunctionNumber = 0;
            CardNumber = String.Empty;
        }

        /// <summary>
        /// Callers supply what the command is and where it goes, and this constructor sets the
        /// status and CreatedAt. ReturnedAddress is not a parameter, so it is always 0 on a new
        /// command.
        /// </summary>
        public OfflineCommand(int systemId, int commandId, OfflineCommandType type,
            int communicationAddress, int controllerAddress,
            int newSystemId, int timetableId, int functionNumber,
            string cardNumber)
        {
            SystemId = systemId;
            CommandId = commandId;
            Type = type;
            Status = OfflineCommandStatus.Created;
            // DateTime.Now is local time, so CreatedAt carries the machine's local clock, not UTC.
            CreatedAt = DateTime.Now;
            EnqueuedAt = DateTime.MinValue;
            DequeuedAt = DateTime.MinValue;
            ExecutedAt = DateTime.MinValue;
            CanceledAt = DateTime.MinValue;
            ErrorAt = DateTime.MinValue;
            CommunicationAddress = communicationAddress;
            ControllerAddress = controllerAddress;
            ReturnedAddress = 0;
            NewSystemId = newSystemId;
            TimetableId = timetableId;
            FunctionNumber = functionNumber;
            CardNumber = cardNumber;
        }

        [XmlAttribute("systemid")]
        [Property]
        public int SystemId { get; set; }

        [XmlAttribute("commandid")]
        [Property]
        public int CommandId { get; set; }

        [XmlAttribute("type")]
        [Property]
        public OfflineCommandType Type { get; set; }

        [XmlAttribute("status")]
        [Property]
        public OfflineCommandStatus Status { get; set; }

        [XmlAttribute("createdat")]
        [Property]
        public DateTime CreatedAt { get; set; }

        [XmlAttribute("enqueuedat")]
        [Property]
        public DateTime EnqueuedAt { get; set; }

        [XmlAttribute("dequeuedat")]
        [Property]
        public DateTime DequeuedAt { get; set; }

        [XmlAttribute("executedat")]
        [Property]
        public DateTime ExecutedAt { get; set; }

        [XmlAttribute("canceledat")]
        [Property]
        public DateTime CanceledAt { get; set; }

        [XmlAttribute("errorat")]
        [Property]
        public DateTime ErrorAt { get; set; }

        [XmlAttribute("communicationaddress")]
        [Property]
        public int CommunicationAddress { get; set; }

        [XmlAttribute("controlleraddress")]
        [Property]
        public int ControllerAddress { get; set; }

        [XmlAttribute("returnedaddress")]
        [Property]
        public int ReturnedAddress { get; set; }

        [XmlAttribute("newsystemid")]
        [Property]
        public int NewSystemId { get; set; }

        [XmlAttribute("functionnumber")]
        [Property]
        public int FunctionNumber { get; set; }

        /// <summary>
        /// Unlike the parameterless constructor, the full constructor stores cardNumber exactly as
        /// given, so this value can be null.
        /// </summary>
        [XmlAttribute("cardnumber")]
        [Property]
        public string CardNumber { get; set; }

        [XmlAttribute("timetableid")]
        [Property]
        public int TimetableId { get; set; }
    }
}
