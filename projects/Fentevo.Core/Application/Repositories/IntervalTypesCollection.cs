/*
 * Holds the catalogue of interval types in one shared instance and picks, from the installed
 * licenses, which of them are offered. Each type is a fixed field carrying its id, display name,
 * location kind, visibility, system flag and translation keyword. PrepareIntervalsList rebuilds
 * the shared list, and GetAll, GetVisible and GetType read only that list. A type whose license is
 * missing therefore cannot be found, even though its field exists. PrepareIntervalsList must be
 * called before these lookups; until then GetAll and GetVisible return empty lists and GetType
 * returns null.
 */
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
   public class IntervalTypesCollection
    {
        /// <summary>
        /// Holds the types enabled by the last PrepareIntervalsList call, in the order they were
        /// added. It is empty before that call.
        /// </summary>
        private List<IntervalType> AllIntervalTypes = new List<IntervalType>();

        /// <summary>
        /// The type fields are built once per instance and never modified here. Each call adds the
        /// same objects again, so every caller shares them.
        /// </summary>
        private IntervalType generalPurpose = new IntervalType
        {
            id = (int)IntervalTypes.GENERAL_PURPOSE,
            name = "General-purpose",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_general_purpose"
        };

        private IntervalType entry = new IntervalType
        {
            id = (int)IntervalTypes.ENTRY,
            name = "Entry",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_entry"
        };

        private IntervalType exit = new IntervalType
        {
            id = (int)IntervalTypes.EXIT,
            name = "Exit",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_exit"
        };

        private IntervalType entryExit = new IntervalType
        {
            id = (int)IntervalTypes.ENTRY_EXIT,
            name = "Entry-Exit",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_entry_exit"
        };

        private IntervalType info = new IntervalType
        {
            id = (int)IntervalTypes.INFO,
            name = "Info",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_info"
        };

        private IntervalType cancel = new IntervalType
        {
            id = (int)IntervalTypes.CANCEL,
            name = "Cancel",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_cancel"
        };

        /// <summary>
        /// System types like this one are hidden and flagged as system. GetVisible drops them even
        /// when a license puts them in the list.
        /// </summary>
        private IntervalType sysPrivat = new IntervalType
        {
            id = (int)IntervalTypes.SYS_PRIVATE,
            name = "SYS_PRIVATE",
            type = IntervalTypeType.NO_LOCATION,
            visible = false,
            system = true,
            translateKeyword = "jit_sys_private"
        };

        /// <summary>
        /// Time cut uses a single location, unlike the general-purpose and entry-exit types above,
        /// which use none.
        /// </summary>
        private IntervalType timeCut = new IntervalType
        {
            id = (int)IntervalTypes.TIME_CUT,
            name = "Time cut",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_time_cut"
        };

        private IntervalType access = new IntervalType
        {
            id = (int)IntervalTypes.ACCESS,
            name = "Access",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_access"
        };

        private IntervalType automatic = new IntervalType
        {
            id = (int)IntervalTypes.AUTOMATIC,
            name = "Automatic",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_automatic"
        };

        private IntervalType autmaticInsert = new IntervalType
        {
            id = (int)IntervalTypes.AUTOMATIC_INSERT,
            name = "Automatic insert",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_automatic_insert"
        };

        private IntervalType sysOvertime = new IntervalType
        {
            id = (int)IntervalTypes.SYS_OVERTIME,
            name = "SYS_OVERTIME",
            type = IntervalTypeType.NO_LOCATION,
            visible = false,
            system = true,
            translateKeyword = "jit_sys_overtime"
        };

        private IntervalType sysError = new IntervalType
        {
            id = (int)IntervalTypes.SYS_ERROR,
            name = "SYS_ERROR",
            type = IntervalTypeType.NO_LOCATION,
            visible = false,
            system = true,
            translateKeyword = "jit_sys_error"
        };

        private IntervalType workObligation = new IntervalType
        {
            id = (int)IntervalTypes.WORK_OBLIGATION,
            name = "Work obligation",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "mm_work_obligation"
        };

        /// <summary>
        /// Hidden but not flagged as system, so GetVisible skips it just as it skips the SYS_
        /// entries.
        /// </summary>
        private IntervalType lunch = new IntervalType
        {
            id = (int)IntervalTypes.LUNCH,
            name = "Lunch",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = false,
            system = false,
            translateKeyword = "mm_lunch"
        };

        private IntervalType business = new IntervalType
        {
            id = (int)IntervalTypes.BUSINESS,
            name = "Business",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = false,
            system = false,
            translateKeyword = "mm_business"
        };
      
        private IntervalType sysUndefined = new IntervalType
        {
            id = 15,
            name = "SYS_UNDEFINED",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = false,
            system = true,
            translateKeyword = "jit_sys_undefined"
        };


        /// <summary>
        /// JIT-2226 - permit entry-exit interval
        /// </summary>
        private IntervalType permit = new IntervalType
        {
            id = (int)IntervalTypes.PERMIT_INTERVAL,
            name = "Permit interval",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = FentevoTranslationKeywords.MM_PERMIT_INTERVAL 
        };

        /// <summary>
        /// JIT-2398
        /// </summary>
        private IntervalType overtimeAnnounce = new IntervalType
        {
            id = (int)IntervalTypes.OVERTIME_ANNOUNCE,
            name = "Overtime announce interval",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = FentevoTranslationKeywords.MM_OVERTIME_ANNOUNCE_INTERVAL
        };

        /// <summary>
        ///avameeting-57 standby interval
        /// </summary>
        private IntervalType standby = new IntervalType
        {
            id = (int)IntervalTypes.STANDBY_INTERVAL,
            name = "Standby interval",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "ta_standby_interval"
        };
        /// <summary>
        /// JIT-2461 - timetable selection interval
        /// </summary>
        private IntervalType timetableSelection = new IntervalType
        {
            id = (int)IntervalTypes.TIMETABLE_SELECTION,
            name = "Timetable selection",
            type = IntervalTypeType.NO_LOCATION,
            visible = true,
            system = false,
            translateKeyword = "ta_timetable_selection_interval"
        };

        /// <summary>
        /// JIT-4456 - Automatic time cut
        /// </summary>
        private IntervalType automaticTimeCut = new IntervalType
        {
            id = (int)IntervalTypes.AUTOMATIC_TIME_CUT,
            name = "Automatic time cut",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = true,
            system = false,
            translateKeyword = FentevoTranslationKeywords.MM_AUTOMATIC_TIME_CUT
        };

        /// <summary>
        /// JIT-4503 - Selectable time cut
        /// </summary>
        private IntervalType selectableTimeCut = new IntervalType
        {
            id = (int)IntervalTypes.SELECTABLE_TIME_CUT,
            name = "Selectable time cut",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = true,
            system = false,
            translateKeyword = FentevoTranslationKeywords.MM_SELECTABLE_TIME_CUT
        };

        private IntervalType notification = new IntervalType
        {
            id = (int)IntervalTypes.NOTIFICATION,
            name = "Notification interval",
            type = IntervalTypeType.SINGLE_LOCATION,
            visible = true,
            system = false,
            translateKeyword = FentevoTranslationKeywords.MM_NOTIFICATION_INTERVAL
        };

        /// <summary>
        /// The only type here with the specific-location kind, and the only one tied to the
        /// smarthouse license.
        /// </summary>
        private IntervalType smarthouse = new IntervalType
        {
            id = (int)IntervalTypes.SMARTHOUSE,
            name = "Smarthouse interval",
            type = IntervalTypeType.SPECIFIC_LOCATION,
            visible = true,
            system = false,
            translateKeyword = FentevoTranslationKeywords.MM_SMARTHOUSE_INTERVAL
        };


        /// <summary>
        /// Created when the class is initialised, with an empty type list.
        /// </summary>
        private static readonly IntervalTypesCollection instance = new IntervalTypesCollection();

        public static IntervalTypesCollection Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Clears first, so calling it again after a license is removed drops that license's types.
        /// The list is then rebuilt in a fixed order, which is the order every reader sees.
        /// </summary>
        public void PrepareIntervalsList()
        {
            AllIntervalTypes.Clear();
            // Either work-saving license enables the ten base types, three of which are the hidden
            // system types.
            if (CodeksConfigManager.haveLicense(LicCode.INTERVAL_WORK_SAVING, LicSubCode.BASIC) || CodeksConfigManager.haveLicense(LicCode.INTERVAL_WORK_SAVING_ADVANCED, LicSubCode.BASIC))
            {
                AllIntervalTypes.Add(generalPurpose);
                AllIntervalTypes.Add(entry);
                AllIntervalTypes.Add(exit);
                AllIntervalTypes.Add(entryExit);
                AllIntervalTypes.Add(sysPrivat);
                AllIntervalTypes.Add(sysOvertime);
                AllIntervalTypes.Add(sysError);
                AllIntervalTypes.Add(info);
                AllIntervalTypes.Add(cancel);
                AllIntervalTypes.Add(timeCut);
            }

            // Only the full work-saving license adds standby and the two automatic types.
            if (CodeksConfigManager.haveLicense(LicCode.INTERVAL_WORK_SAVING, LicSubCode.BASIC))
            {
                AllIntervalTypes.Add(standby);
                AllIntervalTypes.Add(automatic);
                AllIntervalTypes.Add(autmaticInsert);
            }
            // Same license test as the first block. Because it runs after the standby check, these
            // three come after standby and the automatic types when both are enabled.
            if (CodeksConfigManager.haveLicense(LicCode.INTERVAL_WORK_SAVING, LicSubCode.BASIC)
                || CodeksConfigManager.haveLicense(LicCode.INTERVAL_WORK_SAVING_ADVANCED, LicSubCode.BASIC))
            {
                AllIntervalTypes.Add(automaticTimeCut);
                AllIntervalTypes.Add(selectableTimeCut);
                AllIntervalTypes.Add(notification);
            }

            // Smarthouse depends on its own license, independent of the work-saving ones.
            if (CodeksConfigManager.haveLicense(LicCode.SMARTHOUSE, LicSubCode.BASIC))
                AllIntervalTypes.Add(smarthouse);

            //JIT-2226
            if (CodeksConfigManager.haveLicense(LicCode.ADVANCED_WORKFLOW, LicSubCode.NO_NOTATION))
            {
                // Each advanced-workflow type is tied to its own sub-code, so any mix of permit,
                // overtime announce and timetable selection can be present.
                AllIntervalTypes.Add(permit);
            }

            //JIT-2398
            if (CodeksConfigManager.haveLicense(LicCode.ADVANCED_WORKFLOW, LicSubCode.OVERTIME_ANNOUNCE))
            {
                AllIntervalTypes.Add(overtimeAnnounce);
            }
            // JIT-2461
            if (CodeksConfigManager.haveLicense(LicCode.ADVANCED_WORKFLOW, LicSubCode.TIMETABLE_SELECTION))
                AllIntervalTypes.Add(timetableSelection);

            // Access is added without any license check and always last. With no licenses at all,
            // the list holds only access, and GetVisible returns it alone.
            AllIntervalTypes.Add(access);
        }

        /// <summary>
        /// Returns the live list, not a copy. A later PrepareIntervalsList call empties and refills
        /// the very object a caller holds.
        /// </summary>
        public List<IntervalType> GetAll()
        {
            return AllIntervalTypes;
        }
        
        /// <summary>
        /// Builds a new list on each call and keeps the prepared order. For example, with only the
        /// advanced work-saving license and no other license, it returns eleven types:
        /// general-purpose, entry, exit, entry-exit, info, cancel, time cut, automatic time cut,
        /// selectable time cut, notification and access.
        /// </summary>
        public List<IntervalType> GetVisible()
        {
            List<IntervalType> All = GetAll();
            List<IntervalType> VisibleList = new List<IntervalType>();

            foreach (IntervalType it in All)
            {
                if (it.visible)
                {
                    VisibleList.Add(it);
                }
            }
            return VisibleList;
        }
      

        /// <summary>
        /// Scans the whole prepared list without stopping early, so if several entries match, the
        /// last one wins. It returns null when the type's license is missing or the list has not
        /// been prepared, so callers need to check for null.
        /// </summary>
        public IntervalType GetType(Fentevo.Domain.IntervalTypes type)
        {
            IntervalType foundType = null;
            foreach (IntervalType it in AllIntervalTypes)
            {
                if (it.id == (int)type)
                {
                    foundType = it;
                }
            }
            return foundType;
        }
    }
}
