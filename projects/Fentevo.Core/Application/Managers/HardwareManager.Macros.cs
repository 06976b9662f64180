/*
 * Builds, for one controller, the macro tables sent to its hardware: plain macros, event-to-macro
 * links and, for a smart master, smart macros and smart routine steps. SetupMacros first gathers
 * the macro ids the controller refers to from event types, setup parameters, KeyType_ parameters,
 * controller event assignments, reader places, collected intervals, a custom screen keypad and
 * repository assignments. It then follows each macro's input and timer links until no new ids
 * appear, dropping ids whose macro is missing or deleted. The surviving ids are numbered from 1 in
 * list order; that local numbering replaces database ids in every link written to the hardware
 * records and is stored back through MacrosRepository. The smart section runs only for an
 * EvmSmartMaster whose Role parameter is Master: it merges the Macro2 records of the master and
 * its slaves with their smart device controls, and its control-to-macro map is then used to
 * resolve routine steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PelmeRia.Definitions;

using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Domain.Shared;

using PelmeRia;
using PelmeRia.FENVIRO;

using Fentevo.Application.Services;

namespace Fentevo.Application.Managers;

/// <summary>
/// Contains macro setup and macro hardware preparation logic.
/// </summary>
public sealed partial class HardwareManager
{
    /// <summary>
    /// Fills the four output lists from the controller's configuration, writing to the repository
    /// on the way by deleting unplaced macros and storing local ids. smartMacros and smartRoutines
    /// stay empty unless the smart master branch runs, and that branch throws when the controller
    /// has no parameters or no numeric Address.
    /// </summary>
    private void SetupMacros(
        HardwareDataCollector setup,
        Controller c,
        out List<PelmeRiaMacro> hwMacros,
        out List<PelmeRiaEventMacro> eventMacros,
        out List<PelmeRiaMacro2> smartMacros,
        out List<PelmeRiaSmartRoutines> smartRoutines)
    {
        // Ordered list of unique database macro ids for this controller. Insertion order later
        // becomes the local hardware numbering, so the order of the gathering steps below decides
        // which macro gets which local index; each add is guarded by Contains to keep ids unique.
        List<int> usedMacros = new List<int>();

        // Scratch value for a parsed parameter macro id, shared by the setup-key and KeyType_
        // branches.
        Int32 iTmp = 0;

        // Fetched once here and reused to build the event macro table further down.
        List<EventType> eventTypes = EventTypesRepository.GetAll();

        // A MacroId of zero or below means the event type has no macro.
        foreach (EventType et in eventTypes)
            if (et.MacroId > 0 && !usedMacros.Contains(et.MacroId))
                usedMacros.Add(et.MacroId);

        // Setup macros
        foreach (ControllerParameter parameter in c.Parameters)
        {
            // Only parameters whose keyword is one of the setup macro keys carry a macro id in
            // their value.
            if (PelmeRia.SetupMacros.SetupMacroKeys.Contains(parameter.Keyword))
            {
                try
                {
                    // Convert.ToInt16 throws on non-numeric text or on a value outside the Int16
                    // range such as "40000"; the empty catch below then skips that parameter.
                    iTmp = Convert.ToInt16(parameter.Value);

                    if (iTmp > 0 && !usedMacros.Contains(iTmp))
                        usedMacros.Add(iTmp);
                }
                catch (Exception)
                {
                }
            }

            // Key type parameters are matched by prefix, so every parameter whose keyword starts
            // with KeyType_ is read.
            if (parameter.Keyword.StartsWith("KeyType_"))
            {
                // A non-numeric or out-of-range KeyType_ value is read as 0 and skipped.
                Int16.TryParse(parameter.Value, out Int16 keyTypeMacro);
                iTmp = keyTypeMacro;

                if (iTmp > 0 && !usedMacros.Contains(iTmp))
                    usedMacros.Add(iTmp);
            }
        }

        // Event macros
        foreach (EventType et in EventTypesRepository.GetAll())
            if (et.MacroId > 0 && !usedMacros.Contains(et.MacroId))
                usedMacros.Add(et.MacroId);

        // Controller-specific event assignments; the same list is used again below to override or
        // extend the event macro table.
        List<MacroController> macros = MacrosRepository.GetEventMacrosForController(c.Id);

        foreach (MacroController mc in macros)
        {
            if (mc.Macro > 0 && !usedMacros.Contains(mc.Macro))
            {
                usedMacros.Add(mc.Macro);
            }
        }

        // AutoOpen macros
        var places = c.GetConnectedReadersPlaces(false);

        // For each place, functional group item macros are collected before the AutoOpen check, so
        // a place without AutoOpen still contributes them.
        foreach (Place p in places)
        {
            // Functional group items
            List<FuncGroupItem> functionalGroupItems = FentevoObjectCollection<FuncGroupItem>.GetByPropertyIfSet("PlaceId", p.Id);

            foreach (FuncGroupItem fgi in functionalGroupItems)
            {
                if (fgi.MacroId > 0 && !usedMacros.Contains(fgi.MacroId))
                {
                    usedMacros.Add(fgi.MacroId);
                }
            }

            // Without an AutoOpen schedule the place has no interval macros to add.
            if (p.AutoOpen == null) continue;

            foreach (Interval interval in p.AutoOpen.Intervals)
            {
                if (interval.MacroId > 0 && !usedMacros.Contains(interval.MacroId))
                {
                    usedMacros.Add(interval.MacroId);
                }
            }
        }

        // setup.Intervals is read with the controller as key; each collected interval can
        // contribute its own macro, its alternative macro and the macro of its underlying
        // Interval.
        foreach (CollectedInterval interval in setup.Intervals[c])
        {
            if (interval.MacroId > 0 && !usedMacros.Contains(interval.MacroId))
            {
                usedMacros.Add(interval.MacroId);
            }

            if (interval.AlternativeMacroId > 0 && !usedMacros.Contains(interval.AlternativeMacroId))
            {
                usedMacros.Add(interval.AlternativeMacroId);
            }

            if (interval.Interval.MacroId > 0 && !usedMacros.Contains(interval.Interval.MacroId))
            {
                usedMacros.Add(interval.Interval.MacroId);
            }
        }

        // Add macros from screen keypad
        ScrKeypad screenKeypad = GetCustomScreenKeypad(c);
        // Distinct removes repeats among the buttons, and the Contains filter drops ids that are
        // already gathered.
        if (screenKeypad != null)
            usedMacros.AddRange(screenKeypad.Buttons.Select(b => b.MacroId).Distinct().Where(id => id > 0 && !usedMacros.Contains(id)));

        // Macros for controller - deletion of old unused ones.
        // Adding to used ones
        MacrosRepository.DeleteNotPlacedMacrosFromController(c.Id);

        // Ids the repository still lists for the controller after unplaced ones were deleted are
        // kept as well, appended after every id gathered above.
        List<int> ssIds = MacrosRepository.GetMacrosForController(c.Id);
        foreach (int ssId in ssIds)
        {
            if (!usedMacros.Contains(ssId))
                usedMacros.Add(ssId);
        }

        // Test for invalid macros (missing)
        for (int i = 0; i < usedMacros.Count;)
        {
            // The index advances only when the macro is kept; a removal shifts the next id into
            // slot i. Ids appended inside the loop are visited later, so linked macros are
            // followed transitively, and the Contains checks stop cycles. Example: [5] where macro
            // 5 links to 9 and 9 links back to 5 becomes [5, 9] and the loop ends.
            int macroId = usedMacros[i];
            Macro macro = FentevoObjectCollection<Macro>.GetIfSet(macroId);

            // A null result or a deleted macro sends the id to the removal branch below.
            if (macro != null && !macro.Deleted)
            {
                // Unique positive ids linked from this macro's sixteen input slots and four timer
                // slots.
                List<int> macroIds = new List<int>();

                if (macro.Input0Macro > 0 && !macroIds.Contains(macro.Input0Macro)) macroIds.Add(macro.Input0Macro);
                if (macro.Input1Macro > 0 && !macroIds.Contains(macro.Input1Macro)) macroIds.Add(macro.Input1Macro);
                if (macro.Input2Macro > 0 && !macroIds.Contains(macro.Input2Macro)) macroIds.Add(macro.Input2Macro);
                if (macro.Input3Macro > 0 && !macroIds.Contains(macro.Input3Macro)) macroIds.Add(macro.Input3Macro);
                if (macro.Input4Macro > 0 && !macroIds.Contains(macro.Input4Macro)) macroIds.Add(macro.Input4Macro);
                if (macro.Input5Macro > 0 && !macroIds.Contains(macro.Input5Macro)) macroIds.Add(macro.Input5Macro);
                if (macro.Input6Macro > 0 && !macroIds.Contains(macro.Input6Macro)) macroIds.Add(macro.Input6Macro);
                if (macro.Input7Macro > 0 && !macroIds.Contains(macro.Input7Macro)) macroIds.Add(macro.Input7Macro);
                if (macro.Input8Macro > 0 && !macroIds.Contains(macro.Input8Macro)) macroIds.Add(macro.Input8Macro);
                if (macro.Input9Macro > 0 && !macroIds.Contains(macro.Input9Macro)) macroIds.Add(macro.Input9Macro);
                if (macro.Input10Macro > 0 && !macroIds.Contains(macro.Input10Macro)) macroIds.Add(macro.Input10Macro);
                if (macro.Input11Macro > 0 && !macroIds.Contains(macro.Input11Macro)) macroIds.Add(macro.Input11Macro);
                if (macro.Input12Macro > 0 && !macroIds.Contains(macro.Input12Macro)) macroIds.Add(macro.Input12Macro);
                if (macro.Input13Macro > 0 && !macroIds.Contains(macro.Input13Macro)) macroIds.Add(macro.Input13Macro);
                if (macro.Input14Macro > 0 && !macroIds.Contains(macro.Input14Macro)) macroIds.Add(macro.Input14Macro);
                if (macro.Input15Macro > 0 && !macroIds.Contains(macro.Input15Macro)) macroIds.Add(macro.Input15Macro);
                if (macro.Time0Macro > 0 && !macroIds.Contains(macro.Time0Macro)) macroIds.Add(macro.Time0Macro);
                if (macro.Time1Macro > 0 && !macroIds.Contains(macro.Time1Macro)) macroIds.Add(macro.Time1Macro);
                if (macro.Time2Macro > 0 && !macroIds.Contains(macro.Time2Macro)) macroIds.Add(macro.Time2Macro);
                if (macro.Time3Macro > 0 && !macroIds.Contains(macro.Time3Macro)) macroIds.Add(macro.Time3Macro);

                // Appending here is what lets the outer loop reach and validate these linked
                // macros on later passes.
                foreach (int itmp in macroIds)
                {
                    if (!usedMacros.Contains(itmp))
                    {
                        usedMacros.Add(itmp);
                    }
                }

                i++;
            }
            else
            {
                // Removing the id keeps it out of macroIndex, so links that still point to it
                // resolve to 0 in the hardware records.
                usedMacros.RemoveAt(i);

                log.LogMessage(Fentevo.FentevoLib.Logger.Message.EVENT_NOT_CONFIGURED, "Macro with id: " + macroId + " do not exist!", "");
            }
        }

        // Maps each database macro id to the local number used on the hardware: 0 stays 0 for no
        // macro, and the n-th id in usedMacros gets n. Example: usedMacros [12, 7, 30] gives 12→1,
        // 7→2 and 30→3.
        Dictionary<int, int> macroIndex = new Dictionary<int, int>();

        // Key 0 lets unset link slots translate to 0; it also makes ContainsKey(0) true in the
        // event table loop below.
        macroIndex.Add(0, 0);

        int index = 1;

        foreach (int i in usedMacros)
        {
            macroIndex.Add(i, index);

            index++;
        }

        // Running hardware name for ordinary macros, starting at 65; the values 83, 84 and 85 are
        // held back for the special macro types handled in the switch below.
        Byte assignedHardwareHashCode = 65;

        hwMacros = new List<PelmeRiaMacro>();

        // Runs in usedMacros order, so the record at position n-1 of hwMacros is the macro
        // numbered n in macroIndex.
        foreach (Int32 k in usedMacros)
        {
            PelmeRiaMacro hwMacro = new PelmeRiaMacro();

            // Get is used here because the validation loop left only ids whose macro exists and is
            // not deleted.
            Macro m = FentevoObjectCollection<Macro>.Get(k);

            // ReferenceId keeps the database id; only the macro link fields are translated to
            // local numbers.
            hwMacro.ReferenceId = m.Id;
            hwMacro.EventId = m.EventId;
            hwMacro.EventReader = m.EventReader;
            hwMacro.Input0Condition = m.Input0Condition;
            hwMacro.Input1Condition = m.Input1Condition;
            hwMacro.Input2Condition = m.Input2Condition;
            hwMacro.Input3Condition = m.Input3Condition;
            hwMacro.Input4Condition = m.Input4Condition;
            hwMacro.Input5Condition = m.Input5Condition;
            hwMacro.Input6Condition = m.Input6Condition;
            hwMacro.Input7Condition = m.Input7Condition;
            hwMacro.Input8Condition = m.Input8Condition;
            hwMacro.Input9Condition = m.Input9Condition;
            hwMacro.Input10Condition = m.Input10Condition;
            hwMacro.Input11Condition = m.Input11Condition;
            hwMacro.Input12Condition = m.Input12Condition;
            hwMacro.Input13Condition = m.Input13Condition;
            hwMacro.Input14Condition = m.Input14Condition;
            hwMacro.Input15Condition = m.Input15Condition;

            // Any referenced id that is absent from macroIndex resolves to 0, the same as an
            // unset slot (0).
            hwMacro.Input0Macro = macroIndex.GetValueOrDefault(m.Input0Macro);
            hwMacro.Input1Macro = macroIndex.GetValueOrDefault(m.Input1Macro);
            hwMacro.Input2Macro = macroIndex.GetValueOrDefault(m.Input2Macro);
            hwMacro.Input3Macro = macroIndex.GetValueOrDefault(m.Input3Macro);
            hwMacro.Input4Macro = macroIndex.GetValueOrDefault(m.Input4Macro);
            hwMacro.Input5Macro = macroIndex.GetValueOrDefault(m.Input5Macro);
            hwMacro.Input6Macro = macroIndex.GetValueOrDefault(m.Input6Macro);
            hwMacro.Input7Macro = macroIndex.GetValueOrDefault(m.Input7Macro);
            hwMacro.Input8Macro = macroIndex.GetValueOrDefault(m.Input8Macro);
            hwMacro.Input9Macro = macroIndex.GetValueOrDefault(m.Input9Macro);
            hwMacro.Input10Macro = macroIndex.GetValueOrDefault(m.Input10Macro);
            hwMacro.Input11Macro = macroIndex.GetValueOrDefault(m.Input11Macro);
            hwMacro.Input12Macro = macroIndex.GetValueOrDefault(m.Input12Macro);
            hwMacro.Input13Macro = macroIndex.GetValueOrDefault(m.Input13Macro);
            hwMacro.Input14Macro = macroIndex.GetValueOrDefault(m.Input14Macro);
            hwMacro.Input15Macro = macroIndex.GetValueOrDefault(m.Input15Macro);
            hwMacro.Output0 = m.Output0;
            hwMacro.Output1 = m.Output1;
            hwMacro.Output2 = m.Output2;
            hwMacro.Output3 = m.Output3;
            hwMacro.Output4 = m.Output4;
            hwMacro.Output5 = m.Output5;
            hwMacro.Output6 = m.Output6;
            hwMacro.Output7 = m.Output7;
            hwMacro.Output8 = m.Output8;
            hwMacro.Output9 = m.Output9;
            hwMacro.Output10 = m.Output10;
            hwMacro.Output11 = m.Output11;
            hwMacro.Output12 = m.Output12;
            hwMacro.Output13 = m.Output13;
            hwMacro.Output14 = m.Output14;
            hwMacro.Output15 = m.Output15;
            hwMacro.Reader1 = m.Reader1;
            hwMacro.Reader2 = m.Reader2;
            hwMacro.Reader3 = m.Reader3;
            hwMacro.Reader4 = m.Reader4;
            hwMacro.Reader5 = m.Reader5;
            hwMacro.Reader6 = m.Reader6;
            hwMacro.Reader7 = m.Reader7;
            hwMacro.Reader8 = m.Reader8;
            hwMacro.Reader9 = m.Reader9;
            hwMacro.Reader10 = m.Reader10;
            hwMacro.Reader11 = m.Reader11;
            hwMacro.Reader12 = m.Reader12;
            hwMacro.Reader13 = m.Reader13;
            hwMacro.Reader14 = m.Reader14;
            hwMacro.Reader15 = m.Reader15;
            hwMacro.Reader16 = m.Reader16;
            hwMacro.Time0Duration = m.Time0Duration;
            hwMacro.Time1Duration = m.Time1Duration;
            hwMacro.Time2Duration = m.Time2Duration;
            hwMacro.Time3Duration = m.Time3Duration;
            // Timer links get the same translation to local numbers as the input links.
            hwMacro.Time0Macro = macroIndex.GetValueOrDefault(m.Time0Macro);
            hwMacro.Time1Macro = macroIndex.GetValueOrDefault(m.Time1Macro);
            hwMacro.Time2Macro = macroIndex.GetValueOrDefault(m.Time2Macro);
            hwMacro.Time3Macro = macroIndex.GetValueOrDefault(m.Time3Macro);
            hwMacro.Type = m.Type;

            // Skips the held-back names before one can be handed out. Example: once 65 to 82 are
            // used the counter reaches 83 and jumps to 86, so the next ordinary macro gets 86.
            while (assignedHardwareHashCode == 83 || assignedHardwareHashCode == 84 || assignedHardwareHashCode == 85)
                assignedHardwareHashCode++;

            // TFStarter gets 83, both tamper types share 84 and Fire gets 85; these cases do not
            // advance the counter, so ordinary macros stay consecutive apart from the skipped
            // values, and several macros of one special type all get the same name.
            switch (hwMacro.Type)
            {
                case MacroType.TFStarter:
                    hwMacro.MacroHwName = 83;
                    break;
                case MacroType.Fire:
                    hwMacro.MacroHwName = 85;
                    break;
                case MacroType.TamperA:
                    hwMacro.MacroHwName = 84;
                    break;
                case MacroType.TamperB:
                    hwMacro.MacroHwName = 84;
                    break;
                default:
                    hwMacro.MacroHwName = assignedHardwareHashCode;
                    assignedHardwareHashCode++;
                    break;
            }

            hwMacros.Add(hwMacro);

            // Persists the macro's local number for this macro and controller pair.
            MacrosRepository.SetMacroLocalId(m.Id, c.Id, macroIndex[m.Id]);

            Console.WriteLine("Sending " + m.Name + " to " + c.Name);
        }

        eventMacros = new List<PelmeRiaEventMacro>();

        // Event codes that already have an entry, so the controller-specific pass below can tell
        // whether to update an entry or add one.
        List<int> evMacrosSent = new List<int>();

        foreach (EventType et in eventTypes)
        {
            // Only event codes up to 64 get an entry in this pass, and the macro must be in
            // macroIndex; since key 0 is present, an event type with MacroId 0 also passes and
            // gets MacroId 0.
            if (et.Code <= 64 && macroIndex.ContainsKey(et.MacroId))
            {
                PelmeRiaEventMacro evm = new PelmeRiaEventMacro();
                evm.RecordLevel = et.RecordLevel;
                // Stores the local number, not the database id.
                evm.MacroId = macroIndex[et.MacroId];
                evm.EventId = et.Code;

                eventMacros.Add(evm);
                evMacrosSent.Add(et.Code);
            }
        }

        // Controller-specific assignments take precedence over an event type's own macro: an
        // already listed code has its entry repointed, and any other code is appended.
        foreach (MacroController mc in macros)
        {
            // Looks up the assignment's event type by id in the list fetched at the top of the
            // method.
            EventType et = eventTypes.FirstOrDefault(etl => etl.Id == mc.EventTypeId);

            if (evMacrosSent.Contains(et.Code))
            {
                // Updates the first entry with this code, and changes it only when the assigned
                // macro survived validation.
                PelmeRiaEventMacro evm = eventMacros.FirstOrDefault(evm => evm.EventId == et.Code);

                if (evm != null && macroIndex.ContainsKey(mc.Macro))
                {
                    evm.MacroId = macroIndex[mc.Macro];
                }
            }
            else
            {
                PelmeRiaEventMacro evm = new PelmeRiaEventMacro();
                evm.RecordLevel = et.RecordLevel;
                // GetValueOrDefault writes 0 when the assigned macro was removed as missing;
                // unlike the first pass, this branch does not limit the event code to 64 or below.
                evm.MacroId = macroIndex.GetValueOrDefault(mc.Macro);
                evm.EventId = et.Code;

                eventMacros.Add(evm);
                evMacrosSent.Add(et.Code);
            }
        }

        // Program 2 = smart

        int o = 1;

        // macroMap and the counter o are passed by ref to each GetAllForController call, so their
        // state carries from the master's call into each slave's call; o starts at 1.
        Dictionary<int, int> macroMap = new Dictionary<int, int>();
        // Controller id to its address byte, used to fill addrA and addrB of the smart macros.
        Dictionary<int, byte> addrMap = new Dictionary<int, byte>();
        // Macro2 id to its MacroId, keeping the first value seen for each id.
        Dictionary<int, int> macro2MacroId = new Dictionary<int, int>();

        List<Macro2> allMacros = new List<Macro2>();

        smartMacros = new List<PelmeRiaMacro2>();
        smartRoutines = new List<PelmeRiaSmartRoutines>();

        var allSmartDeviceControls = SmartDeviceControlRepository.GetAll();
        // Smart device control id to the MacroId of the Macro2 record that carries it; routine
        // steps read it to fill their Macro field.
        Dictionary<int, int> smartDeviceControlMacroMapping = new Dictionary<int, int>();
        // Smart routine id to the value written as RoutineToExecute.
        Dictionary<int, int> smartRoutineMacroMapping = new Dictionary<int, int>();

        string role = c.GetParameterValue("Role");
        // The smart tables are built only for an EvmSmartMaster whose Role parameter equals
        // Master; for any other controller smartMacros and smartRoutines are returned empty.
        if (c.Type == ControllerType.EvmSmartMaster && !string.IsNullOrWhiteSpace(role) && role == "Master")
        {
            // Parameters are read again from HardwareRepository here rather than from
            // c.Parameters, and a missing or empty list aborts the whole setup with an exception.
            List<ControllerParameter> contollerParameters = HardwareRepository.GetControllerParameters(c.Id);
            if (contollerParameters == null || contollerParameters.Count == 0)
            {
                throw new Exception("Parameters list is empty - SendTables - controller id: " + c.Id);
            }

            ControllerParameter addressParam = contollerParameters.FirstOrDefault(cp => cp.Keyword.Equals("Address"));
            // Address must parse as an unsigned integer; in the default unchecked context the byte
            // cast below keeps only the low 8 bits, so 300 becomes 44.
            if (addressParam == null || !UInt32.TryParse(addressParam.Value, out uint addrParamValue))
            {
                throw new Exception("Address parameter is empty - SendTables - controller id: " + c.Id);
            }

            addrMap.Add(c.Id, (Byte)addrParamValue); //address

            // The master's Macro2 records are fetched under the id returned here, not under c.Id.
            Int32 smartMasterControllerId = HardwareRepository.GetSmartMasterControllerId(c.Id);
            List<Macro2> m2 = Macro2Repository.GetAll();

            // GetAll only serves as a check that any Macro2 exists before the per-controller fetch
            // for the master.
            if (m2 != null && m2.Count > 0)
            {
                List<Macro2> allMl = Macro2Repository.GetAllForController(smartMasterControllerId, ref macroMap, ref o);

                allMacros.AddRange(allMl);

                foreach (Macro2 ml in allMl)
                {
                    if (!macro2MacroId.ContainsKey(ml.Id))
                    {
                        macro2MacroId.Add(ml.Id, ml.MacroId);
                    }
                }
            }

            List<Controller> smartSlaveControllers = HardwareRepository.GetSmartSlaveControllers(c);
            foreach (Controller cso in smartSlaveControllers)
            {
                // A missing or unparsable Address leaves address at 0, so that slave's macros are
                // sent with address 0.
                int.TryParse(cso.GetParameterValue("Address"), out int address);

                List<Macro2> controllerSpecificMacros = Macro2Repository.GetAllForController(cso.Id, ref macroMap, ref o);

                addrMap.Add(cso.Id, (Byte)address); //address

                foreach (Macro2 i in controllerSpecificMacros)
                {
                    // Contains keeps a record from being listed twice when it is returned for both
                    // the master and a slave.
                    if (!allMacros.Contains(i))
                    {
                        allMacros.Add(i);
                    }

                    if (!macro2MacroId.ContainsKey(i.Id))
                    {
                        macro2MacroId.Add(i.Id, i.MacroId);
                    }
                }
            }

            // Active smart variables, searched below to turn a control's condition variable into
            // its internal id.
            var smartVariables = SmartVariableRepository.GetAllActiveVariables();

            // Records are emitted in MacroId order, so smartMacros is sorted by macro whichever
            // controller each record came from.
            foreach (Macro2 m in allMacros.OrderBy(m2 => m2.MacroId))
            {
                // A controller id missing from addrMap gives address 0; the same holds for the B
                // side below.
                byte abs = 0;
                if (addrMap.ContainsKey(m.ControllerId))
                {
                    abs = addrMap[m.ControllerId];
                }

                byte add = 0;
                if (addrMap.ContainsKey(m.ControllerIdB))
                {
                    add = addrMap[m.ControllerIdB];
                }

                // Only a record with a positive SmartHomeDeviceId and a matching control gets the
                // control-specific fields; the rest keep the defaults set in the initializer.
                SmartDeviceControl control = null;
                if (m.SmartHomeDeviceId > 0 && allSmartDeviceControls != null)
                    control = allSmartDeviceControls.FirstOrDefault(ac => ac.Id == m.SmartHomeDeviceId);


                // By default the A and B sides take class type, index flags and function from the
                // record, v3 and v5 carry TimeB and Time, and all other values start at 0 or false
                // until the control block overrides them.
                PelmeRiaMacro2 macro2 = new PelmeRiaMacro2()
                {
                    macro = (UInt16)m.MacroId,
                    addrA = abs,
                    typeA = (Byte)m.MacroClassType,
                    ixA = (UInt16)m.IndexFlags,
                    funA = (Byte)m.Fi,
                    p0A = (Byte)0,
                    addrB = add,
                    typeB = (Byte)m.MacroClassTypeB,
                    ixB = (UInt16)m.IndexFlagsB,
                    funB = (Byte)m.FiB,
                    p0B = (Byte)0,
                    v0 = 0,
                    v1 = 0,
                    v2 = 0,
                    v3 = (UInt16)m.TimeB,
                    v4 = 0,
                    v5 = (UInt16)m.Time,
                    state = 0,
                    flags_ncinputs = false,
                    flags_maskedinputs = false,
                    flags_ctr_executed = false,
                    rut = 0,
                    evnt = (Byte)m.Ev,
                    shc = 0,
                    f2 = 0
                };

                if (control != null)
                {
                    macro2.flags_ctr_executed = control.StartMacro;
                    macro2.flags_disabled = control.Disabled;
                    // rut and f2 are overwritten only by positive values, so otherwise they keep
                    // the 0 from the initializer.
                    if (control.ExecuteControl > 0)
                    {
                        macro2.rut = (UInt16)control.ExecuteControl;
                    }

                    if (control.GroupId > 0)
                    {
                        macro2.f2 = (Byte)control.GroupId;
                    }

                    // A condition variable that is not among the active variables gives internal
                    // id 0.
                    SmartVariable sv = smartVariables.FirstOrDefault(ac => ac.Id == control.ConditionVariable);
                    int internalId = sv != null ? sv.InternalId : 0;
                    // Packs the operation into the top three bits and the variable's internal id
                    // into the low five. Example: operation 2 and internal id 5 give (2 << 5) | 5
                    // = 69; an internal id above 31 loses its higher bits.
                    macro2.p0A = (Byte)((control.VariabeOperation & 0b111) << 5 | (internalId & 0b11111));

                    // state collects a per-type mode byte from the checks below and stays 0 for
                    // types none of them set; flags stays 0 and is written as such.
                    Byte state = 0;
                    Byte flags = 0;

                    // NCInput is passed on only for these six control types.
                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.OnOffSwitch or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Switch or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Impuls or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Blinds or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.RGB || control.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.WiFiSocket)
                    {
                        macro2.flags_ncinputs = control.NCInput;
                    }

                    // Each type check below is a separate if; a control has one type, so at most
                    // one of them sets state.
                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Blinds)
                    {
                        state = (byte)'S';
                        macro2.flags_maskedinputs = control.MaskedInputs;
                    }

                    // WiFiSocket passes MaskedInputs like Blinds and RGB but leaves state unset.
                    if (control.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.WiFiSocket)
                        macro2.flags_maskedinputs = control.MaskedInputs;

                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.RGB)
                    {
                        state = (byte)'A';
                        macro2.flags_maskedinputs = control.MaskedInputs;
                    }

                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Relay)
                    {
                        state = (byte)'R';
                    }

                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Impuls)
                    {
                        state = (byte)'L';
                    }

                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Dimmer)
                    {
                        // Dimmer and RGBDimmer send their selected dimmer type as the state byte.
                        state = (byte)control.SelectedDimmerType;
                    }

                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.RGBDimmer)
                    {
                        state = (byte)control.SelectedDimmerType;
                    }

                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Socket)
                    {
                        // Socket mode follows SegmentValue4: 1 gives 'F', 3 gives 'A' and any
                        // other value gives 'B'.
                        if (control.SegmentValue4 == 1)
                        {
                            state = (byte)'F';
                        }
                        else if (control.SegmentValue4 == 3)
                        {
                            state = (byte)'A';
                        }
                        else
                        {
                            state = (byte)'B';
                        }
                    }

                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Thermostat)
                    {
                        // Thermostat sends its selected thermostat type as state, with v2 and v4
                        // taken from ThermostatPartyTempTime and ThermostatT0.
                        state = (byte)control.SelectedThermostatType;
                        macro2.v2 = (UInt16)control.ThermostatPartyTempTime;
                        macro2.v4 = (UInt16)control.ThermostatT0;
                    }

                    // InputExt replaces v4 for these four types; Thermostat is not among them, so
                    // its v4 from above is kept.
                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Blinds or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Impuls or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.RGB || control.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Switch)
                    {
                        macro2.v4 = (UInt16)control.InputExt;
                    }

                    // SensorNotification clears state and funA, then sets funA to the selected
                    // sensor condition when that is non-zero.
                    if (control.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.SensorNotification)
                    {
                        state = 0;
                        macro2.funA = 0;

                        if (control.SelectedTemperatureSensorCondition != 0)
                        {
                            macro2.funA = (byte)control.SelectedTemperatureSensorCondition;
                        }

                    }

                    macro2.state = state;
                    macro2.flags = flags;
                    // shc starts as the numeric control type; SensorNotification replaces it with
                    // a code chosen by sensor location, and any other location keeps the control
                    // type value.
                    macro2.shc = (byte)control.Type;
                    if (control.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.SensorNotification)
                    {
                        if (control.SelectedTemperatureSensorLocation == PelmeRia.SensorTypes.OutsideTemp)
                        {
                            macro2.shc = (byte)8;
                        }
                        else if (control.SelectedTemperatureSensorLocation == PelmeRia.SensorTypes.OutdoorHum)
                        {
                            macro2.shc = (byte)17;
                        }
                        else if (control.SelectedTemperatureSensorLocation == PelmeRia.SensorTypes.InsideTemp)
                        {
                            macro2.shc = (byte)18;
                        }
                    }

                    // Up to four timetables, distinct as SmartControlTimetableComparer judges
                    // them, are packed two per word: the first into the low byte of v0, the second
                    // into its high byte, and the third and fourth likewise into v1; any further
                    // ones are ignored. Example: groups 3 and 7 give v0 = 3 + (7 << 8) = 1795.
                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Thermostat or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Impuls or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Scenario or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Switch || control.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Socket)
                    {
                        if (control.ControlTimetables.Count > 0)
                        {
                            List<SmartControlTimetable> ControlTimetables = control.ControlTimetables.Distinct(new SmartControlTimetableComparer()).ToList();

                            for (int j = 0; j < ControlTimetables.Count; j++)
                            {
                                SmartControlTimetable controlTimetable = ControlTimetables[j];

                                // Resolves each timetable to its schedule group byte through
                                // GetTintervalTimetableGroup.
                                Byte scheduleGroup = GetTintervalTimetableGroup(controlTimetable.TimetableId);

                                switch (j)
                                {
                                    case 0:
                                        macro2.v0 = scheduleGroup;
                                        break;
                                    case 1:
                                        macro2.v0 += (UInt16)(scheduleGroup << 8);
                                        break;
                                    case 2:
                                        macro2.v1 = scheduleGroup;
                                        break;
                                    case 3:
                                        macro2.v1 += (UInt16)(scheduleGroup << 8);
                                        break;
                                }
                            }
                        }
                    }

                    // These value blocks run last, so for their types they overwrite values set
                    // earlier, such as TimeB in v3 from the initializer.
                    if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.WiFiSocket)
                    {
                        macro2.v2 = (UInt16)control.SwitchDelay;
                        macro2.v3 = (UInt16)control.ExecuteDelay;
                        macro2.v4 = (UInt16)control.SwitchDelaySecond;
                        macro2.v5 = (UInt16)control.ExecuteDelaySecond;
                    }
                    else if (control.Type is Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Dimmer or Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.RGBDimmer || control.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.SensorNotification)
                    {
                        // Dimmer, RGBDimmer and SensorNotification take v2 and v3 from the
                        // record's P0 and P1 and v4 from MaximalDimmerValue; v5 keeps Time.
                        macro2.v2 = (UInt16)m.P0;
                        macro2.v3 = (UInt16)m.P1;
                        macro2.v4 = (UInt16)control.MaximalDimmerValue;
                    }
                    else if (control.Type == Fentevo.FentevoLib.Definitions.SmartHouseControlTypes.Socket)
                    {
                        // Socket keeps its timetable groups in v0 and v1 and takes P0 plus three
                        // segment values in v2 to v5.
                        macro2.v2 = (UInt16)m.P0;
                        macro2.v3 = (UInt16)control.SegmentValue1;
                        macro2.v4 = (UInt16)control.SegmentValue2;
                        macro2.v5 = (UInt16)control.SegmentValue3;
                    }

                    // When several records point at the same control, the one with the highest
                    // MacroId wins, because records are visited in ascending MacroId order.
                    smartDeviceControlMacroMapping[control.Id] = m.MacroId;
                }

                // Every Macro2 record produces one entry, with or without a control.
                smartMacros.Add(macro2);
            }

            // Smart routines
            List<SmartRoutine> smartRoutinesList = SmartRoutineRepository.All();

            if (smartRoutinesList != null)
            {
                foreach (SmartRoutine sr in smartRoutinesList.OrderBy(sr => sr.Id))
                {
                    // Each routine id maps to itself, so the map only tells which routine ids
                    // exist when a step's RoutineToExecute is checked.
                    smartRoutineMacroMapping[sr.Id] = sr.Id;
                }
            }

            if (smartRoutinesList != null)
            {
                foreach (SmartRoutine smartRoutine in smartRoutinesList.OrderBy(sr => sr.Id))
                {
                    var smartRoutineControls = SmartRoutineControlRepository.AllByRoutineId(smartRoutine.Id);

                    if (smartRoutineControls != null)
                    {
                        // Routines are handled in id order and each routine's steps in Position
                        // order, which sets the order of smartRoutines.
                        foreach (SmartRoutineControl smardRoutineControl in smartRoutineControls.OrderBy(sm => sm.RoutineId).ThenBy(sm => sm.Position))
                        {
                            // Null links become 0, which the positive checks below treat as no
                            // link.
                            int executeRoutineToExecute = smardRoutineControl.RoutineIdToExecute ?? 0;
                            int routineSmartDeviceControlId = smardRoutineControl.SmartDeviceControlId ?? 0;

                            // Routine, P, Delay and Time come from the step; Macro and
                            // RoutineToExecute start at 0 and are set only when their link
                            // resolves.
                            PelmeRiaSmartRoutines routine = new PelmeRiaSmartRoutines()
                            {
                                Routine = (UInt16)smardRoutineControl.RoutineId,
                                P = (Byte)smardRoutineControl.Action,
                                Delay = (UInt16)smardRoutineControl.Delay,
                                Time = (UInt16)smardRoutineControl.Time,
                                Macro = 0,
                                RoutineToExecute = 0
                            };

                            // A step is added only through these two checks: a step whose control
                            // has no smart macro and whose target routine is unknown produces no
                            // entry, and a step that matches both checks is added twice.
                            if (routineSmartDeviceControlId > 0 &&
                                smartDeviceControlMacroMapping.TryGetValue(routineSmartDeviceControlId, out int mappedMacroId))
                            {
                                // Writes the MacroId of the Macro2 record tied to the control, not
                                // a local number from macroIndex.
                                routine.Macro = (UInt16)mappedMacroId;
                                smartRoutines.Add(routine);
                            }

                            if (executeRoutineToExecute > 0 && smartRoutineMacroMapping.TryGetValue(executeRoutineToExecute, out int mappedRoutineId))
                            {
                                // Writes the value mapped for the target routine id, which is that
                                // same id.
                                routine.RoutineToExecute = (UInt16)mappedRoutineId;
                                smartRoutines.Add(routine);
                            }
                        }
                    }
                }
            }
        }
    }
}
