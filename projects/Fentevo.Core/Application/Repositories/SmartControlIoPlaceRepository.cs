/*
 * Stores the I/O places of a smart device control, linked by SmartDeviceControlId, through the
 * generic FentevoObjectCollection helpers. UpdateAddSmartControlIoPlaces synchronises the stored
 * rows with a supplied list using GateNumber as the key. Gates that are new get inserted, gates
 * that match get overwritten, and stored gates absent from the list get deleted. Add calls
 * CodeksConfigManager.UpdateLastDbChangeForHardware before saving, while the sync method does not.
 */
using Fentevo.Domain.Shared;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class SmartControlIoPlaceRepository
    {
        public static List<SmartControlIoPlace> AllBySmartDeviceControlId(int smartDeviceControlId)
        {
            return FentevoObjectCollection<SmartControlIoPlace>.GetByPropertyIfSet("SmartDeviceControlId", smartDeviceControlId);
        }

        public static List<SmartControlIoPlace> All()
        {
            var results = FentevoObjectCollection<SmartControlIoPlace>.GetAll();
            return results;
        }

        public static int Add(SmartControlIoPlace smartControlIoPlace)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return FentevoObjectCollection<SmartControlIoPlace>.Save(smartControlIoPlace);
        }

        /// <summary>
        /// For example, stored gates 1 and 2 with incoming gates 2 and 3 result in gate 3 being
        /// inserted and gate 2 being overwritten. Gate 1 is deleted. Deletions run only after all
        /// saves.
        /// </summary>
        public static void UpdateAddSmartControlIoPlaces(int SmartDeviceControlId, List<SmartControlIoPlace> smartControlIoPlaces)
        {
            var DbSmartControlIoPlaces = FentevoObjectCollection<SmartControlIoPlace>.GetByPropertyIfSet("SmartDeviceControlId", SmartDeviceControlId);

            List<SmartControlIoPlace> DeleteList = new List<SmartControlIoPlace>();

            // DbIDs is used to decide which incoming gates already exist, and PlacesIds to find
            // stored gates that are no longer listed.
            var DbIDs = DbSmartControlIoPlaces.Select(ea => ea.GateNumber).ToList();
            var PlacesIds = smartControlIoPlaces.Select(ea => ea.GateNumber).ToList();

            if (DbSmartControlIoPlaces != null && DbSmartControlIoPlaces.Count > 0)
            {
                foreach (var DbIOPlace in DbSmartControlIoPlaces)
                {
                    var IOPlace = PlacesIds.Contains(DbIOPlace.GateNumber);
                    if (!IOPlace)
                    {
                        DeleteList.Add(DbIOPlace);
                    }
                }
            }

            foreach (var ioPlace in smartControlIoPlaces)
            {
                var Exists = DbIDs.Contains(ioPlace.GateNumber);
                if (!Exists)
                {
                    // Id 0 makes the save insert a new row for this control.
                    SmartControlIoPlace p = new SmartControlIoPlace
                    {
                        Id = 0,
                        GateNumber = ioPlace.GateNumber,
                        ConnectionType = ioPlace.ConnectionType,
                        PlaceId = ioPlace.PlaceId,
                        SmartDeviceControlId = SmartDeviceControlId,
                        Deleted = false,
                    };

                    FentevoObjectCollection<SmartControlIoPlace>.Save(p);
                }
                else
                {
                    // When several stored rows share a gate number, only the first is overwritten.
                    // Its Id is reused so the save updates that row.
                    var X = DbSmartControlIoPlaces.FirstOrDefault(ea => ea.GateNumber == ioPlace.GateNumber);

                    if (X != null)
                    {
                        SmartControlIoPlace p = new SmartControlIoPlace
                        {
                            Id = X.Id,
                            GateNumber = ioPlace.GateNumber,
                            ConnectionType = ioPlace.ConnectionType,
                            PlaceId = ioPlace.PlaceId,
                            SmartDeviceControlId = SmartDeviceControlId,
                            Deleted = false,
                        };

                        FentevoObjectCollection<SmartControlIoPlace>.Save(p);
                    }
                }
            }

            if (DeleteList.Count > 0)
            {
                foreach (var DelItem in DeleteList)
                {
                    FentevoObjectCollection<SmartControlIoPlace>.Delete(DelItem, true);
                }
            }
        }
    }
}
