/*
 * Manages Macro records and the MacroController links that place a macro on a controller with a
 * local id, a Placed flag and an EventTypeId, where 0 marks a plain link and values above 0 an
 * event slot. AddMacroToController makes plain links as placed, SetMacroLocalId makes them
 * unplaced, and DeleteNotPlacedMacrosFromController clears the unplaced ones for a controller.
 * UpdateControllerEventMacros syncs event links per controller. Deleting a macro also removes its
 * plain links and zeroes references to it in other macros.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    public class MacrosRepository
    {
        /// <summary>
        /// Returns the macro's Id as read after Save, not Save's own return value.
        /// </summary>
        public static int Add(Macro m)
        {
            FentevoObjectCollection<Macro>.Save(m);

            return m.Id;
        }

        public static Macro GetMacro(int mid)
        {
            return FentevoObjectCollection<Macro>.GetIfSet(mid);
        }

        /// <summary>
        /// Returns true whatever Save does.
        /// </summary>
        public static bool Update(Macro m)
        {
            FentevoObjectCollection<Macro>.Save(m);

            return true;
        }

        public static Dictionary<int, Macro> All()
        {
            List<Macro> l = FentevoObjectCollection<Macro>.GetAll();
            Dictionary<int, Macro> d = new Dictionary<int, Macro>();

            foreach (Macro m in l)
            {
                // Dictionary.Add throws ArgumentException if two macros share an Id.
                d.Add(m.Id, m);
            }

            return d;
        }

        public static bool Delete(int id)
        {
            // The record goes first, then its plain links on every controller, then references
            // from the remaining macros. RemoveMacroFromController ignores event links, so event
            // links to this macro are left as they are.
            FentevoObjectCollection<Macro>.Delete(FentevoObjectCollection<Macro>.Get(id));

            List<Controller> cs = HardwareRepository.GetControllers();

            foreach (Controller c in cs)
            {
                RemoveMacroFromController(id, c.Id);
            }

            List<Macro> ms = FentevoObjectCollection<Macro>.GetAll();
            foreach (Macro m in ms)
            {
                // Input and time slots that pointed at the deleted macro are set to 0 and saved.
                if (m.Input0Macro == id) m.Input0Macro = 0;
                if (m.Input1Macro == id) m.Input1Macro = 0;
                if (m.Input2Macro == id) m.Input2Macro = 0;
                if (m.Input3Macro == id) m.Input3Macro = 0;
                if (m.Input4Macro == id) m.Input4Macro = 0;
                if (m.Input5Macro == id) m.Input5Macro = 0;
                if (m.Input6Macro == id) m.Input6Macro = 0;
                if (m.Input7Macro == id) m.Input7Macro = 0;

                if (m.Time0Macro == id) m.Time0Macro = 0;
                if (m.Time1Macro == id) m.Time1Macro = 0;
                if (m.Time2Macro == id) m.Time2Macro = 0;
                if (m.Time3Macro == id) m.Time3Macro = 0;

                // Every remaining macro is saved, whether or not a slot changed.
                FentevoObjectCollection<Macro>.Save(m);
            }
            
            return true;
        }

        public static void AddMacroToController(int mid, int cid)
        {
            // Event links are ignored in the search, so an event link for the same macro does not
            // stop a plain link being made; an existing plain link is left as it is, Placed
            // included.
            MacroController mc = FindMacroOnController(mid, cid, true);
            if (mc == null)
            {
                mc = new MacroController();
                mc.Controller = cid;
                mc.Macro = mid;
                mc.Placed = true;

                FentevoObjectCollection<MacroController>.Save(mc);
            }
        }

        public static void SetMacroLocalId(int mid, int cid, int lid)
        {
            // The search includes event links, so the LocalId may land on an event link for this
            // macro. A link created here is unplaced and is removed by
            // DeleteNotPlacedMacrosFromController.
            MacroController mc = FindMacroOnController(mid, cid, false);
            if (mc == null)
            {
                mc = new MacroController();
                mc.Macro = mid;
                mc.Controller = cid;
                mc.LocalId = lid;
                mc.Placed = false;

                FentevoObjectCollection<MacroController>.Save(mc);

            }
            else
            {
                mc.LocalId = lid;
                FentevoObjectCollection<MacroController>.Save(mc);
            }
        }

        public static void DeleteNotPlacedMacrosFromController(int cid)
        {
            List<MacroController> mcs = FentevoObjectCollection<MacroController>.GetByPropertyIfSet(MacroController.FK_CONTROLLER, cid);

            if(mcs != null)
            {
                foreach(MacroController mc in mcs)
                {
                    // The filter is only on Placed, so unplaced event links are deleted too.
                    if(!mc.Placed)
                        FentevoObjectCollection<MacroController>.Delete(mc);
                }
            }
        }

        public static void RemoveMacroFromController(int mid, int cid)
        {
            MacroController mc = FindMacroOnController(mid, cid, true);

            if (mc != null)
            {
                FentevoObjectCollection<MacroController>.Delete(mc);
            }
        }

        /// <summary>
        /// Returns the first link for the macro in the lookup's order, or null when none matches or
        /// the lookup returns null.
        /// </summary>
        public static MacroController FindMacroOnController(int mid, int cid, bool ignoreEventMacros)
        {
            List<MacroController> mcs = FentevoObjectCollection<MacroController>.GetByPropertyIfSet(MacroController.FK_CONTROLLER, cid);

            if(ignoreEventMacros && mcs != null)
            {
                mcs = mcs.Where(mc => mc.EventTypeId == 0).ToList();
            }

            if (mcs != null)
            {
                foreach (MacroController mc in mcs)
                {
                    if (mc.Macro == mid)
                        return mc;
                }
            }

            return null;
        }

        public static int MapGlobalMacroIdToLocalId(int mid, int cid)
        {
            // A link whose LocalId is 0 gives the same result as no link.
            MacroController mc = FindMacroOnController(mid, cid, false);

            if (mc != null)
                return mc.LocalId;

            return 0; // not found
        }

        public static List<int> GetMacrosForController(int cid)
        {
            // Event links are included, so a macro with several links on the controller appears
            // more than once.
            List<int> ids = new List<int>();

            List<MacroController> mcs = FentevoObjectCollection<MacroController>.GetByPropertyIfSet(MacroController.FK_CONTROLLER, cid);

            if (mcs != null)
            {
                foreach (MacroController mc in mcs)
                    ids.Add(mc.Macro);
            }

            return ids;
        }

        public static List<MacroController> GetEventMacrosForController(int controllerId)
        {
            // Loads every link and filters in memory rather than using the controller lookup.
            return FentevoObjectCollection<MacroController>.GetAll().Where(mc => mc.Controller == controllerId && mc.EventTypeId > 0).ToList();
        }

        public static void UpdateControllerEventMacros(int controllerId, List<MacroController> eventMacros)
        {
            // Syncs by EventTypeId: slots only in the stored set are deleted, slots in both take
            // the incoming Macro and Placed true when the macro differs, and slots only in the
            // incoming set are saved as the incoming objects with Placed true. Stored {1:A, 2:B}
            // with incoming {2:C, 3:D} deletes slot 1, changes slot 2 to C and saves slot 3. For a
            // repeated EventTypeId only its first entry is used.
            var existing = GetEventMacrosForController(controllerId);

            var existingIds = existing.Select(eem => eem.EventTypeId).ToList();
            var newIds = eventMacros.Select(em => em.EventTypeId).ToList();
            foreach(var existingId in existingIds)
            {
                if (!newIds.Contains(existingId))
                {
                    var m = existing.FirstOrDefault(eem => eem.EventTypeId == existingId);
                    FentevoObjectCollection<MacroController>.Delete(m);
                }
                else
                {
                    var m = existing.FirstOrDefault(eem => eem.EventTypeId == existingId);
                    var em = eventMacros.FirstOrDefault(eem => eem.EventTypeId == existingId);
                    if(m.Macro != em.Macro)
                    {
                        m.Macro = em.Macro;
                        m.Placed = true;
                        FentevoObjectCollection<MacroController>.Save(m);
                    }
                }
            }

            foreach(var newId in newIds)
            {
                if (!existingIds.Contains(newId))
                {
                    var m = eventMacros.FirstOrDefault(eem => eem.EventTypeId == newId);
                    m.Placed = true;
                    FentevoObjectCollection<MacroController>.Save(m);
                }
            }
        }

        public static List<Macro> GetAllVisibleMacros()
        {
            // Returns null, not an empty list, when GetAll returns null; otherwise the macros with
            // Show set, possibly none.
            List<Macro> vm = null;

            List<Macro> macros = FentevoObjectCollection<Macro>.GetAll();

            if(macros != null)
            {
                vm = new List<Macro>();

                foreach (Macro m in macros)
                {
                    if (m.Show)
                        vm.Add(m);
                }
            }


            return vm;
        }

        public static Macro GetSystemDefaultMacroByType(PelmeRia.MacroType MacroType)
        {
            Macro macro = null;

            // Matches on the property name "Type" passed as a string and returns the first match,
            // or null when there is none.
            var macros = FentevoObjectCollection<Macro>.GetAllByProperty("Type", MacroType);
            if(macros != null && macros.Count > 0)
            {
                macro = macros.First();
            }

            return macro;
        }
    }
}
