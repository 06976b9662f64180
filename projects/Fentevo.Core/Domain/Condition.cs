using System;
using System.Collections.Generic;
using Fentevo.DomainMapper;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain
{
    /// <summary>
    /// Trigger condition owned by either a place or an access (FK_PLACE / FK_ACCESS name the
    /// foreign-key properties), with a list of actions to run.
    /// </summary>
    [XmlRoot("condition")]
    [DBTable]
    public class Condition : FentevoObject
    {
        /// <summary>
        /// These constants must match the property names exactly, since they are used as property
        /// keys for lookups.
        /// </summary>
        public const string FK_PLACE = "ParentPlaceId";
        public const string FK_ACCESS = "ParentAccessId";

        /// <summary>
        /// Custom name that can be shown in Camelot.
        /// </summary>
        [XmlAttribute("name")]
        [Property]
        public String Name { get; set; }

        /// <summary>
        /// Description of conditin, so they are distinguishable.
        /// </summary>
        [XmlAttribute("description")]
        [Property]
        public String Description { get; set; }

        [XmlAttribute("placeid")]
        [Property]
        public int ParentPlaceId { get; set; }

        [XmlAttribute("accessid")]
        [Property]
        public int ParentAccessId { get; set; }

        /// <summary>
        /// Standard Fentevo event has time and web does not look if event is too old or not. It is clear it will never have same time. By default (false) when ANd mode is true, we require that all time values are same on both events.
        /// </summary>
        [XmlAttribute("skiponold")]
        [Property]
        public Boolean SkipOnOldEvent { get; set; }

        /// <summary>
        /// If set to false, then will not be evaluated. Will be imported to controller.
        /// </summary>
        [XmlAttribute("enabled")]
        [Property(Default="1")]
        public Boolean Enabled { get; set; }

        /// <summary>
        /// True means AND, false means OR.
        /// </summary>
        [XmlAttribute("andmode")]
        [Property(Default="1")]
        public Boolean AndMode { get; set; }

        /// <summary>
        /// Value 0 is the default for an unset int column.
        /// </summary>
        [XmlAttribute("cprobability")]
        [Property]
        public int CProbability { get; set; }

        [XmlAttribute("ccounterid")]
        [Property]
        public int CCounterId { get; set; }

        /// <summary>
        /// Value of counter
        /// </summary>
        [XmlAttribute("ccountervalue")]
        [Property]
        public int CCounterValue { get; set; }

        /// <summary>
        /// Mathematical operand used for mating of counterid and countervalue. "=", "lte", "gte", "ne". First 3 are supported by Camelot. "ne" in saved as "<>".
        /// </summary>
        [XmlAttribute("ccounteroperand")]
        [Property]
        public String CCounterOperand { get; set; }

        /// <summary>
        /// Condition will required that eventid of evaluated event equals this number. Returns true on match.
        /// </summary>
        [XmlAttribute("ceventid")]
        [Property]
        public int CEventId { get; set; }

        [XmlAttribute("ceventoperand")]
        [Property]
        public String CEventOperand { get; set; }

        /// <summary>
        /// Evaluate if is user in producet timetable ( =1) or not (=0) when given event occurs. null/<0 = disabled
        /// </summary>
        [XmlAttribute("ctimetableid")]
        [Property]
        public int CTimetableId { get; set; }

        /// <summary>
        /// defines value of counter before action
        /// </summary>
        [XmlAttribute()]
        [Property]
        public int OldValue { get; set; }

        /// <summary>
        /// defines value of counter after action
        /// </summary>
        [XmlAttribute()]
        [Property]
        public int NewValue { get; set; }

        /// <summary>
        /// SET, ADD or SUBSTRACT by which will be applied OldValue to the counter identified by PlaceCounterId
        /// </summary>
        [XmlAttribute()]
        [Property]
        public OperandTypes OldValueOperand { get; set; }

        /// <summary>
        /// SET, ADD or SUBSTRACT by which will be applied NewValue to the counter identified by PlaceCounterId
        /// </summary>
        [XmlAttribute()]
        [Property]
        public OperandTypes NewValueOperand { get; set; }

        [XmlAttribute()]
        [Property]
        public int PlaceCounterId { get; set; }

        /// <summary>
        /// Condition will required that has event userid equals this number. Returns true on match.
        /// </summary>
        [XmlAttribute()]
        [Property]
        public int CUserId { get; set; }

        /// <summary>
        /// Condition will required that has event userid users department and this number is same. Returns true on match.
        /// </summary>
        [XmlAttribute()]
        [Property]
        public int CDepartmentId { get; set; }
        
        /// <summary>
        /// Condition will required that has event userid users grup and this number is same. Returns true on match.
        /// </summary>
        [XmlAttribute()]
        [Property]
        public int CGroupId { get; set; }

        /// <summary>
        /// Condition will required that is event user in user list that has listid in DB. Returns true on match.
        /// </summary>
        [XmlAttribute()]
        [Property]
        public int CUserListId { get; set; }

        /// <summary>
        /// Condition will required that has event userid users type is same CUserType. Returns true on match.
        /// </summary>
        [XmlAttribute()]
        [Property]
        public UserCardType CUserType { get; set; }

        /// <summary>
        /// Old presence type for event.
        /// </summary>
        [XmlAttribute()]
        [Property]
        public TAPresenceFilter COldTAPresence { get; set; }

        /// <summary>
        /// New presence type for event.
        /// </summary>
        [XmlAttribute()]
        [Property]
        public TAPresenceFilter CNewTAPresence { get; set; }
        
        [XmlAttribute()]
        [Property]
        public CounterValueChangeType CounterChangeType { get; set; }


        /// <summary>
        /// Not marked as Property, so it is not a mapped column; it stays null unless filled by the
        /// caller.
        /// </summary>
        public List<ConditionAction> ConditionActions { get; set; }

        /// <summary>
        /// Evaluates condition against the new event: event type first, then user, department and card type of the event user.
        /// </summary>
        public bool Evaluate(HardwareEvent oldEvent, HardwareEvent newEvent, User usr)
        {
            // Checks are exclusive and in priority order: a set event id decides alone, and user,
            // department and card type are never also checked.
            if (CEventId > 0)
            {
                // newEvent.EventType must not be null here, or this throws.
                return CEventId == newEvent.EventType.Id;
            }
            else if (newEvent.User != null)
            {  
                // Only positive ids count as set; 0 or negative ids fall through to the next
                // check.
                if (CUserId > 0)
                {
                    return newEvent.User.Id == CUserId;
                }
                else if(CDepartmentId >0)
                {
                    return newEvent.User.DepartmentId == CDepartmentId;
                }
                else
                {
                    // 0 == 0 when condition is not filled
                    return newEvent.User.CardType == CUserType;
                }
            }
            // An event without a user never matches unless CEventId is set.
            return false;
        }
    }
}
