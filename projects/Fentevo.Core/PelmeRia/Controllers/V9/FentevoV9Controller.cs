/*
 * Pushes a full access-control configuration to a connected controller in one call: it checks
 * limits, encodes users and names into raw table buffers, builds access structures, automatic
 * structures and time records, and then writes every table in turn. Structure building runs
 * through one StructureOptimizer: each user, each offline command with intervals, and the
 * automatic functions as one block get a group id from it, and its structures are then filtered
 * and serialized. Structures, automatic structures and time records share one running offset into
 * the flat list of interval indexes, so the order in which they are serialized fixes the offsets
 * stored in each record. Users who require validation get a placeholder ValidFrom that is later
 * overwritten with the index of the generated timed structure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fentevo.SDK.V9;

using PelmeRia.Definitions;
using System.IO.Ports;
using Fentevo.Models;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Enums;
using System.CodeDom;
using System.Runtime.CompilerServices;
using Fentevo;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Collections.Concurrent;

#pragma warning disable CS0162, CS0219, CS1998, CS8321

namespace PelmeRia.Controllers.V9
{
    /// <summary>
    /// Controller class for Fentevo V9 controllers.
    /// </summary>
    public partial class FentevoV9Controller : FentevoControllerBase, IFentevoController, IDisposable
    {
        public void SetData(ControllerSetDataOptions options, TaskProgress progress = null)
        {
            // Fails fast on capacity limits before any buffer is built or anything is sent, so an
            // oversized request leaves the controller untouched.
            Log(JLoggerEvents.SET_DATA_START, "IN for " + Name, "SetData", DeviceId, 3);
            
            //volume size check
            if (options.Users.Count > 32768) //users max Limit
            {
                throw new FentevoExceptionBadData("Too many users (" + options.Users.Count + " > " + 32768 + ")");
            }
            if (options.AutomaticFunctions.Count > 1024) //auto functions max Limit
            {
                throw new FentevoExceptionBadData("Too many auto structures (" + options.AutomaticFunctions.Count + " > " + 1024 + ")");
            }

            //setting duplicate user ids
            ushort duplicateId = 0;
            // Users with a positive Id that occurs more than once share a BindId, numbered from 1
            // per duplicated Id; for Ids [5,5,7,9,9,9] the two 5s get 1, the three 9s get 2, and
            // user 7 keeps its BindId. Take(0xFFFF) stops the ushort counter from wrapping.
            foreach (var ttt in options.Users.Where(u => u.Id > 0).GroupBy(u => u.Id).Where(g => g.Count() > 1).Take(0xFFFF))
            {
                duplicateId++;
                foreach (var item in ttt)
                {
                    item.BindId = duplicateId;
                }
            }

            // CardMask keeps the low 8×n bits, where n is the integer value of the configured
            // CardNumberLength, capped at 64; n = 3 gives 0xFFFFFF. An n of 0 makes the shift 64,
            // which C# reduces to 0 for ulong, so all 64 bits are kept.
            var settings = GetSettings();
            var cardNumberLength = settings.Get<CardNumberLength>("CardNumberLength", CardNumberLength._4bytes);
            CardMask = 0xFFFFFFFFFFFFFFFF >> (64 - Math.Min((int)cardNumberLength * 8, 64));

            //check if configured controller type matches the connected controller type
            if (configuredControllerDescriptor.controllerType != connectedControllerType)
            {
                // Aborts when the configured descriptor's type differs from the type actually
                // connected, before any table is cleared.
                Log(JLoggerEvents.SET_DATA_STATUS,
                    "SetData failed, configured controller type (" + controllerType + ") does not match connected controller type (" + connectedControllerType + ").", 
                    "SetData", 
                    DeviceId, 
                    JLoggingLevels.ERROR_AND_WARNING,
                    null);
                throw new Exception(
                    "SetData failed, configured controller type (" + controllerType + ") does not match connected controller type (" + connectedControllerType + ")."
                    );
            }

            var structureOptimizer = new StructureOptimizer();
            var structures = new List<Structure>();

            var antiPassBackSupport = false;

            // variables to support Timed Anti-pass back
            var userIntervalMapJ = new List<Tuple<int, int, int, int>> { };
            // Keys are lists compared by element sequence, so each distinct sorted set of
            // validation interval ids maps to one counter value, starting at 1.
            var uIMapDictJ0 = new Dictionary<List<int>, int> (new SequenceEqualComparer<int>());
            int TAPB_StIntervalGenCounterJ = 1;

            // ------------------------
            // path after reader:
            //  - required only for anti-passback support

            antiPassBackSupport = GetSettingValue("PathAfterReader", true) != "0" || GetSettingValue("PathAfterDoorSwitch", true) != "0";
            if (antiPassBackSupport && options.Reset && GetSettingValue("PathResetClear", true) != "0")
                antiPassBackSupport = false;

            if (antiPassBackSupport)
            {
                Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Anti pass back support is on.");

                foreach (var user in options.Users)
                {
                    try
                    {
                        // Reads each card's current direction from the controller so the rewritten
                        // user table keeps it; on failure the error is logged and the user's
                        // existing status is written unchanged.
                        user.AntiPassBackStatus = GetAntiPassBackDirection(user.CardID);
                        Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Got direction for " + user.CardID + ": " + user.AntiPassBackStatus);
                    }
                    catch (Exception e)
                    {
                        Log(JLoggerEvents.SET_DATA_STATUS, "Could not read card " + user.CardID + " anti pass back status.", "SetData", DeviceId, JLoggingLevels.DETAILED_ERRORS, e);
                    }
                }
            }

            // Both buffers hold one fixed-size record per user, and their record cursors start at
            // the first record and advance together once per user in the loop below.
            var usersRawData = new byte[_Definitions.DefUsers.GetRecordSize() * options.Users.Count];
            _Definitions.DefUsers.FirstRecord();
            var namesRawData = new byte[_Definitions.DefNames.GetRecordSize() * options.Users.Count];
            _Definitions.DefNames.FirstRecord();

            byte[] namesBuffer = new byte[_Definitions.DefNames.GetItem("NameData").GetLength()];

            var userGroupIds = new HashSet<int>();

            var userValidationIntervals = new List<PelmeRiaTimeInterval>();

            // ======================================================================
            //structure gathering
            const int minId = 10;
            var ui = 0;
            int uiStep = 0;

            progress?.Report(ui, "Preparing users");

            // Users are written in ascending order of the low 32 bits of the masked card number,
            // which is the same value stored in the Card field below, so the users table is sorted
            // by stored card.
            foreach (var user in options.Users.OrderBy(u => { var tmp = (Convert.ToUInt64(u.CardID) & CardMask); return tmp & 0xFFFFFFFF; }))
            {
                // Starts a fresh interval set; the group id returned after the Add calls
                // identifies this user's combination of reader, interval and functions.
                structureOptimizer.NewUser();
                foreach (var interval in user.Intervals.Where(i => !i.DoNotSend))
                {
                    //check for macros
                    if (interval.Macro > 0)
                        interval.Function = 64 + interval.Macro;
                    if (interval.AlternativeMacro > 0)
                        interval.AlternativeFunction = 64 + interval.AlternativeMacro;
                    if (interval.IntervalMacro > 0)
                        interval.IntervalFunction = 64 + interval.IntervalMacro;

                    structureOptimizer.Add(interval.Reader, interval.TimeInterval, interval.Function, interval.AlternativeFunction, interval.IntervalFunction, interval.OutputsOverride);
                }

                //User Matched, get groupId assigned it and store it into the users data

                var userGroupId = structureOptimizer.GetUserGroupId();

                userGroupIds.Add(userGroupId);


                // Only the low 32 bits of the masked card fit the Card field.
                uint card = (uint)(Convert.ToUInt64(user.CardID) & CardMask);

                _Definitions.DefUsers.SetValue(ref usersRawData, "RollCounter", 0);
                _Definitions.DefUsers.SetValue(ref usersRawData, "Group", userGroupId);
                _Definitions.DefUsers.SetValue(ref usersRawData, "Card", card);


                UInt32 pin = 0;
                // A null or empty PIN is stored as 0; any other value must parse as an unsigned
                // 32-bit number, or Convert.ToUInt32 throws and the whole call aborts.
                if (user.PIN != null && user.PIN != "")
                {
                    pin = Convert.ToUInt32(user.PIN);
                }
                _Definitions.DefUsers.SetValue(ref usersRawData, "Pin", pin);


                _Definitions.DefUsers.SetValue(ref usersRawData, "FlagsAPBStatus", user.AntiPassBackStatus);
                // Boolean flags are encoded as 0xFF for true and 0x00 for false.
                _Definitions.DefUsers.SetValue(ref usersRawData, "Lost", user.LostCard ? 0xFF : 0x00);
                _Definitions.DefUsers.SetValue(ref usersRawData, "Validation", user.RequiresValidation ? 0xFF : 0x00);
                _Definitions.DefUsers.SetValue(ref usersRawData, "Master", user.Master ? 0xFF : 0x00);
                _Definitions.DefUsers.SetValue(ref usersRawData, "FlagsAltFunInUse", user.IsAlternativeActionActive);

                _Definitions.DefUsers.SetValue(ref usersRawData, "FlagsCounterMode", 0);
                _Definitions.DefUsers.SetValue(ref usersRawData, "FlagsValueMode", 0);

                byte idType = 0x01;
                // Below firmware version 90523 the id type comes from the Keypad or Mobile flag,
                // with Keypad winning and 0x01 as default; from 90523 on, user.IDType is stored as
                // given and must fit in a byte.
                if (connectedControllerVersion < 90523)
                {
                    if (user.Keypad)
                    {
                        idType = 0x05;
                    }
                    else if (user.Mobile)
                    {
                        idType = 0x06;
                    }
                }
                else
                {
                    idType = Convert.ToByte(user.IDType);
                }
                _Definitions.DefUsers.SetValue(ref usersRawData, "IdType", idType);

                _Definitions.DefUsers.SetValue(ref usersRawData, "IdKeyManagerTag", user.KeyManagerKeyTag);
                // The template number goes into the slot of reader 1 to 4; any other
                // TemplateReader value leaves all template slots as they are.
                switch (user.TemplateReader)
                {
                    case 1:
                        _Definitions.DefUsers.SetValue(ref usersRawData, "TemplateNrRdr1", user.TemplateNumber);
                        break;
                    case 2:
                        _Definitions.DefUsers.SetValue(ref usersRawData, "TemplateNrRdr2", user.TemplateNumber);
                        break;
                    case 3:
                        _Definitions.DefUsers.SetValue(ref usersRawData, "TemplateNrRdr3", user.TemplateNumber);
                        break;
                    case 4:
                        _Definitions.DefUsers.SetValue(ref usersRawData, "TemplateNrRdr4", user.TemplateNumber);
                        break;
                }
                _Definitions.DefUsers.SetValue(ref usersRawData, "UserId", user.BindId);


                // postpone validity evaluation if user requires validation
                ushort uVF;
                // For validating users, ValidFrom temporarily holds 1, and this record's offset is
                // kept in userIntervalMapJ so the timed-structure loop can later overwrite it with
                // a structure index.
                if (user.RequiresValidation && (user.ValidationInterval != null && user.ValidationInterval.Count > 0))
                {
                    uVF = 1; // any odd destination will do for now

                    // Validation intervals are collected once per Id across all users, so each is
                    // given an interval index later even when no structure references it.
                    var validationIds = new List<int>();
                    foreach (var jhti in user.ValidationInterval)
                    {
                        validationIds.Add(jhti.Id);
                        if (userValidationIntervals.Where((vi) => vi.Id == jhti.Id).ToList().Count == 0)
                        {
                            userValidationIntervals.Add(jhti);
                        }
                    }

                    // Sorting makes the set order-independent: users with [7,3] and [3,7] both
                    // become key [3,7] and share one counter value, and so one timed structure.
                    validationIds.Sort();
                    if (uIMapDictJ0.ContainsKey(validationIds))
                    {
                        userIntervalMapJ.Add(new Tuple<int, int, int, int>(user.Id, _Definitions.DefUsers.GetOffset(), 0, uIMapDictJ0[validationIds]));
                    }
                    else
                    {
                        userIntervalMapJ.Add(new Tuple<int, int, int, int>(user.Id, _Definitions.DefUsers.GetOffset(), 0, TAPB_StIntervalGenCounterJ));
                        uIMapDictJ0.Add(validationIds, TAPB_StIntervalGenCounterJ);
                        TAPB_StIntervalGenCounterJ++;
                    }
                }
                else
                {
                    // Without validation, ValidFrom is a packed date, with fentevoNotUsedMinDate
                    // as fallback and the Blocked flag passed along; ValidTo is packed the same
                    // way for every user.
                    uVF = PackDate(user.ValidFrom, fentevoNotUsedMinDate, user.Blocked);
                }
                _Definitions.DefUsers.SetValue(ref usersRawData, "ValidFrom", uVF);
                uVF = PackDate(user.ValidTill, fentevoNotUsedMaxDate, user.Blocked);
                _Definitions.DefUsers.SetValue(ref usersRawData, "ValidTo", uVF);
                _Definitions.DefUsers.SetValue(ref usersRawData, "LinkCode", user.LinkCode);

                // Options whose key names a field of the user record are written last, so they
                // override any field set above; other keys are ignored.
                foreach (var o in user.Options)
                {
                    if (_Definitions.DefUsers.ContainsKey(o.Key))
                    {
                        _Definitions.DefUsers.SetValue(ref usersRawData, o.Key, o.Value);
                    }
                }

                // set the name row
                for(int ni =0; ni < namesBuffer.Length; ni++) namesBuffer[ni] = 0;

                _Definitions.DefNames.SetValue(ref namesRawData, "NameData", namesBuffer);

                if (user.LicensePlate)
                {
                    namesBuffer = PackUserNameUnicode(user.LicensePlateNumber);
                }
                else
                {
                    namesBuffer = PackUserNameUnicode(user.Name);
                }

                _Definitions.DefNames.SetValue(ref namesRawData, "NameData", namesBuffer);

                _Definitions.DefNames.NextRecord();

                Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Set user: " + user.ToString() + ", Group: " + userGroupId, "SetData", DeviceId, JLoggingLevels.DETAILED_ERRORS, null);

                uiStep++;
                // The user phase spans progress 0 to 10: after 50 of 200 users, 10 × 0.25 = 2.5 is
                // truncated to 2.
                progress?.Report(ui + ((int)(minId * ((double)(uiStep) / (options.Users.Count)))));
                _Definitions.DefUsers.NextRecord();
            }


            progress?.Report(12, "Preparing intervals");

            // Each offline command with intervals becomes its own optimizer entry using reader 0,
            // and the resulting group number is written back onto the command for later use.
            var offlineCommands = options.OfflineCommands.Where(c => c.Intervals.Count > 0);
            foreach (var command in offlineCommands)
            {
                structureOptimizer.NewUser();
                foreach (var interval in command.Intervals)
                {
                    structureOptimizer.Add(0, interval.Item1, interval.Item2, interval.Item3, interval.Item4, interval.Item5);
                }
                var userGroupId = structureOptimizer.GetUserGroupId();
                userGroupIds.Add(userGroupId);
                command.GroupNumber = (ushort)userGroupId;
            }


            // prepare auto functions
            structureOptimizer.NewUser();
            progress?.Report(15, "Preparing auto intervals");
            foreach (var f in options.AutomaticFunctions)
            {
                foreach (var interval in f.Intervals)
                {
                    structureOptimizer.Add(f.Reader, interval.Item1, interval.Item2, interval.Item3, interval.Item4, interval.Item5);
                }
            }
            var afGroupId = structureOptimizer.GetUserGroupId();
            // If that group id is also used by a user or offline command, its structures are kept;
            // otherwise they are removed below, because automatic functions get their own table.
            var afGroupAdd = userGroupIds.Contains(afGroupId);

            structures = structureOptimizer.GetAllStructures();

            Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Got " + structures.Count + " structures!");
            Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Got " + structureOptimizer.Groups.Count + " groups!");


            var tempIntervals = new List<PelmeRiaTimeInterval>();
            progress?.Report(17, "Preparing structures");


            // Each structure keeps only interval ids found in options.Intervals, and the matching
            // interval is cloned so the changes below do not touch the caller's objects.
            foreach (var structure in structures)
            {
                var validIntervalIds = new List<Tuple<int, int, int, int, int>>();
                foreach (var intervalId in structure.IntervalIds)
                {
                    PelmeRiaTimeInterval targetInterval;
                    if (options.Intervals.TryGetValue(intervalId, out targetInterval))
                    {
                        var ti = targetInterval.Clone();

                        // When the interval's own function equals both structure functions and no
                        // automatic function uses this id, element four of the id is zeroed;
                        // Distinct then merges ids that became equal.
                        if (targetInterval.IntervalFunction == structure.Function
                            && targetInterval.IntervalFunction == structure.AlternativeFunction
                            && !options.AutomaticFunctions.Any(f => f.Intervals.Contains(intervalId))
                            )
                        {
                            //if default functions are the same as specific interval functions, there is no reason to specify it, because there is already specified inside structure.
                            ti.IntervalFunction = 0;
                            validIntervalIds.Add(Tuple.Create(intervalId.Item1, intervalId.Item2, intervalId.Item3, 0, intervalId.Item5));
                        }
                        else
                        {
                            validIntervalIds.Add(intervalId);
                        }

                        tempIntervals.Add(ti);
                    }
                }
                structure.IntervalIds = validIntervalIds.Distinct().ToList();
            }


            // prepare intervals for actual records

            tempIntervals = (from i in tempIntervals where !(i.DoNotSend) orderby i.Id, i.OutputsOverride select i).GroupBy(i => Tuple.Create(i.Id, i.OutputsOverride)).Select(g => g.First()).ToList();

            // Gives each pair a 1-based index in list order; pairs (2,0), (2,1), (5,0) get 1, 2,
            // 3. Time records store these indexes.
            var intervalIndexMap = new Dictionary<Tuple<int, int>, int>();
            var tempIntervalIndex = 1;
            foreach (var interval in tempIntervals)
            {
                intervalIndexMap.Add(Tuple.Create(interval.Id, interval.OutputsOverride), tempIntervalIndex);
                tempIntervalIndex++;
            }

            //override times for user validation
            foreach (var interval in userValidationIntervals)
            {
                // Validation intervals not already indexed get the next indexes and are appended,
                // so the timed structures can reference them.
                var k = new Tuple<int, int>(interval.Id, interval.OutputsOverride);
                if (!intervalIndexMap.ContainsKey(k))
                {
                    intervalIndexMap.Add(Tuple.Create(interval.Id, interval.OutputsOverride), tempIntervalIndex);
                    tempIntervalIndex++;

                    tempIntervals.Add(interval);
                }
            }


            // Timed Anti-pass back - add TAPB intervals - for structures and interval records
            var timedIntervals = options.Intervals.Values.Where(i => i.isSmartHouseInterval == true);
            // Intervals flagged isSmartHouseInterval are appended so that SetTimeIntervals sends
            // them as well.
            foreach (var interval in timedIntervals)
            {
                tempIntervals.Add(interval);
            }


            // ---
            if (tempIntervals.Count > 1024) //memory check
            {
                throw new FentevoExceptionBadData("Too many time intervals (" + tempIntervals.Count + " > " + 1024 + ")");
            }


            // prepare structures
            structures = structures.FindAll((s) => afGroupAdd || s.Group != afGroupId);

            // The buffer reserves one slot per distinct validation set besides the regular
            // structures; sets with no matching interval write nothing and leave their slot
            // zeroed.
            int maxStructures = structures.Count + uIMapDictJ0.Keys.Count;

            if (maxStructures > 1024)
            {
                throw new FentevoExceptionBadData("Too many structures (" + maxStructures + " > " + 1024 + ")");
            }

            // The nullable projection makes an empty structure list yield 0 instead of throwing
            // from Max.
            var maxTimeIntervals = structures.Max(s => (int?)s.IntervalIds.Count).GetValueOrDefault();

            if (maxTimeIntervals > 255)
            {
                throw new FentevoExceptionBadData("Too many time intervals in a single structure (" + maxTimeIntervals + " > " + 255 + ")");
            }

            // Structure records are 16 bytes each; the record size is also forced on DefStructures
            // so its cursor steps match the buffer.
            var structureLength = 16;
            var record = 0;



            var structuresMaxGroup = 0;

            var structuresRawData = new byte[structureLength * maxStructures];
            var timeLists = new List<int>();
            var structuresOffset = 0;
            _Definitions.DefStructures.SetRecordSize(structureLength);
            _Definitions.DefStructures.FirstRecord();
            // Sorting by group, reader range and functions fixes each structure's position; record
            // counts positions written, and structuresOffset is the index into timeLists where
            // this structure's interval references start, e.g. offset 0 with length 3, then 3 for
            // the next.
            foreach (var structure in from s in structures orderby s.Group, s.ReaderFrom, s.ReaderTo, s.Function, s.AlternativeFunction select s)
            {
                if (structure.Group > structuresMaxGroup)
                {
                    structuresMaxGroup = structure.Group;
                }
                _Definitions.DefStructures.SetValue(ref structuresRawData, "GroupL", structure.Group);
                _Definitions.DefStructures.SetValue(ref structuresRawData, "GroupH", 0);
                _Definitions.DefStructures.SetValue(ref structuresRawData, "ReaderL", structure.ReaderFrom);
                _Definitions.DefStructures.SetValue(ref structuresRawData, "ReaderH", structure.ReaderTo);
                _Definitions.DefStructures.SetValue(ref structuresRawData, "Function", structure.Function);
                _Definitions.DefStructures.SetValue(ref structuresRawData, "AlternativeFunction", structure.AlternativeFunction);
                _Definitions.DefStructures.SetValue(ref structuresRawData, "DeviceAddress", 0);

                var timeArray = new List<int>();
                // Ids are reduced to (Item1, Item5) to match the (Id, OutputsOverride) keys of
                // intervalIndexMap; the dictionary indexer throws for any pair that was not
                // indexed above.
                foreach (var intervalId in structure.IntervalIds.Select(i => Tuple.Create(i.Item1, i.Item5)).Distinct())
                {
                    timeArray.Add(intervalIndexMap[intervalId]);
                }

                _Definitions.DefStructures.SetValue(ref structuresRawData, "TimeRecordLength", timeArray.Count);
                _Definitions.DefStructures.SetValue(ref structuresRawData, "TimeRecordOffset", structuresOffset);
                timeLists.AddRange(timeArray);
                _Definitions.DefStructures.NextRecord();
                structuresOffset += timeArray.Count;
                record++;
                Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Structure: " + structure.ToString());
            }

            // Timed structures take group numbers starting one above the highest regular group.
            structuresMaxGroup += 1;


            // Timed APB.. add structures...
            foreach (var structure in uIMapDictJ0)
            {
                var intervalList = new List<int>();
                var tempList = tempIntervals.Where(il => structure.Key.Contains(il.Id)).ToList();
                if (tempList.Count > 0)
                {
                    foreach (var t in tempList)
                    {
                        intervalList.Add(intervalIndexMap[new Tuple<int, int>(t.Id, t.OutputsOverride)]);
                    }

                    _Definitions.DefStructures.SetValue(ref structuresRawData, "GroupL", structuresMaxGroup);
                    _Definitions.DefStructures.SetValue(ref structuresRawData, "GroupH", 0);
                    _Definitions.DefStructures.SetValue(ref structuresRawData, "ReaderL", 1);
                    _Definitions.DefStructures.SetValue(ref structuresRawData, "ReaderH", 16);
                    _Definitions.DefStructures.SetValue(ref structuresRawData, "Function", 1); // value = 0x00 FA, 0x01 allow access, >0x03 EA
                    _Definitions.DefStructures.SetValue(ref structuresRawData, "AlternativeFunction", 0);
                    _Definitions.DefStructures.SetValue(ref structuresRawData, "DeviceAddress", 0);
                    _Definitions.DefStructures.SetValue(ref structuresRawData, "Flags", 0);

                    _Definitions.DefStructures.SetValue(ref structuresRawData, "TimeRecordLength", tempList.Count);
                    _Definitions.DefStructures.SetValue(ref structuresRawData, "TimeRecordOffset", structuresOffset);
                    timeLists.AddRange(intervalList);
                    _Definitions.DefStructures.NextRecord();
                    structuresOffset += intervalList.Count;

                    // save the records that The TAPB intervals apply to - to validate users at the record level
                    foreach (var userMatchRecord in userIntervalMapJ.Where(fdug => fdug.Item4 == structure.Value))
                    {
                        _Definitions.DefUsers.SetOffset(userMatchRecord.Item2);
                        _Definitions.DefUsers.SetValue(ref usersRawData, "ValidFrom", record); // set scTAPB in the user table
                    }

                    structuresMaxGroup++;
                    record++;
                }

            }


            //insert automatic functions into structure table

            var afRawData = new byte[structureLength * options.AutomaticFunctions.Count];
            _Definitions.DefAutoFunctions.FirstRecord();
            foreach (var autoFunction in options.AutomaticFunctions.OrderBy(f => f.Reader == 0).ThenBy(f => f.Reader).ThenBy(f => f.Function))
            {
                var readerL = autoFunction.Reader;
                var readerH = autoFunction.Reader;
                if (autoFunction.Reader == 0)
                {
                    readerL = 1;
                    readerH = 1;
                }

                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "GroupL", 0);
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "GroupH", 0);
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "ReaderL", readerL);
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "ReaderH", readerH);
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "Function", (byte)autoFunction.Function);
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "AlternativeFunction", 0);
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "DeviceAddress", 0);
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "Flags", 0);
                if (autoFunction.isApbStructure)
                    _Definitions.DefAutoFunctions.SetValue(ref afRawData, "FlagsTimedApbStructure", 0xFF);

                var timeArray = new List<int>();
                foreach (var intervalId in autoFunction.Intervals.Select(i => Tuple.Create(i.Item1, i.Item5)).Distinct())
                {
                    timeArray.Add(intervalIndexMap[intervalId]);
                }
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "TimeRecordLength", timeArray.Count);
                // The offset continues from the structures, so automatic structures reference the
                // part of the shared time list after the structures' part.
                _Definitions.DefAutoFunctions.SetValue(ref afRawData, "TimeRecordOffset", structuresOffset);
                timeLists.AddRange(timeArray);
                _Definitions.DefAutoFunctions.NextRecord();
                structuresOffset += timeArray.Count;
            }



            //prepare and insert time records
            if (timeLists.Count > 16384) //memory check
            {
                throw new FentevoExceptionBadData("Too many time records (" + timeLists.Count + " > " + 16384 + ")");
            }
            var timeRecordsRawData = new byte[timeLists.Count * 2];
            _Definitions.DefTimeRecords.FirstRecord();

            foreach (var interval in timeLists)
            {
                _Definitions.DefTimeRecords.SetValue(ref timeRecordsRawData, "IntervalId", interval);
                _Definitions.DefTimeRecords.NextRecord();
            }


            // ======================================================================
            progress?.Report(19, "Setting time");
            // The clock is set first; each table is then cleared and written in turn, with
            // WaitForController before each step, and the intervals are sent last. Child progress
            // ranges of 40 and 20 cover the users and names writes.
            WaitForController();
            SetTime(DateTime.Now);

            progress?.Report(20, "Clear users table");
            WaitForController();
            ClearTable(SDKV9Table.UsersTable);

            progress?.Report(21, "Writing users");
            MemoryWrite(SDKV9Table.UsersTable, 0, usersRawData, progress?.AttachChildProgress(40));

            Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Users written.", "SetData", DeviceId, JLoggingLevels.DETAILED_ERRORS);

            // ----- STRUCTURES -------

            progress?.Report(61, "Clear structures");
            WaitForController();
            ClearTable(SDKV9Table.StructuresTable);

            progress?.Report(63, "Write structures");
            MemoryWrite(SDKV9Table.StructuresTable, 0, structuresRawData);

            Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Structures written.", "SetData", DeviceId, JLoggingLevels.DETAILED_ERRORS);


            WaitForController();
            ClearTable(SDKV9Table.AutoStructuresTable);

            progress?.Report(65, "Write auto structures");
            MemoryWrite(SDKV9Table.AutoStructuresTable, 0, afRawData);

            Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "automatic structures written.", "SetData", DeviceId, JLoggingLevels.DETAILED_ERRORS);

            // ----- TIME RECORDS -------

            progress?.Report(67, "Clear time records");
            WaitForController();
            ClearTable(SDKV9Table.TimeRecordsTable);

            progress?.Report(68, "Write time records");
            MemoryWrite(SDKV9Table.TimeRecordsTable, 0, timeRecordsRawData);

            Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Time Records written.", "SetData", DeviceId, JLoggingLevels.DETAILED_ERRORS);

            // ----- NAMES -------
            progress?.Report(70, "Clear table names");
            WaitForController();
            ClearTable(SDKV9Table.UsersNamesTable);

            progress?.Report(75, "Write names");
            MemoryWrite(SDKV9Table.UsersNamesTable, 0, namesRawData, progress?.AttachChildProgress(20));

            Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Names written.", "SetData", DeviceId, JLoggingLevels.DETAILED_ERRORS);

            // ----- INTERVALS -------

            progress?.Report(95, "Write intervals");
            WaitForController();

            SetTimeIntervals(tempIntervals);

            Log(JLoggerEvents.SET_DATA_PREPARATION_STATUS, "Intervals written.", "SetData", DeviceId, JLoggingLevels.DETAILED_ERRORS);

            progress?.Complete();
        }
    }
}
