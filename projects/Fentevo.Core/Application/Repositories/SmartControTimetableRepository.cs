/*
 * Links timetables to a smart device control, one SmartControlTimetable row per timetable.
 * UpdateAddSmartDeviceControlTimetables compares TimetableId values to bring a control's stored
 * links in line with a requested list. It inserts missing links and purges surplus ones. Add
 * updates the hardware change marker itself, while the sync leaves that to its callers in
 * SmartDeviceControlRepository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using Fentevo.DomainMapper;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.DomainMaps;
using PelmeRia;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using System.Data.Common;
using Fentevo.FentevoLib.Translations;

using Fentevo.Application.Managers;
using System.Reflection.Metadata.Ecma335;

namespace Fentevo.Application.Repositories
{
    public class SmartControTimetableRepository
    {

        public static List<SmartControlTimetable> GetAll()
        {
            List<SmartControlTimetable> SmartDeviceControls = FentevoObjectCollection<SmartControlTimetable>.GetAll();
            return SmartDeviceControls;
        }


        /// <summary>
        /// Marks the hardware configuration as changed before saving and returns the id from Save.
        /// </summary>
        public static int Add(SmartControlTimetable smartControlTimetable)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return FentevoObjectCollection<SmartControlTimetable>.Save(smartControlTimetable);			
        }
        /// <summary>
        /// Example: stored timetables {1, 2} and requested {2, 3} insert a link for 3, purge the
        /// link for 1 and leave 2 as it is. An empty request purges every link, which is how
        /// SmartDeviceControlRepository.Delete clears them.
        /// </summary>
        public static void UpdateAddSmartDeviceControlTimetables(int SmartDeviceControlId, List<SmartControlTimetable> smartDeviceControlTimetables)
        {
            List<SmartControlTimetable> listCurrent = FentevoObjectCollection<SmartControlTimetable>.GetByPropertyIfSet("SmartDeviceControlId", SmartDeviceControlId);
            List<SmartControlTimetable> listDelete = new List<SmartControlTimetable>();
            var currentOnes = listCurrent.Select(ea => ea.TimetableId).ToList();
            var newOnes = smartDeviceControlTimetables.Select(ea => ea.TimetableId).ToList();
            if (listCurrent != null && listCurrent.Count > 0)
            {
                foreach (var item in listCurrent)
                {
                    if (!newOnes.Contains(item.TimetableId)) listDelete.Add(item);
                }
            }

            foreach (var item in smartDeviceControlTimetables)
            {
                if (!currentOnes.Contains(item.TimetableId))
                {
                    // A fresh row with Id 0 is saved instead of the caller's item. Only
                    // TimetableId is taken from the input, and the link always points at
                    // SmartDeviceControlId.
                    SmartControlTimetable smartControlTimetable = new SmartControlTimetable()
                    {
                        Id = 0,
                        TimetableId = item.TimetableId,
                        SmartDeviceControlId = SmartDeviceControlId,
                        Deleted = false
                    };
                    FentevoObjectCollection<SmartControlTimetable>.Save(smartControlTimetable);
                }
            }
            // Deletion runs after all inserts and passes true for the purge flag.
            if (listDelete.Count > 0)
                foreach (var item in listDelete)
                {
                    FentevoObjectCollection<SmartControlTimetable>.Delete(item, true);
                }
        }

    }
}
