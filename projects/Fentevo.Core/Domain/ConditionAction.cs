using System;
using System.Linq;
using Fentevo.DomainMapper;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain
{
    /// <summary>
    /// Action run when a condition evaluates to ConditionResult; several actions may share one
    /// ConditionId.
    /// </summary>
    [DBTable]
    public class ConditionAction : FentevoObject
    {
        /// <summary>
        /// F.k. to homan readable Condition
        /// </summary>
        [Property]
        public int ConditionId { get; set; }

        /// <summary>
        /// IF true, condition is not negated. True if event matches condition. False, if condition is for event last scan of this card with this keyword.
        /// </summary>
        [Property]
        public Boolean ConditionResult { get; set; } = true;

        /// <summary>
        /// Defaults to -1, unlike the other ints, so a new action starts with no event id of 0.
        /// </summary>
        [Property]
        public int NewEventId { get; set; } = -1;

        /// <summary>
        ///  <br/> - Fentevo.Domain.AccessFunction. zero means no access by default, non-zero means access alowed by default
        /// </summary>
        [Property]
        public int AccessFunction { get; set; }
        
        /// <summary>
        /// essentially a counter (numerically). if 0 to +inf, nothing is triggered. if -1, then trigger macro. if -2 to -infinity, send an alarm. 
        /// event will be generated with config.NewEventId eventId. OtherEventId will contain NewEventId negated. so eventcounter -1 will trigger macro 
        /// witch has id otherEventId for this event 
        /// </summary>
        [Property]
        public int MacroId { get; set; }

        /// <summary>
        /// relation to humanly readable table Places<br/> . Camelot will wipe back from HardwareEvent Place to this place if condition evaluates and action is triggered. If set to -1 by admin, new place will not be set.
        /// </summary>
        [Property]
        public int TargetPlaceId { get; set; }

        /// <summary>
        /// For confirmation of accept/deny of access when Access function is zero or non zero
        /// </summary>
        [Property]
        public Boolean RequireConfirmation { get; set; }

        /// <summary>   
        /// Block actions on user table will be taken into account. Eventually tells Camelot to set user in blocked (like "zamok nahore") state in user table.
        /// </summary>
        [Property]
        public Boolean BlockUser { get; set; }

        /// <summary>
        /// When user table for this user is set to blocked (BlockUser), then this value tells NOT to block, thus overriding BlockUser field.
        /// </summary>
        [Property]
        public Boolean UnblockUser { get; set; }

        /// <summary>
        /// Block actions on local disk will be taken into account. Eventually tells Camelot to set user in blocked (like "zamok") state in Camelot memory or harddisk (camelot.ini). Once user is in blocked state, Camelot will never trigger condition to reset that state (unlock user) ever again.
        /// </summary>
        [Property]
        public Boolean BlockLocaly { get; set; }

        /// <summary>
        /// If not null, use Camelot internal counters to operate with a value. PlaceCounterId in ConditionTable. Camelot will set this counter to value. 
        /// </summary>
        [Property]
        public int CounterId { get; set; }

        /// <summary>
        /// SET, ADD or SUBSTRACT operator to by which apply ActionKeyword value
        /// </summary>
        [Property]
        public String CounterOperand { get; set; }

        /// <summary>
        /// alarm,macro,something like discord webhook, some http coud, email..this is a keyword that camelot will recognize at the end of actionstring. 'custom' maybe doesnt work on all camelots (old ones for sure dont)
        /// </summary>
        [Property]
        public String ActionKeyword { get; set; }

        /// <summary>
        /// if true, value of this counter to ActionKeyword to be send to camelot
        /// </summary>
        [Property]
        public bool AddCounterToActionString { get; set; }

        /// <summary>
        /// Plain foreign key with no default; 0 when unset.
        /// </summary>
        [Property]
        public int FunctionGroupId { get; set; }
    }
}
