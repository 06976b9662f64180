/*
 * Replaces all hardware, place, schedule, macro, smart control, user, layout, trace and routine
 * data with the contents of an XML import request sent to the Smart Hub. ProcessCommandAsync
 * deserializes the request payload into a FentevoImportWrapper, then holds a global write lock
 * while it first purges the current tables in one transaction and then inserts the imported rows
 * stage by stage, each stage in its own transaction. Rows receive new database ids on insert, so
 * each stage records old-to-new id pairs in a dictionary that later stages use to rewrite their
 * foreign keys; this makes the stage order binding. Any failing stage logs the error, publishes an
 * Error progress, rolls back only its own transaction and returns. On full success the tables are
 * prepared for sending, the hardware change date is published and every imported communication
 * line is initialised.
 */
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Services.SmartHubCommandProcessors
{
    /// <summary>
    /// Processes the Smart Hub data import command; progress publishing, Init and the incoming
    /// request come from SmartHubCommandProcessorBase.
    /// </summary>
    public class SmartHubDataImport : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        /// <summary>
        /// Logger for this processor, created once per instance.
        /// </summary>
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDataImport), "");
        /// <summary>
        /// Holds the deserialized import for the current call; it is overwritten on each call and
        /// read by every import stage.
        /// </summary>
        FentevoImportWrapper? wrapper;
        public SmartHubDataImport() : base()
        {
        }

        /// <summary>
        /// Runs the full import: read the payload, purge, re-insert in dependency order, then
        /// notify. The method returns normally in every failure case, reporting errors only through
        /// the log and PublishProgress, so callers cannot tell success from failure by its return.
        /// Because each stage commits on its own, a failure partway leaves the purge and all
        /// earlier stages committed and nothing from the failing or later stages.
        /// </summary>
        public  async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            // Called before anything else here, since request and the progress reporting used
            // below come from the base class.
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.Info_202, "IN", "", "ProcessCommandAsync");
            PublishProgress(TaskProgressStatus.Executing, 10, "Smart Hub: Data import operation started");
            try
            {
                // The payload string is written into a memory stream so XmlSerializer can read it;
                // disposing the StreamWriter also closes this stream.
                var stream = new MemoryStream();
                using (var sw = new StreamWriter(stream))
                {
                    // With a null request or payload nothing is written, the stream stays empty
                    // and Deserialize throws, which the catch below reports as a failed read.
                    sw.Write(request?.Payload);
                    sw.Flush();
                    // Rewinds after the flush; without it the serializer would start at the end of
                    // the stream and find no XML.
                    stream.Position = 0;
                    XmlSerializer serializer = new XmlSerializer(typeof(FentevoImportWrapper), "");
                    // Any exception from malformed XML ends the command here, before the lock is
                    // taken or any data is touched.
                    wrapper = serializer.Deserialize(stream) as FentevoImportWrapper;
                }
            }
            catch (Exception ex)
            {
                PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: Failed to read import data request");
                log.LogMessage(Message.Info_202, "Failed to import data: " + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                return;
            }
            // Guards the case where deserialization yields no wrapper object; nothing has been
            // purged yet at this point.
            if (wrapper == null)
            {
                PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: No data in request to import");
                return;
            }
            // Each dictionary maps an id from the import to the id the database assigned on
            // insert. Add throws on a duplicate old id, which fails the stage that fills it.
            // Example: a controller with id 4 in the import inserted as id 17 gives
            // ControllerRemap[4] = 17, and a reader whose Parent is 4 is then stored with Parent
            // 17.
            Dictionary<int, int> PlaceRemap = new Dictionary<int, int>();
            Dictionary<int, int> CommunicationRemap = new Dictionary<int, int>();
            Dictionary<int, int> ControllerRemap = new Dictionary<int, int>();
            Dictionary<int, int> ReaderRemap = new Dictionary<int, int>();
            Dictionary<int, int> Macro2Remap = new Dictionary<int, int>();
            Dictionary<int, int> Timetable2Remap = new Dictionary<int, int>();
            Dictionary<int, int> Interval2Remap = new Dictionary<int, int>();
            Dictionary<int,int> View2Remap = new Dictionary<int, int>();
            Dictionary<int, int> Routine2Remap = new Dictionary<int, int>();
            Dictionary<int, int> SmartDeviceControlRemap = new Dictionary<int, int>();
            // The write lock covers the purge, every import stage and the preparation of send
            // tables; an early return disposes it through the using block, so the lock is released
            // on every path.
            using (Managers.LockManager.Locker.WriteLock())
            {
                PublishProgress(TaskProgressStatus.InProgress, 10, "Smart Hub: Importing data from Mobile to Cloud");
                log.LogMessage(Message.Info_2_2_4, "IN", "", "ProcessCommandAsync");
                // The purge runs in its own transaction and is committed before any import starts,
                // so once it succeeds the old data is gone even if a later import stage fails.
                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        log.LogMessage(Message.Info_2_2_4, "Purge data", "", "ProcessCommandAsync");
                        // Communication lines are removed one by one through the repository rather
                        // than with a bulk table delete.
                        List<Domain.Communication> comms = Application.Repositories.HardwareRepository.GetAllCommunications();

                        foreach (Domain.Communication comm in comms)
                        {
                            Application.Repositories.HardwareRepository.DeleteCommunicationLine(comm.Id);
                        }

                        // Each bulk delete is called with an empty condition and no parameters,
                        // and is paired with ClearAll on the matching FentevoObjectCollection so
                        // that collection does not keep rows from the emptied table.
                        DomainMaps.ControllerMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.Controller>.ClearAll();
                        DomainMaps.ControllerParameterMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.ControllerParameter>.ClearAll();
                        List<Domain.SmartDeviceControl> smartCtrls = Application.Repositories.SmartDeviceControlRepository.GetAll();
                        Application.Repositories.SmartDeviceControlRepository.DeleteMany(smartCtrls, true);
                        List<Domain.SmartDeviceMacro2Id> macro2Ids = Application.Repositories.SmartDeviceMacro2IdRepository.GetAll();
                        Application.Repositories.SmartDeviceMacro2IdRepository.DeleteMany(macro2Ids, true);
                        DomainMaps.SmartControlTimetableMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.Shared.SmartControlTimetable>.ClearAll();
                        List<Domain.Macro2> macro2s = Application.Repositories.Macro2Repository.GetAll();
                        Application.Repositories.Macro2Repository.DeleteMany(macro2s, true);
                        DomainMaps.UserMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.User>.ClearAll();                        
                        DomainMaps.UserCardMap.DeleteAllWhere("",new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.UserCard>.ClearAll();
                        DomainMaps.PlaceMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.Place>.ClearAll();
                        DomainMaps.TimetableIntervalMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.TimetableInterval>.ClearAll();
                        DomainMaps.TimetableMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.Timetable>.ClearAll();
                        DomainMaps.IntervalMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.Interval>.ClearAll();
                        DomainMaps.ViewObjectMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.ViewObject>.ClearAll();
                        DomainMaps.ViewMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.View>.ClearAll();
                        // Trace messages are purged without a matching ClearAll call, unlike the
                        // other tables.
                        DomainMaps.TraceMessageMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMaps.SmartRoutineControlMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.Shared.SmartRoutineControl>.ClearAll();
                        DomainMaps.SmartRoutineMap.DeleteAllWhere("", new List<DbMapParameter>());
                        DomainMapper.FentevoObjectCollection<Fentevo.Domain.Shared.SmartRoutine>.ClearAll();
                        // Records a hardware change inside the purge transaction, so the rollback
                        // below also undoes it if the purge fails.
                        Application.Managers.CodeksConfigManager.UpdateLastDbChangeForHardware();
                        PublishProgress(TaskProgressStatus.InProgress, 20, "Smart Hub: Current Cloud data purged");
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to purge data: " + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: unable to purge Cloud data");
                        // On a purge failure the rollback leaves the current data unchanged, and
                        // the method returns before any import stage runs.
                        dbTransaction.Rollback();
                        return;
                    }
                }

                // Communications come first because controllers look up their new parent through
                // CommunicationRemap.
                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        foreach (Domain.Communication importCommDTO in wrapper.CommunicationsWrapper.listCommunications)
                        {
                            int oldId = importCommDTO.Id;
                            // Parameters are matched to a line by the import's own line id, which
                            // is still the old id here.
                            List<Domain.CommunicationParameter> commParams = wrapper.CommunicationParametersWrapper.listCommunicationParameters.Where(cp => cp.Parent == importCommDTO.Id).ToList();
                            // Only name, type and parameters are passed, so the imported id is not
                            // reused; the id of the returned line is recorded for the controllers.
                            Domain.Communication newComm = Application.Repositories.HardwareRepository.AddCommunicationLine(importCommDTO.Name, importCommDTO.Type, commParams);
                            log.LogMessage(Message.Info_2_2_4, "Added Communication: " + importCommDTO.Id + " " + importCommDTO.Name, "", "ProcessCommandAsync");
                            CommunicationRemap.Add(oldId, newComm.Id);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add communication " + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add communication");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Controllers whose Parent is not a remapped communication line are
                        // skipped without error, and so are all readers under them in the next
                        // stage.
                        foreach (Domain.Controller importContDTO in wrapper.ControllersWrapper.listControllers)
                        {
                            //Add controllers treat controlers/readers/place individually because they will get new ids
                            if (CommunicationRemap.TryGetValue(importContDTO.Parent, out int parent))
                            {
                                int oldId = importContDTO.Id;
                                // Parent is rewritten on the deserialized object itself; Id is
                                // left unchanged, so the parameter filter below still matches on
                                // the old controller id.
                                importContDTO.Parent = parent;
                                List<Domain.ControllerParameter> contParams = wrapper.ControllerParametersWrapper.listControllerParameters.Where(cp => cp.Parent == importContDTO.Id).ToList();
                                int newCtrlId = Application.Repositories.HardwareRepository.AddController(importContDTO, contParams);
                                log.LogMessage(Message.Info_2_2_4, "Added Controller: " + importContDTO.Id + " " + importContDTO.Name, "", "ProcessCommandAsync");
                                ControllerRemap.Add(oldId, newCtrlId);
                            }
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add controller " + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add controller");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        foreach (Domain.Reader newRdr in wrapper.ReadersWrapper.listReader)
                        {
                            // Readers are kept only when their parent controller was imported;
                            // others are dropped silently.
                            if (ControllerRemap.ContainsKey(newRdr.Parent))
                            {
                                int oldId = (newRdr).Id;
                                (newRdr).Id = 0;//No add with reader id
                                newRdr.Parent = ControllerRemap[newRdr.Parent];
                                // Uses oldId because Id was just cleared to 0; filtering on
                                // newRdr.Id would find no parameters.
                                List<Domain.ReaderParameter> rdrParams = wrapper.ReaderParametersWrapper.listReaderParameters.Where(rp => rp.Parent == oldId).ToList();
                                int newReaderId = Application.Repositories.HardwareRepository.AddReader(newRdr, rdrParams);
                                // ReaderRemap is used by the smart control stage to check and
                                // rewrite ReaderId.
                                ReaderRemap.Add(oldId, newReaderId);
                            }
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add reader" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add reader");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        foreach (Domain.Place p in wrapper.PlacesWrapper.listPlaces)//On first place parent could not contain correct ID
                        {
                            int oldId = p.Id;
                            // Places are inserted with their parents still holding import ids,
                            // since a parent may appear later in the list than its child.
                            int newId = Application.Repositories.PlacesRepository.AddPlace(p);
                            PlaceRemap.Add(oldId, newId);
                        }
                        // Second pass over every stored place; after the purge these are only the
                        // places just imported. Example: places 5 (Parent 0) and 6 (Parent 5)
                        // inserted as 40 and 41 give PlaceRemap[5] = 40, so place 41 is updated to
                        // Parent 40 while place 40 keeps Parent 0.
                        List<Domain.Place> places = Application.Repositories.PlacesRepository.All();
                        foreach (Domain.Place p in places)
                        {
                            // A parent of 0 or below, or one not present in the import, is left as
                            // stored.
                            if (p.Parent > 0 && PlaceRemap.TryGetValue(p.Parent, out int parent))
                            {
                                p.Parent = parent;
                                Application.Repositories.PlacesRepository.UpdatePlace(p);
                            }
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add place" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add place");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {

                    try
                    {
                        // Intervals and timetables are inserted before the timetable-interval
                        // links, which need both remaps.
                        foreach (Domain.Interval newInterval in wrapper.IntervalsWrapper.listIntervals)
                        {
                            int oldId = newInterval.Id;
                            int newId = DomainMaps.IntervalMap.Insert(newInterval);
                            Interval2Remap.Add(oldId, newId);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add interval" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add interval");
                        dbTransaction.Rollback();
                        return;
                    }
                }
                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {

                    try
                    {
                        foreach (Domain.Timetable newTimetable in wrapper.TimetablesWrapper.listTimetables)
                        {
                            int oldId = newTimetable.Id;
                            int newId = DomainMaps.TimetableMap.Insert(newTimetable);
                            Timetable2Remap.Add(oldId, newId);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add timetable" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add timetable");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        foreach (Domain.TimetableInterval newTimetableInterval in wrapper.TimetableIntervalsWrapper.listTimetableIntervals)
                        {
                            // Both ids are looked up with the indexer, so a link naming an
                            // interval or timetable missing from the import throws
                            // KeyNotFoundException and rolls back this whole stage.
                            newTimetableInterval.IntervalId = Interval2Remap[newTimetableInterval.IntervalId];
                            newTimetableInterval.TimetableId = Timetable2Remap[newTimetableInterval.TimetableId];
                            // The link's own id is not tracked, as nothing later refers to it.
                            DomainMaps.TimetableIntervalMap.Insert(newTimetableInterval);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add timetable interval" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add timetable interval");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {

                    try
                    {
                        // Macros flagged Deleted are not imported and get no Macro2Remap entry, so
                        // a smart control link to one of them throws in the smart control stage.
                        foreach (Domain.Macro2 macro2 in wrapper.Macro2sWrapper.listMacro2s.Where(m2 => !m2.Deleted))
                        {
                            int oldId = macro2.Id;
                            // Works on a clone with Id 0, leaving the deserialized macro
                            // unchanged; the repository's returned id is recorded.
                            Domain.Macro2 newMacro2 = (Domain.Macro2)macro2.Clone();
                            newMacro2.Id = 0;
                            // Controller ids with no remap entry, such as 0 for an unset
                            // controller, are kept as they are instead of failing.
                            if (ControllerRemap.TryGetValue(newMacro2.ControllerId, out int ControllerId))
                            {
                                newMacro2.ControllerId = ControllerId;
                            }
                            if (ControllerRemap.TryGetValue(newMacro2.ControllerIdB, out int ControllerIdB))
                            {
                                newMacro2.ControllerIdB = ControllerIdB;
                            }
                            int newId = Application.Repositories.Macro2Repository.Add(newMacro2);
                            Macro2Remap.Add(oldId, newId);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add macro2" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add macro2");
                        dbTransaction.Rollback();
                        return;
                    }
                }
                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {

                    try
                    {
                        // A smart control is inserted first without macros, then its macro links,
                        // timetables and IO places are inserted using the new ids from the remap
                        // dictionaries.
                        foreach (Domain.SmartDeviceControl newControl in wrapper.SmartDeviceControlsWrapper.listSmartDeviceControls)
                        {
                            // The condition reads as a known place and either no reader (ReaderId
                            // 0) or a positive ReaderId that was imported, since && binds tighter
                            // than ||. A negative ReaderId or an unknown place goes to the throw
                            // below, failing the whole stage.
                            if (PlaceRemap.TryGetValue(newControl.PlaceId, out int PlaceId) && (newControl.ReaderId == 0 || newControl.ReaderId > 0 && ReaderRemap.ContainsKey(newControl.ReaderId)))
                            {
                                // Saved before Id is reset, because the link lists below are
                                // filtered on the import id.
                                int oldId = newControl.Id;

                                if (ControllerRemap.TryGetValue(newControl.ControllerId, out int ControllerId))
                                {
                                    newControl.ControllerId = ControllerId;
                                }
                                if (ControllerRemap.TryGetValue(newControl.ControllerIdB, out int ControllerIdB))
                                {
                                    newControl.ControllerIdB = ControllerIdB;
                                }
                                // ReaderId 0 means no reader and is stored as is; a positive id
                                // was checked above, so this lookup succeeds.
                                if (newControl.ReaderId > 0)
                                {
                                    newControl.ReaderId = ReaderRemap[newControl.ReaderId];
                                }
                                // Macro2s is emptied before AddBasic and is rebuilt from the links
                                // added below.
                                newControl.Macro2s = new List<Domain.SmartDeviceMacro2Id>();
                                newControl.PlaceId = PlaceId;
                                newControl.Id = 0;

                                int newId = Application.Repositories.SmartDeviceControlRepository.AddBasic(newControl);
                                SmartDeviceControlRemap.Add(oldId, newId);

                                // Macro links, timetables and IO places are selected by the old
                                // control id, as stored in the import.
                                List<Domain.SmartDeviceMacro2Id> Macro2Ids = wrapper.SmartDeviceMacro2IdsWrapper.listSmartDeviceMacro2Ids.Where(m2i => m2i.SmartDeviceControlId == oldId).ToList();
                                foreach (Domain.SmartDeviceMacro2Id sdm2 in Macro2Ids)
                                {
                                    Domain.SmartDeviceMacro2Id newsdm2 = (Domain.SmartDeviceMacro2Id)sdm2.Clone();
                                    newsdm2.SmartDeviceControlId = newControl.Id;
                                    // The new macro id comes from Macro2Remap, and the macro
                                    // object is then read back from the repository under that id.
                                    newsdm2.Macro2Id = Macro2Remap[sdm2.Macro2Id];
                                    newsdm2.Macro = Application.Repositories.Macro2Repository.Get(Macro2Remap[sdm2.Macro2Id]);
                                    Application.Repositories.SmartDeviceMacro2IdRepository.Add(newsdm2);
                                    newControl.Macro2s.Add(newsdm2);
                                }

                                List<Domain.Shared.SmartControlTimetable> smartControlTimetables = wrapper.SmartControlTimetableWrapper.listSmartControlTimetable.Where(sct => sct.SmartDeviceControlId == oldId).ToList();
                                foreach (var smartControlTimetable in smartControlTimetables)
                                {
                                    Domain.Shared.SmartControlTimetable sct = (Domain.Shared.SmartControlTimetable)smartControlTimetable.Clone();
                                    sct.Id = 0;
                                    sct.SmartDeviceControlId = newControl.Id;
                                    // A timetable missing from the import makes this lookup throw
                                    // and rolls back every smart control added in this stage.
                                    sct.TimetableId = Timetable2Remap[smartControlTimetable.TimetableId];
                                    Application.Repositories.SmartControTimetableRepository.Add(sct);
                                }

                                List<Domain.Shared.SmartControlIoPlace> smartControlIoPlaces = wrapper.SmartControlIoPlacesWrapper.listSmartControlIoPlaces.Where(sct => sct.SmartDeviceControlId == oldId).ToList();
                                foreach (var smartControlIoPlace in smartControlIoPlaces)
                                {

                                    Domain.Shared.SmartControlIoPlace sciop = (Domain.Shared.SmartControlIoPlace)smartControlIoPlace.Clone();
                                    sciop.Id = 0;
                                    sciop.SmartDeviceControlId = newControl.Id;
                                    // An IO place must refer to an imported place; the indexer
                                    // throws otherwise.
                                    sciop.PlaceId = PlaceRemap[smartControlIoPlace.PlaceId];
                                    Application.Repositories.SmartControlIoPlaceRepository.Add(sciop);
                                }
                            }
                            else
                            {
                                // One control with an unknown place or reader aborts the whole
                                // stage, so no smart controls are imported.
                                throw new Exception("Reader or place is missing at saving smart control");
                            }
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add smart control" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add smart control");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Users are not remapped and no later stage refers to their ids; their
                        // cards are matched by the user id from the import.
                        foreach (Domain.User u in wrapper.UsersWrapper.listUsers)
                        {
                            List<Domain.UserCard> userCards = new List<Domain.UserCard>();

                            // When the card list is null or empty each user is added with an empty
                            // card list.
                            if (wrapper.UserCardsWrapper.listUserCards != null && wrapper.UserCardsWrapper.listUserCards.Count > 0)
                            {
                                userCards = wrapper.UserCardsWrapper.listUserCards.Where(uc => uc.UserId == u.Id).ToList();
                                foreach (Domain.UserCard card in userCards)
                                {
                                    // Card ids are cleared before the add, as done for readers, so
                                    // the import's ids are not passed on.
                                    card.Id = 0;
                                }
                            }
                            // The two empty lists are passed on each call, so every user is added
                            // with no entries in them.
                            Application.Repositories.UsersRepository.Add(u, new List<int>(), new List<int>(), userCards);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add user" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add user");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Views are inserted before their objects so View2Remap is complete when
                        // the objects are rewritten.
                        foreach (Domain.View view in wrapper.ViewsWrapper.listViews)
                        {
                            int oldId = view.Id;
                            int newId = DomainMaps.ViewMap.Insert(view);
                            View2Remap.Add(oldId, newId);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add layout" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add layout");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        foreach (Domain.ViewObject viewObject in wrapper.ViewObjectsWrapper.listViewObjects)
                        {
                            // Every layout object must belong to an imported view; otherwise the
                            // indexer throws and no layout objects are stored.
                            viewObject.Parent = View2Remap[viewObject.Parent];
                            DomainMaps.ViewObjectMap.Insert(viewObject);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add layout object" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add layout object");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Trace messages are inserted as given, with no id remapping.
                        foreach (Domain.TraceMessage traceMessage in wrapper.TraceMessagesWrapper.listTraceMessages)
                        {
                            DomainMaps.TraceMessageMap.Insert(traceMessage);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add trace message" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add trace message");
                        dbTransaction.Rollback();
                        return;
                    }
                }
                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Routines are inserted before routine controls, which refer to them
                        // through Routine2Remap.
                        foreach (Domain.Shared.SmartRoutine smartRoutine in wrapper.SmartRoutinesWrapper.listSmartRoutines)
                        {
                            int oldId = smartRoutine.Id;
                            int newId = DomainMaps.SmartRoutineMap.Insert(smartRoutine);
                            Routine2Remap.Add(oldId, newId);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add routine" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add routine");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        foreach (Domain.Shared.SmartRoutineControl smartRoutineControl in wrapper.SmartRoutineControlsWrapper.listSmartRoutineControls)
                        {
                            // Null optional links are turned into 0 so the checks below can treat
                            // null and 0 alike. Example: SmartDeviceControlId 9 becomes
                            // SmartDeviceControlRemap[9], while null or 0 is stored as null.
                            int routineIdToExecute = smartRoutineControl.RoutineIdToExecute ?? 0;
                            int smartDeviceControlId = smartRoutineControl.SmartDeviceControlId ?? 0;
                            smartRoutineControl.SmartDeviceControlId = smartDeviceControlId > 0 ? SmartDeviceControlRemap[smartDeviceControlId] : null;
                            smartRoutineControl.RoutineIdToExecute = routineIdToExecute > 0 ? Routine2Remap[routineIdToExecute] : null;
                            // RoutineId is required, so a routine control whose routine is not in
                            // the import throws and rolls back this stage.
                            smartRoutineControl.RoutineId = Routine2Remap[smartRoutineControl.RoutineId];
                            DomainMaps.SmartRoutineControlMap.Insert(smartRoutineControl);
                        }
                        dbTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Info_202, "Failed to add routine control" + ex.Message, "", "ProcessCommandAsync", null, (int)LogType.Error);
                        PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: failed to add routine control");
                        dbTransaction.Rollback();
                        return;
                    }
                }

                // Runs inside the write lock, only after every stage has committed.
                SmartHubSendTables.PrepareDataForSendingTables();
            log.LogMessage(Message.Info_2_2_4, "import done", "", "ProcessCommandAsync");
            }
            // Completed is published after the lock is released and only when no stage returned
            // early.
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Importing from mobile client done");
            await Repositories.HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            // Each imported communication line is initialised under its new id, one at a time and
            // awaited in turn; a line whose insert failed never gets here, because that failure
            // ends the method earlier.
            foreach (var kvp in CommunicationRemap)
            {
                await Managers.HardwareManager.Instance.InitCommunication(kvp.Value);
            }            
            log.LogMessage(Message.Info_2_2_4, "OUT", "", "ProcessCommandAsync");
        }
    }
}
