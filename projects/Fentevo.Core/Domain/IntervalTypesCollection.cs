/*
 * Keeps a fixed catalogue of interval type definitions and publishes, through one shared static
 * instance, the subset that fits a given application number. PrepareIntervalsList must be called
 * first: it clears the list and adds entries from the catalogue. After that, GetAll returns the
 * list, GetVisible filters it down to entries flagged visible, and GetType looks an entry up by
 * numeric id. Entries that PrepareIntervalsList does not add are never returned by any of these
 * methods.
 */
using log4net;
using System.Collections.Generic;

namespace Fentevo.Domain
{
    /// <summary>
    /// Class is a singleton representation of all interval types
    /// </summary>
    public class IntervalTypesCollection
    {
        /// <summary>
        /// Built when the type is first used. Its list starts empty, so GetAll and GetVisible
        /// return empty lists and GetType returns null until PrepareIntervalsList runs.
        /// </summary>
        static readonly IntervalTypesCollection instance = new IntervalTypesCollection();

        public static IntervalTypesCollection Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Holds the same IntervalType objects as the fields below, not copies, so a change made
        /// through any returned entry shows up everywhere.
        /// </summary>
        private List<IntervalType> AllIntervalTypes = new List<IntervalType>();

        /// <summary>
        /// Each definition carries three values the methods below read. Its id is what GetType
        /// matches against the IntervalTypes enum value, its visible flag is what GetVisible reads,
        /// and its system flag is set on the SYS_ entries.
        /// </summary>
        private IntervalType generalPurpose = new IntervalType
        {
            id = 0,
            name = "General-purpose",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_general_purpose"
        };
        
        private IntervalType entry = new IntervalType
        {
            id = 1,
            name = "Entry",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_entry"
        };

        private IntervalType exit = new IntervalType
        {
            id = 2,
            name = "Exit",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_exit"
        };

        private IntervalType entryExit = new IntervalType
        {
            id = 3,
            name = "Entry-Exit",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_entry_exit"
        };

        private IntervalType info = new IntervalType
        {
            id = 4,
            name = "Info",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_info"
        };

        private IntervalType cancel = new IntervalType
        {
            id = 5,
            name = "Cancel",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_cancel"
        };

        /// <summary>
        /// The system entries are hidden, so GetVisible drops them even when they are in the list.
        /// </summary>
        private IntervalType sysPrivat = new IntervalType
        {
            id = 6,
            name = "SYS_PRIVATE",
            type = IntervalTypeType.ACandTA,
            visible = false,
            system = true,
            translateKeyword = "jit_sys_private"
        };

        /// <summary>
        /// Time cut, like the other TimeAttendance entries here, is added only for number 5.
        /// </summary>
        private IntervalType timeCut = new IntervalType
        {
            id = 7,
            name = "Time cut",
            type = IntervalTypeType.TimeAttendance,
            visible = true,
            system = false,
            translateKeyword = "mm_time_cut"
        };

        private IntervalType access = new IntervalType
        {
            id = 8,
            name = "Access",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_access"
        };

        private IntervalType automatic = new IntervalType
        {
            id = 9,
            name = "Automatic",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_automatic"
        };

        private IntervalType autmaticInsert = new IntervalType
        {
            id = 10,
            name = "Automatic insert",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_automatic_insert"
        };

        private IntervalType sysOvertime = new IntervalType
        {
            id = 11,
            name = "SYS_OVERTIME",
            type = IntervalTypeType.ACandTA,
            visible = false,
            system = true,
            translateKeyword = "jit_sys_overtime"
        };
        private IntervalType sysError = new IntervalType
        {
            id = 12,
            name = "SYS_ERROR",
            type = IntervalTypeType.ACandTA,
            visible = false,
            system = true,
            translateKeyword = "jit_sys_error"
        };

        private IntervalType workObligation = new IntervalType
        {
            id = 13,
            name = "Work obligation",
            type = IntervalTypeType.TimeAttendance,
            visible = true,
            system = false,
            translateKeyword = "mm_work_obligation"
        };

        private IntervalType lunch = new IntervalType
        {
            id = 14,
            name = "Lunch",
            type = IntervalTypeType.TimeAttendance,
            visible = false,
            system = false,
            translateKeyword = "mm_lunch"
        };

        private IntervalType business = new IntervalType
        {
            id = 15,
            name = "Business",
            type = IntervalTypeType.TimeAttendance,
            visible = false,
            system = false,
            translateKeyword = "mm_business"
        };

        private IntervalType sysUndefined = new IntervalType()
        {
            id = 15,
            name = "SYS_UNDEFINED",
            type = IntervalTypeType.TimeAttendance,
            visible = false,
            system = true,
            translateKeyword = "jit_sys_undefined"
        };

        private IntervalType permit = new IntervalType
        {
            id = 18,
            name = "Permit interval",
            type = IntervalTypeType.ACandTA,
            visible = true,
            system = false,
            translateKeyword = "mm_permit_interval"
        };

        private IntervalType standby = new IntervalType
        {
            id = 19,
            name = "Standby interval",
            type = IntervalTypeType.TimeAttendance,
            visible = true,
            system = false,
            translateKeyword = "ta_standby_interval"
        };

        /// <summary>
        /// Create and trim list of interval types based on license type
        /// </summary>
        /// <param name="appNumber">License type number</param>
        public void PrepareIntervalsList(int appNumber)
        {
            // Cleared first so that calling again with another number replaces the previous
            // selection instead of adding to it.
            AllIntervalTypes.Clear();
            // Every number except 4 gets these ten entries, three of them hidden system types.
            // Number 4 gets only access and permit.
            if (appNumber != 4)
            {
                AllIntervalTypes.Add(this.generalPurpose);
                AllIntervalTypes.Add(this.entry);
                AllIntervalTypes.Add(this.exit);
                AllIntervalTypes.Add(this.entryExit);
                AllIntervalTypes.Add(this.sysPrivat);
                AllIntervalTypes.Add(this.sysOvertime);
                AllIntervalTypes.Add(this.sysError);
                AllIntervalTypes.Add(this.access);
                AllIntervalTypes.Add(this.info);
                AllIntervalTypes.Add(this.cancel);
            } else
            {
                AllIntervalTypes.Add(this.access);
                AllIntervalTypes.Add(this.permit);
            }
            

            // Number 5 also passed the branch above, so it ends with fifteen entries. Permit is
            // added here too, and because 4 fails this check, permit can never be added twice.
            if(appNumber == 5)
            {
                AllIntervalTypes.Add(this.timeCut);
                AllIntervalTypes.Add(this.automatic);
                AllIntervalTypes.Add(this.autmaticInsert);
                AllIntervalTypes.Add(this.permit);
                AllIntervalTypes.Add(this.standby);
            }
        }

        /// <summary>
        /// Method is returning all interval types
        /// </summary>
        /// <returns></returns>
        public List<IntervalType> GetAll()
        {
            // Returns the live list, so a later PrepareIntervalsList call empties and refills what
            // a caller already holds.
            return AllIntervalTypes;
        }

        /// <summary>
        /// Method is used in rule editor interval type combobox as source. Method returns only those interval types that are
        /// visible. All other types are filtered out
        /// </summary>
        /// <returns>
        /// Returns simple interval types aviable and usable in combobox in rule interval
        /// </returns>
        public List<IntervalType> GetVisible()
        {
            // Worked example: for 5 the list has fifteen entries and the three system types are
            // skipped, leaving twelve. For 4 both entries are visible, and for any other number
            // seven of the ten remain.
            List<IntervalType> returnList = GetAll();
            // A new list is built on each call, so callers may change it without touching the
            // shared one, though the entries themselves are shared.
            List<IntervalType> toReturn = new List<IntervalType>();
            foreach (IntervalType aux in returnList)
            {
                if (aux.visible)
                {
                    toReturn.Add(aux);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Method is returning IntervalType with id from provided enum
        /// </summary>
        /// <param name="type">IntervalTypes enum with id of selected interval</param>
        /// <returns></returns>
        public IntervalType GetType(IntervalTypes type)
        {
            // Stays null when no entry in the prepared list has the requested id, including the id
            // of any type that was not added for the current number.
            IntervalType toReturn = null;
            // The scan runs to the end without breaking, so the last entry with a matching id
            // wins.
            foreach (IntervalType aux in this.AllIntervalTypes)
            {
                // Compares against the enum's underlying integer, so the enum values must agree
                // with the id fields above.
                if (aux.id == (int)type)
                {
                    toReturn = aux;
                }
            }

            return toReturn;
        }
    }
}
