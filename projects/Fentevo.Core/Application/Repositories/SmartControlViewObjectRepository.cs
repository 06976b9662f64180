/*
 * Links view objects to a smart device control through ViewObject.ObjectId.
 * UpdateAddSmartControlViewObject compares Id values to sync a control's stored view objects with
 * a requested list. It saves new ones and purges those no longer requested. Add updates the
 * hardware change marker; the sync does not.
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

namespace Fentevo.Application.Repositories
{
    public class SmartControlViewObjectRepository
    {

        public static List<ViewObject> All()
        {
            List<ViewObject> SmartDeviceControlIoPlaces = FentevoObjectCollection<ViewObject>.GetAll();
            return SmartDeviceControlIoPlaces;
        }

        public static int Add(ViewObject viewObject)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return FentevoObjectCollection<ViewObject>.Save(viewObject);
        }
        /// <summary>
        /// Unlike the timetable sync, the caller's own objects are saved after ObjectId is set. An
        /// item counts as new only when its Id is missing from the stored set. Example: stored Ids
        /// {5, 6} and requested Ids {6, 0} save the Id 0 item and purge 5.
        /// </summary>
        public static void UpdateAddSmartControlViewObject(int SmartDeviceControlId, List<ViewObject> viewObjects)
        {
            List<ViewObject> listDelete = new List<ViewObject>();
            List<ViewObject> listCurrent = FentevoObjectCollection<ViewObject>.GetByPropertyIfSet("ObjectId", SmartDeviceControlId);
            var currentOnes = listCurrent.Select(ea => ea.Id).ToList();
            var newOnes = viewObjects.Select(ea => ea.Id).ToList();
            if (listCurrent != null && listCurrent.Count > 0)
            {
                foreach (var item in listCurrent)
                {
                    if (!newOnes.Contains(item.Id)) listDelete.Add(item);
                }
            }

            foreach (var item in viewObjects)
            {
                if (!currentOnes.Contains(item.Id))
                {
                    item.ObjectId = SmartDeviceControlId;
                    FentevoObjectCollection<ViewObject>.Save(item);
                }
            }
            if (listDelete.Count > 0)
                foreach (var item in listDelete)
                {
                    FentevoObjectCollection<ViewObject>.Delete(item, true);
                }
        }

    }
}
