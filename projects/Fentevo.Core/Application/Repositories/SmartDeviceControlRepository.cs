/*
 * Manages smart device controls together with the rows attached to them: timetables, IO places,
 * view objects, macro links and a reader. GetAll fills in each control's Macro2s and
 * ControlTimetables. The Delete overload without a purge flag relies on Macro2s being loaded to
 * remove macros. Add inserts the control first and uses its new id to link children; Update syncs
 * the child sets through the sibling repositories before saving the control. Most writes end by
 * calling CodeksConfigManager.UpdateLastDbChangeForHardware.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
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
using SkiaSharp;
using static System.Net.Mime.MediaTypeNames;
using System.Data;

namespace Fentevo.Application.Repositories
{
    public class SmartDeviceControlRepository
    {
        /// <summary>
        /// For each control this loads its macro links, all Macro2 records and its timetables
        /// separately, so the cost grows with the number of controls.
        /// </summary>
        public static List<SmartDeviceControl> GetAll()
        {
            List<SmartDeviceControl> listSmartDeviceControls = FentevoObjectCollection<SmartDeviceControl>.GetAll();
            foreach (var item in listSmartDeviceControls)
            {
                item.Macro2s = GetSmartDeviceMacrosForControl(item.Id);
                item.ControlTimetables = GetSmartControlTimetables(item.Id);
            }

            return listSmartDeviceControls;
        }
        public static SmartDeviceControl GetSmartControlById(int SmartDeviceControlId)
        {
            return FentevoObjectCollection<SmartDeviceControl>.GetOneByPropertyIfSet("Id", SmartDeviceControlId);
        }
        /// <summary>
        /// Scans all controls for a PressureSensor whose ConditionVariable matches and returns the
        /// first, or null when none matches.
        /// </summary>
        public static SmartDeviceControl GetSmartControlSensorTypeByConditionVariable(int conditionVariable)
        {
            var result = FentevoObjectCollection<SmartDeviceControl>.GetAll().Where(mu => mu.Type == SmartHouseControlTypes.PressureSensor && mu.ConditionVariable == conditionVariable).ToList();
            if (result.Count > 0)
                return result.First();
            else
                return null;
        }
        /// <summary>
        /// Matches on ConditionVariable only, whatever the control's type.
        /// </summary>
        public static SmartDeviceControl GetSmartControlByConditionVariable(int conditionVariable)
        {
            return FentevoObjectCollection<SmartDeviceControl>.GetOneByPropertyIfSet("ConditionVariable", conditionVariable);
        }




        /// <summary>
        /// Attaches the matching Macro2 to each link by Macro2Id. Links with a Macro2Id of 0 or
        /// less keep their Macro unchanged, and an id not found in the loaded list sets Macro to
        /// null.
        /// </summary>
        public static List<SmartDeviceMacro2Id> GetSmartDeviceMacrosForControl(int SmartDeviceControlId)
        {
            var SmartDeviceMacros = FentevoObjectCollection<SmartDeviceMacro2Id>.GetAllByProperty("SmartDeviceControlId", SmartDeviceControlId);

            var Macro2s = Macro2Map.SelectAll(false);

            foreach (var item in SmartDeviceMacros)
            {
                if (item.Macro2Id > 0 && Macro2s != null && Macro2s.Count > 0)
                {
                   item.Macro = Macro2s.FirstOrDefault(m => m.Id == item.Macro2Id);
                }
            }
            return SmartDeviceMacros;
        }
        public static List<SmartControlTimetable> GetSmartControlTimetables(int SmartDeviceControlId)
        {
            return FentevoObjectCollection<SmartControlTimetable>.GetByPropertyIfSet("SmartDeviceControlId", SmartDeviceControlId);
        }
        /// <summary>
        /// Removes only the control row; child rows and the reader stay in place.
        /// </summary>
        public static void Delete(SmartDeviceControl smartDeviceControl, bool purge)
        {            
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            FentevoObjectCollection<SmartDeviceControl>.Delete(smartDeviceControl, purge);
        }
		/// <summary>
		/// Removes the macro links of each control first, then the controls in one call.
		/// Timetables, IO places, view objects and readers are not touched.
		/// </summary>
		public static void DeleteMany(List<SmartDeviceControl> smartDeviceControls, bool purge)
		{
			CodeksConfigManager.UpdateLastDbChangeForHardware();
			smartDeviceControls.ForEach(smartDeviceControl =>
			{
				SmartDeviceMacro2IdRepository.DeleteForSmartDeviceControl(smartDeviceControl.Id);
			});
			FentevoObjectCollection<SmartDeviceControl>.Delete(smartDeviceControls, purge);
		}

		public static int AddBasic(SmartDeviceControl smartDeviceControl)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return FentevoObjectCollection<SmartDeviceControl>.Save(smartDeviceControl);
        }
        /// <summary>
        /// Id is reset to 0 so Save inserts a new row. The returned id is stored on the control and
        /// written into each timetable, IO place and view object before that child is saved.
        /// ControlTimetables, SmartControlIoPlaces and ViewObjects must all be non-null lists. The
        /// change marker is updated once, after all children.
        /// </summary>
        public static int Add(SmartDeviceControl smartDeviceControl)
        {
            smartDeviceControl.Id = 0;
            smartDeviceControl.Id = FentevoObjectCollection<SmartDeviceControl>.Save(smartDeviceControl);
            foreach (var item in smartDeviceControl.ControlTimetables)
            {
                item.SmartDeviceControlId = smartDeviceControl.Id;
                FentevoObjectCollection<SmartControlTimetable>.Save(item);
            }
            foreach (var item in smartDeviceControl.SmartControlIoPlaces)
            {
                item.SmartDeviceControlId = smartDeviceControl.Id;
                FentevoObjectCollection<SmartControlIoPlace>.Save(item);
            }
            foreach (var item in smartDeviceControl.ViewObjects)
            {
                item.ObjectId = smartDeviceControl.Id;
                FentevoObjectCollection<ViewObject>.Save(item);
            }
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return smartDeviceControl.Id;
        }

        /// <summary>
        /// Child sets are synced before the control row is saved; a null control does nothing.
        /// </summary>
        public static void Update(SmartDeviceControl smartDeviceControl)
        {
            if(smartDeviceControl != null)
            {
                SmartControTimetableRepository.UpdateAddSmartDeviceControlTimetables(smartDeviceControl.Id, smartDeviceControl.ControlTimetables);
                SmartControlIoPlaceRepository.UpdateAddSmartControlIoPlaces(smartDeviceControl.Id, smartDeviceControl.SmartControlIoPlaces);
                SmartControlViewObjectRepository.UpdateAddSmartControlViewObject(smartDeviceControl.Id, smartDeviceControl.ViewObjects);
                FentevoObjectCollection<SmartDeviceControl>.Save(smartDeviceControl);
                CodeksConfigManager.UpdateLastDbChangeForHardware();
            }            
        }
        public static void Delete(SmartDeviceControl smartDeviceControl)
        {
            // Syncing with empty lists purges every timetable link, IO place and view object of
            // the control.
            SmartControTimetableRepository.UpdateAddSmartDeviceControlTimetables(smartDeviceControl.Id, new List<SmartControlTimetable>());
            SmartControlIoPlaceRepository.UpdateAddSmartControlIoPlaces(smartDeviceControl.Id, new List<SmartControlIoPlace>());
            SmartControlViewObjectRepository.UpdateAddSmartControlViewObject(smartDeviceControl.Id, new List<ViewObject>());
            
            // Each Macro2 and its link are purged; a control whose Macro2s list is empty leaves
            // its macros in place.
            foreach (var item in smartDeviceControl.Macro2s)
            {
                FentevoObjectCollection<Macro2>.Delete(item.Macro, true);
                FentevoObjectCollection<SmartDeviceMacro2Id>.Delete(item, true);
            }
            // Reader parameters are deleted before the reader itself; a ReaderId of 0 or a reader
            // that cannot be found skips this step.
            if (smartDeviceControl.ReaderId > 0)
            {
                var reader = FentevoObjectCollection<Reader>.Get(smartDeviceControl.ReaderId);
                if (reader != null)
                {
                    //first we delete all reader parameters for chosen reader                    
                    var readerParameters = HardwareRepository.GetReaderParameters(smartDeviceControl.ReaderId);
                    if (readerParameters != null)
                    {
                        foreach (var item in readerParameters)
                        {
                            FentevoObjectCollection<ReaderParameter>.Delete(item);
                        }
                    }
                    FentevoObjectCollection<Reader>.Delete(reader);
                }
                
            }            
            FentevoObjectCollection<SmartDeviceControl>.Delete(smartDeviceControl, true);
            CodeksConfigManager.UpdateLastDbChangeForHardware();
        }
    }
}
