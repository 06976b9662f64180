/*
 * Thin data access for the links between smart device controls and Macro2 records. Add, Update and
 * Delete update the hardware change marker. DeleteForSmartDeviceControl and DeleteMany do not, so
 * their callers, such as SmartDeviceControlRepository.DeleteMany, handle it.
 */
using System.Collections.Generic;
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

namespace Fentevo.Application.Repositories
{
    public class SmartDeviceMacro2IdRepository
    {
        public static SmartDeviceMacro2Id Get(int id)
        {
            return FentevoObjectCollection<SmartDeviceMacro2Id>.Get(id);
        }

        public static List<SmartDeviceMacro2Id> GetAll()
        {
            return FentevoObjectCollection<SmartDeviceMacro2Id>.GetAll();
        }

        /// <summary>
        /// Id is reset to 0 so Save always inserts a new link and returns its id.
        /// </summary>
        public static int Add(SmartDeviceMacro2Id smartDeviceMacro2Id)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            smartDeviceMacro2Id.Id = 0;
            return FentevoObjectCollection<SmartDeviceMacro2Id>.Save(smartDeviceMacro2Id);
        }

        public static int Update(SmartDeviceMacro2Id smartDeviceMacro2Id)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return FentevoObjectCollection<SmartDeviceMacro2Id>.Save(smartDeviceMacro2Id);
        }

        public static void Delete(SmartDeviceMacro2Id smartDeviceMacro2Id)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            FentevoObjectCollection<SmartDeviceMacro2Id>.Delete(smartDeviceMacro2Id);
        }

        /// <summary>
        /// Loads every link of the given control and purges them in one call; a control with no
        /// links passes an empty list.
        /// </summary>
        public static void DeleteForSmartDeviceControl(int smartDeviceControlId)
        {
            var smartDeviceMacro2Ids = FentevoObjectCollection<SmartDeviceMacro2Id>.GetAllByProperty("SmartDeviceControlId", smartDeviceControlId);           
            FentevoObjectCollection<SmartDeviceMacro2Id>.Delete(smartDeviceMacro2Ids, true);
        }
		/// <summary>
		/// Deletes the given links using the caller's purge flag.
		/// </summary>
		public static void DeleteMany(List<SmartDeviceMacro2Id> smartDeviceMacro2Ids, bool purge)
		{
			FentevoObjectCollection<SmartDeviceMacro2Id>.Delete(smartDeviceMacro2Ids, purge);
		}
	}
}
