/*
 * Reads and writes Macro2 records through the generic FentevoObjectCollection store. Add, Update,
 * Delete and DeleteMany each call CodeksConfigManager.UpdateLastDbChangeForHardware before
 * touching the store, and the read methods do not. GetAllForController builds one controller's
 * macro list and hands out shade grouping numbers through counters the caller owns.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Application.Managers;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    public class Macro2Repository
    {
        public static int Update(Macro2 macro2)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();

            return FentevoObjectCollection<Macro2>.Save(macro2);
        }

        public static int Add(Macro2 macro2)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();

            // Id is forced to 0 so whatever Id the caller's object carried is not handed to Save;
            // otherwise Add does the same as Update.
            macro2.Id = 0;

            return FentevoObjectCollection<Macro2>.Save(macro2);
        }

        public static Macro2 Get(int id)
        {
            return FentevoObjectCollection<Macro2>.Get(id);
        }

        public static List<Macro2> GetAll()
        {
            return FentevoObjectCollection<Macro2>.GetAll();
        }

        public static void Delete(Macro2 macro2)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();

            FentevoObjectCollection<Macro2>.Delete(macro2);
        }

        public static void DeleteMany(List<Macro2> macros2s, bool purge)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();

            FentevoObjectCollection<Macro2>.Delete(macros2s, purge);
        }

        /// <summary>
        /// Keeps macros whose ControllerId or ControllerIdB matches and drops any whose
        /// SmartHomeDeviceId matches no SmartDeviceControl. For shade controls, P1 gets a grouping
        /// number shared by every macro of that control, kept in the caller's dictionary and
        /// counter so numbering carries across calls: with shadesGroupingId 5 and macros on shades
        /// 12, 12, 14, they get 5, 5, 6 and the counter ends at 7. P1 changes only on the objects;
        /// nothing is saved here.
        /// </summary>
        public static List<Macro2> GetAllForController(int controllerId, ref Dictionary<int, int> controlToGroupingId, ref int shadesGroupingId)
        {
            List<Macro2> resultingMacros = new List<Macro2>();
            List<Macro2> queriedMacros = FentevoObjectCollection<Macro2>.GetAll().Where(its => its.ControllerId == controllerId || its.ControllerIdB == controllerId).ToList();
            List<SmartDeviceControl> allSmartDeviceControls = SmartDeviceControlRepository.GetAll();
            foreach (var m2 in queriedMacros)
            {
                var sdc = allSmartDeviceControls.FirstOrDefault(ac => ac.Id == m2.SmartHomeDeviceId);
                if (sdc == null)
                {
                    continue;
                }

                if(sdc != null && sdc.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Shade)
                {
                    if (controlToGroupingId.ContainsKey(sdc.Id))
                    {
                        m2.P1 = controlToGroupingId[sdc.Id];
                    }
                    else
                    {
                        controlToGroupingId.Add(sdc.Id, shadesGroupingId);
                        m2.P1 = shadesGroupingId;
                        ++shadesGroupingId;

                    }

                }

                resultingMacros.Add(m2);
            }
            return resultingMacros;
        }

        public static int GetNextMacro2MacroId()
        {
            // The result is one past the highest MacroId, so MacroIds 3 and 7 give 8; with no
            // macros the result is 2.
            List<Macro2> macros = DomainMaps.Macro2Map.SelectAll(true);
            if (macros.Count > 0)
            {
                return macros.Max(m => m.MacroId) + 1;
            }
            return 2;
        }
    }
}
