/*
 * Manages counters over WCF: listing, creating, updating and deleting them, setting their values
 * directly or by place, resetting parking counters, and editing the conditions that fire when a
 * counter changes. The service calls hold the shared LockManager lock while they use the
 * repositories: an upgradable read lock for reads and a write lock for changes. The parking reset
 * takes its lock only after a licence check. Changing calls check admin rights first and report
 * refusal through InsufficientCounterRights, then work through CountersRepository,
 * PlaceCountersRepository and ConditionsRepository, and write trace messages. Passage counters
 * form master/child groups linked through ParentId, and create, delete, value setting and reset
 * all follow that link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using PelmeRia.Controllers;
using PelmeRia;
using Fentevo.Application.Managers;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.Counters
{

    public class CountersService : ServiceBase, ICountersService
    {

        public CountersServiceResponse GetCounters()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new CountersServiceResponse();
                try
                {
                    // Passes with either the CounterManagement or the ODGEntryRequest read right,
                    // although the refusal message names only CounterManagement.
                    List<AdminRight> ars = new List<AdminRight> {
                        new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.CounterManagement.ToString()),
                        new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.ODGEntryRequest.ToString())
                    };
                    if (!checkAdminAnyRights(ars))
                    {
                        InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.CounterManagement.ToString());
                        return response;
                    }
                    response.Counters = CountersRepository.GetAll();
                    SaveTraceMessage(ServiceIds.GetCounters, TraceAction.Select, typeof(Counter), 0, "Got all counters");
                }
                catch (CodeksACLException)
                {
                    // An ACL exception yields an empty list with the status left at its default,
                    // instead of an error.
                    response.Counters = new List<Counter>();
                }
                return response;
            }
        }

        public CountersServiceResponse AddCounter(CountersServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new CountersServiceResponse();
                List<AdminRight> ars = new List<AdminRight> {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.CounterManagement.ToString())
                };
                if (!checkAdminAnyRights(ars))
                {
                    InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.CounterManagement.ToString());
                    return response;
                }
                // Passage counters need an existing place at CounterLocationId, otherwise status
                // -7 is returned. Other counter types skip every check below and are created as
                // sent.
                if (request.Counter.Type == CounterType.Passage)
                {
                    var place = Fentevo.Application.Repositories.PlacesRepository.GetPlace(request.Counter.CounterLocationId);
                    if (place == null)
                    {
                        response.Status = -7;
                        response.Message = "Parking counter location was not found";
                        return response;
                    }
                    if (!request.Counter.IsMaster)
                    {
                        // A non-master passage counter is placed under the first master with the
                        // same location and subtype. For example, a child for location 5 with
                        // subtype Department gets the id of the location-5 Department master as
                        // its ParentId. If no such master exists, status -6 is returned and
                        // nothing is created.
                        Counter masterCounter = CountersRepository.GetAll().FirstOrDefault(ctr => ctr.IsMaster && ctr.CounterLocationId == request.Counter.CounterLocationId && ctr.CounterSubtype == request.Counter.CounterSubtype);
                        if (masterCounter == null)
                        {
                            response.Status = -6;
                            response.Message = "Could not find master counter for location: " + place.Name;
                            return response;
                        }
                        request.Counter.ParentId = masterCounter.Id;
                    }
                }
                CountersRepository.Create(request.Counter);
                // Create fills in the new Id, which is read back here.
                response.Id = request.Counter.Id;
                SaveTraceMessage(ServiceIds.CreateCounter, TraceAction.Insert, typeof(Counter), response.Id);
                return response;
            }
        }

        public CountersServiceResponse DeleteCounter(CountersServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new CountersServiceResponse();
                List<AdminRight> ars = new List<AdminRight> {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.CounterManagement.ToString())
                };
                if (!checkAdminAnyRights(ars))
                {
                    InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.CounterManagement.ToString());
                    return response;
                }
                var cr = CountersRepository.Get(request.CounterId);
                // Deleting a passage master first deletes each of its children, together with
                // their place-counter links and conditions, so no child is left referring to the
                // removed master.
                if (cr.Type == CounterType.Passage && cr.IsMaster)
                {
                    var childCounters = CountersRepository.GetAll().Where(ct => ct.ParentId == cr.Id).ToList();
                    foreach(var cc in childCounters)
                    {
                        PlaceCountersRepository.RemovePlaceCountersAndConditionsByCounterId(cc.Id);
                        CountersRepository.Delete(cc.Id);
                    }
                }
                // The counter's place-counter links and conditions are removed before the counter
                // row itself.
                PlaceCountersRepository.RemovePlaceCountersAndConditionsByCounterId(request.CounterId);
                CountersRepository.Delete(request.CounterId);
                SaveTraceMessage(ServiceIds.DeleteCounter, TraceAction.Delete, typeof(Counter), request.CounterId);
                return response;
            }
        }

        public CountersServiceResponse UpdateCounter(CountersServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new CountersServiceResponse();
                List<AdminRight> ars = new List<AdminRight> {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.CounterManagement.ToString())
                };
                if (!checkAdminAnyRights(ars))
                {
                    InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.CounterManagement.ToString());
                    return response;
                }
                // For a non-master passage counter, the stored ParentId replaces whatever the
                // client sent, so an update cannot move a child to another master. If the stored
                // counter is not found, the ParentId that was sent stands.
                if(request.Counter.Type == CounterType.Passage && !request.Counter.IsMaster)
                {
                    var currentTranslatePassageCounter = CountersRepository.Get(request.Counter.Id);
                    if(currentTranslatePassageCounter != null)
                    {
                        request.Counter.ParentId = currentTranslatePassageCounter.ParentId;
                    }
                }
                CountersRepository.Update(request.Counter);
                // The on-change conditions sent with the request are applied after the counter row
                // is saved.
                PlaceCountersRepository.UpdateCounterOnChangeConditions(request.Counter.Id, request.OnChangeConditions);
                SaveTraceMessage(ServiceIds.UpdateCounter, TraceAction.Update, typeof(Counter), request.Counter.Id);
                return response;
            }
        }

        public CountersServiceResponse SetCountersValue(CountersServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new CountersServiceResponse();

                //check rights
                List<AdminRight> ars = new List<AdminRight> {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.AccessMonitoring.ToString())
                };
                // Requires the Set right on the AccessMonitoring menu; checkAdminAllRights demands
                // every listed right.
                if (!checkAdminAllRights(ars))
                {
                    InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.AccessMonitoring.ToString());
                    return response;
                }
                // A non-blank comment is required, otherwise status -5 is returned. This method
                // only checks the comment and does not store it.
                if (string.IsNullOrWhiteSpace(request.Comment))
                {
                    response.Status = -5;
                    response.Message = "Undefined comment!";
                    return response;
                }

                // Ids that do not resolve to a counter are skipped silently. Values go through
                // SetValue with no range check in this method. Each found counter gets a diff
                // trace showing counter.Value as read after the SetValue call.
                foreach (var c in request.CounterList)
                {
                    var counter = CountersRepository.Get(c.Id);
                    if (counter != null)
                    {
                        CountersRepository.SetValue(counter, c.Value);
                        SaveTraceMessage(ServiceIds.SetCountersValue, TraceAction.Update, typeof(Counter), counter.Id, "Value: " + counter.Value, ServiceTraceTypes.Diffs);
                    }
                }
                // A single summary trace with object id 0 follows the per-counter traces.
                SaveTraceMessage(ServiceIds.SetCountersValue, TraceAction.Update, typeof(Counter), 0);
                return response;
            }
        }

        /// <summary>
        /// Sets one value on every counter linked to the passages of a place or a list of places,
        /// and on the non-unlimited children of any passage masters among them. The checks run in
        /// this order: right on the place, comment, passage ids, right on each passage, existence
        /// and range of each counter, and right on every place linked to those counters. Nothing is
        /// written until all checks pass, so any refusal leaves all counters unchanged.
        /// </summary>
        public CountersServiceResponse SetPlaceCounterValues(CountersServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new CountersServiceResponse();

                // Проверка прав
                List<AdminRight> ars = new List<AdminRight> {
                    new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Set, request.PlaceId.ToString())
                };
                if (!checkAdminAllRights(ars))
                {
                    InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Set, request.PlaceId.ToString());
                    return response;
                }

                if (string.IsNullOrWhiteSpace(request.Comment))
                {
                    response.Status = -5;
                    response.Message = "Undefined comment!";
                    return response;
                }

                // В PlaceIds должны быть проходные или установить в ограничение для всех дочерних проходных
                var passageIds = new HashSet<int>();
                // A positive PlaceId takes precedence and expands to every passage under it;
                // otherwise PlaceIds is filtered down to passage-type places. With neither, the
                // set stays empty and no counters are found, so only the request trace and the
                // reset event are written.
                if (request.PlaceId > 0)
                {
                    passageIds = new HashSet<int>(Fentevo.Application.Repositories.PlacesRepository.GetAllPassageIds(request.PlaceId));
                }
                else if (request.PlaceIds != null && request.PlaceIds.Count > 0)
                {
                    passageIds = new HashSet<int>(Fentevo.Application.Repositories.PlacesRepository.FilterPlacesByType(request.PlaceIds, PlaceTypes.Passage));
                }

                // Проверка прав пользователя
                var allowedPlaceIds = new HashSet<int>(ACL.GetAllowedPlaceIds(AdminRight.ActionsEnum.Set));
                // Every passage the change reaches must be among the admin's Set-allowed places,
                // and the refused ids are listed in the message. For example, passages {4, 9} with
                // only 4 allowed report "[9]".
                HashSet<int> disallowedPlaceIds = new HashSet<int>(passageIds.Except(allowedPlaceIds));
                string[] disallowedPlaceIdsTemp = disallowedPlaceIds.Select(id => id.ToString()).ToArray();
                if (disallowedPlaceIdsTemp.Length > 0)
                {
                    InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Set , disallowedPlaceIdsTemp);
                    return response;
                }

                // Проходные, затрагиваемые установкой счетчика
                List<Counter> counterList = new List<Counter>();
                HashSet<int> counterIds = new HashSet<int>();
                List<PlaceCounter> pcs = PlaceCountersRepository.GetAll();
                // Counters are found through the place-counter links of the passages, and each
                // counter id is taken once even when it is linked to several passages.
                foreach (int counterId in pcs.Where(pc => passageIds.Contains(pc.PlaceId)).Select(pc => pc.CounterId).Distinct())
                {
                    Counter counter = CountersRepository.Get(counterId);
                    if (counter == null)
                    {
                        response.Status = -3;
                        response.Message = "Unknown counter id = " + counterId + "!";
                        return response;
                    }

                    // The requested value must lie within each directly linked counter's
                    // MinValue..MaxValue, bounds included. For example, a 0..50 counter rejects 60
                    // with status -4.
                    if (request.Value < counter.MinValue || request.Value > counter.MaxValue)
                    {
                        response.Status = -4;
                        response.Message = "Counter value " + request.Value + " is out of range for counter " + counter.ToString() + "!";
                        return response;
                    }

                    counterIds.Add(counter.Id);
                    counterList.Add(counter);

                    if(counter.Type == CounterType.Passage && counter.IsMaster)
                    {
                        // Children of a passage master are added too, except those marked
                        // UnlimitedParking. They skip the range check and are not put in
                        // counterIds, so the place check below covers only directly linked
                        // counters.
                        var childPassageCounters = CountersRepository.GetAll().Where(c => c.ParentId == counter.Id && c.UnlimitedParking != true).ToList();
                        if (childPassageCounters != null && childPassageCounters.Count > 0)
                        {
                            foreach(var pc in childPassageCounters)
                            {
                                if (!counterList.Contains(pc))
                                {
                                    counterList.Add(pc);
                                }
                            }
                        }
                    }
                }

                // doesn't have rights fo this counterId
                string[] disallowedPlaceIdsByCounterTmp = pcs.Where(pc => counterIds.Contains(pc.CounterId) && !allowedPlaceIds.Contains(pc.PlaceId)).Select(pc => pc.PlaceId.ToString()).Distinct().ToArray();
                // A counter may also be linked to places outside the request. The admin must hold
                // the Set right on every place linked to any directly found counter, not only on
                // the requested passages.
                if (disallowedPlaceIdsByCounterTmp.Length > 0)
                {
                    InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Set, disallowedPlaceIdsByCounterTmp);
                    return response;
                }

                // The request-level trace is written before any counter changes.
                SaveTraceMessage(ServiceIds.SetPlaceCounterValues, TraceAction.Update, typeof(Counter), 0, "Value: " + request.Value);
                foreach (Counter counter in counterList)
                {
                    var oldVal = counter.Value;
                    var newVal = request.Value;
                    // Passage counters treat 0 as "fill to MaxValue" and clamp other values into
                    // range: with Min 0 and Max 20, 0 becomes 20, 30 becomes 20 and -3 becomes 0.
                    // This clamping is what limits the children, which skipped the range check.
                    // Other counter types take the value as sent.
                    if(counter.Type == CounterType.Passage)
                    {
                        if(newVal == 0)
                        {
                            newVal = counter.MaxValue;
                        }
                        else if(newVal > counter.MaxValue)
                        {
                            newVal = counter.MaxValue;
                        }
                        else if (newVal < counter.MinValue)
                        {
                            newVal = counter.MinValue;
                        }
                    }
                    counter.Value = newVal;
                    CountersRepository.Update(counter);
                    // On-change actions are evaluated from the value before and after the change,
                    // which is why oldVal is captured before the assignment.
                    CountersRepository.CheckAndTriggerCounterOnChangeActions(counter, oldVal, newVal);
                    SaveTraceMessage(ServiceIds.SetPlaceCounterValues, TraceAction.Update, typeof(Counter), counter.Id, "Value: " + counter.Value, ServiceTraceTypes.Diffs);
                }
                // A single reset event records the comment for the whole request, after all
                // counters have been updated.
                AddCounterResetEvent(request.Comment);

                return response;
            }
        }

        /// <summary>
        /// Logs the manual counter change as a hardware event under the System user, marked
        /// confirmed by the current admin, with the comment as notes and the caller's IP address.
        /// It reads OperationContext.Current, so it only works inside a WCF call. The event time is
        /// rounded to seconds, and its UTC offset and DST delta come from the configured default
        /// time zone. The Original* fields copy the values just set or left at their defaults, so
        /// they match the current ones.
        /// </summary>
        private void AddCounterResetEvent(string comment)
        {
            HardwareEvent pe = new HardwareEvent();
            OperationContext context = OperationContext.Current;
            MessageProperties messageProperties = context.IncomingMessageProperties;
            RemoteEndpointMessageProperty endpointProperty = messageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;

            pe.Username = "System";
            pe.UserToken = "0";
            pe.UserTokenProtected = pe.UserToken;
            pe.UserTokenType = UserIDType.None;
            pe.EventId = 109;
            pe.EventTime = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);
            pe.EventSource = EventSource.Manual;
            pe.HasTZOffset = true;
            pe.UTCOffset = PelmeRia.FentevoEvent.GetUTCOffset(CodeksConfigManager.DefaultTimeZone, pe.EventTime);
            pe.DSTDelta = PelmeRia.FentevoEvent.GetDSTDelta(CodeksConfigManager.DefaultTimeZone, pe.EventTime);
			pe.PlaceName = pe.EventSource.ToString(); // Место события в <EventSource (PlaceName)>
            pe.IPAddress = endpointProperty.Address;
            pe.RequireConfirmation = true;
            pe.Confirmed = true;
            pe.ConfirmedByAdminId = sessionData.Admin.Id;
            pe.Notes = comment;
            pe.OriginalButton = pe.Button;
            pe.OriginalEventId = pe.EventId;
            pe.OriginalEventTime = pe.EventTime;
            pe.OriginalUserToken = pe.UserToken;
            pe.OriginalControllerId = pe.ControllerId;
            pe.OriginalReader = pe.Reader;
            HardwareManager.Instance.AddHardwareEvent(pe);
        }

        public CountersServiceResponse ResetParkingCounters(CountersServiceRequest request)
        {
            CountersServiceResponse response = new CountersServiceResponse();
            // Without the licence, the reset is refused with status -1 and a message key marked
            // untranslated, and no lock is taken.
            if (CodeksConfigManager.haveLicense(7, 12) /* parking: location counters */)
            {
                using (LockManager.Locker.WriteLock())
                {
                    DateTime currentTime = DateTime.Now;
                    // The presence window runs from midnight two days back to one hour ahead.
                    // Called at 10:30 on day D, resetDate is day D-2 at 00:00 and resetFrom is day
                    // D at 11:30.
                    DateTime resetDate = currentTime.AddDays(-2).Date;
                    DateTime resetFrom = currentTime.AddHours(1);
                    List<Counter> counters = CountersRepository.GetAll();
                    // Only children of passage masters are reset; the masters' own values are left
                    // untouched.
                    List<Counter> masterCounters = counters.Where(mc => mc.Type == CounterType.Passage && mc.IsMaster == true).ToList();
                    foreach (var master in masterCounters)
                    {
                        List<Counter> childs = counters.Where(ac => ac.ParentId == master.Id).ToList();
                        foreach (var count in childs)
                        {
                            switch (count.CounterSubtype)
                            {
                                case ParkingCounterType.Department:
                                    Place place = PlacesRepository.GetPlace(count.CounterLocationId);
                                    if (place == null)
                                    {
                                        // A department child whose location cannot be found is
                                        // skipped; continue here moves on to the next child.
                                        continue;
                                    }

                                    List<int> pids = new List<int> { place.Id };
                                    List<int> dids = new List<int> { count.ObjectId };

                                    int usersCount = UsersRepository.GetPresentUsers(resetDate, resetFrom, pids, dids).Count();

                                    // A department child is set to its capacity minus the users of
                                    // that department present at that place during the window. For
                                    // example, MaxValue 40 with 12 present gives 28. There is no
                                    // floor, so more present users than capacity give a negative
                                    // value.
                                    count.Value = count.MaxValue - usersCount;
                                    CountersRepository.Update(count);
                                    SaveTraceMessage(ServiceIds.ResetParkingCounters, TraceAction.Update, typeof(Department), count.ObjectId, "Reset departments parking counters", ServiceTraceTypes.Diffs);
                                    break;
                                default:
                                    // Every other subtype is refilled to MaxValue. Only
                                    // visitor-log and user-list children get a per-object trace.
                                    count.Value = count.MaxValue;
                                    CountersRepository.Update(count);
                                    if (count.CounterSubtype == ParkingCounterType.VisitorLog)
                                    {
                                        SaveTraceMessage(ServiceIds.ResetParkingCounters, TraceAction.Update, typeof(AccessesCollection), count.ObjectId, "Reset parking counters", ServiceTraceTypes.Diffs);
                                    }
                                    else if (count.CounterSubtype == ParkingCounterType.UserList)
                                    {
                                        SaveTraceMessage(ServiceIds.ResetParkingCounters, TraceAction.Update, typeof(Domain.UserList), count.ObjectId, "Reset parking counters", ServiceTraceTypes.Diffs);
                                    }
                                    break;
                            }
                        }
                    }
                    SaveTraceMessage(ServiceIds.ResetParkingCounters, TraceAction.Update, typeof(Counter), 0, "Reset parking counters");
                }
            }
            else
            {
                response.Status = -1;
                response.Translated = false;
                response.Message = "csm_you_do_not_have_license_for_this_product";
            }
            return response;
        }

        public CountersServiceResponse GetLocationCounters()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new CountersServiceResponse();

                response.PlaceCounters = PlaceCountersRepository.GetAll();
                SaveTraceMessage(ServiceIds.GetLocationCounters, TraceAction.Select, typeof(PlaceCounter), 0, "Get all location counters");
                return response;
            }
        }

        public CountersServiceResponse GetCounterOnChangeConditions(CountersServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new CountersServiceResponse();
                response.CounterOnChangeConditions = PlaceCountersRepository.GetCountersOnChangeConditionsForLocation(request.CounterId);
                SaveTraceMessage(ServiceIds.GetCounterOnChangeConditions, TraceAction.Select, typeof(Counter), request.CounterId, "Get on change conditions");
                return response;
            }
        }

        public CountersServiceResponse GetCounterChangeConditionActions(CountersServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new CountersServiceResponse();
                response.ConditionActions = PlaceCountersRepository.GetConditionActionsForOnChangeActionId(request.CounterOnChangeConditionId);
                SaveTraceMessage(ServiceIds.GetCounterChangeConditionActions, TraceAction.Select, typeof(CounterOnChangeCondition), request.CounterOnChangeConditionId, "Get on change condition actions");
                return response;
            }
        }

        public CountersServiceResponse AddUpdateCounterOnChangeCondition(CountersServiceRequest request)
        {
            CountersServiceResponse response = new CountersServiceResponse();
            using (LockManager.Locker.WriteLock())
            {
                // A missing on-change condition gives status -2 before anything is written.
                if (request.CounterOnChangeCondition == null)
                {
                    response.Status = -2;
                    response.Message = "Counter on change confition undefined";
                    return response;
                }
                // An Id of 0 means a new on-change condition. A CounterId of 0 additionally
                // creates request.Counter first, which requires the CounterManagement create
                // right. The condition is then linked to the new counter's Id, which is also
                // returned.
                if (request.CounterOnChangeCondition.Id == 0)
                {
                    if(request.CounterOnChangeCondition.CounterId == 0)
                    {
                        List<AdminRight> ars = new List<AdminRight> {
                            new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.CounterManagement.ToString())
                        };
                        if (!checkAdminAnyRights(ars))
                        {
                            InsufficientCounterRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.CounterManagement.ToString());
                            return response;
                        }
                        CountersRepository.Create(request.Counter);
                        response.Id = request.Counter.Id;
                        request.CounterOnChangeCondition.CounterId = response.Id;
                    }
                    CounterOnChangeCondition newOnChangeCondition = new CounterOnChangeCondition
                    {
                        CounterId = request.CounterOnChangeCondition.CounterId,
                        ConditionId = request.CounterOnChangeCondition.ConditionId,
                        Name = request.CounterOnChangeCondition.Name
                    };
                    // The on-change condition is saved once with the incoming ConditionId. It is
                    // saved again below with the Id of the condition created from
                    // request.Conditions[0], which must hold at least one item.
                    PlaceCountersRepository.AddSaveCounterOnChangeCondition(newOnChangeCondition);
                    Condition condition = request.Conditions[0];
                    if(request.ConditionActions != null)
                    {
                        // The generated name is applied only when actions are supplied; otherwise
                        // the condition keeps the name it arrived with.
                        condition.Name = newOnChangeCondition.Name + " Condition";
                    }                   
                    ConditionsRepository.Create(condition);
                    ConditionsRepository.UpdateConditionActions(condition, request.ConditionActions);
                    newOnChangeCondition.ConditionId = condition.Id;
                    PlaceCountersRepository.AddSaveCounterOnChangeCondition(newOnChangeCondition);
                }
                else
                {
                    // The stored record is reloaded by Id, and only its name is taken from the
                    // request. Its condition is reloaded too and receives that name plus the
                    // value, operand and change-type fields of request.Conditions[0]. Its actions
                    // are then updated from request.ConditionActions.
                    CounterOnChangeCondition onChangeCondition = PlaceCountersRepository.GetCounterOnChangeConditionById(request.CounterOnChangeCondition.Id);
                    onChangeCondition.Name = request.CounterOnChangeCondition.Name;
                    PlaceCountersRepository.AddSaveCounterOnChangeCondition(onChangeCondition);
                    Condition condition = ConditionsRepository.Get(onChangeCondition.ConditionId);
                    condition.Name = onChangeCondition.Name + " Condition";
                    condition.NewValue = request.Conditions[0].NewValue;
                    condition.OldValue = request.Conditions[0].OldValue;
                    condition.NewValueOperand = request.Conditions[0].NewValueOperand;
                    condition.OldValueOperand = request.Conditions[0].OldValueOperand;
                    condition.CounterChangeType = request.Conditions[0].CounterChangeType;
                    ConditionsRepository.Update(condition);
                    ConditionsRepository.UpdateConditionActions(condition, request.ConditionActions);
                }
                // The trace is keyed by the counter id, which for a counter created above is the
                // id assigned there.
                SaveTraceMessage(ServiceIds.AddUpdateCounterOnChangeCondition, TraceAction.Update, typeof(CounterOnChangeCondition), request.CounterOnChangeCondition.CounterId);
                return response;
            }
        }

        public CountersServiceResponse GetPlaceCounterConditions(CountersServiceRequest request)
        {
            CountersServiceResponse response = new CountersServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                response.Conditions = PlaceCountersRepository.GetPlaceCounterConditions(request.PlaceCounterId);
                SaveTraceMessage(ServiceIds.GetPlaceCounterConditions, TraceAction.Select, typeof(Condition),request.PlaceCounterId);
                return response;
            }
        }

        public CountersServiceResponse SavePlaceCounterConditions(CountersServiceRequest request)
        {
            CountersServiceResponse response = new CountersServiceResponse();
            using (LockManager.Locker.WriteLock())
            {
                // A PlaceCounterId of 0 is rejected with status -8 before any save.
                if (request.PlaceCounterId == 0)
                {
                    response.Status = -8;
                    response.Message = "Cannot save condition for PlaceCounter Id: " + request.PlaceCounterId;
                    return response;
                }
                PlaceCountersRepository.SavePlaceCounterConditions(request.PlaceCounterId, request.Conditions);
                SaveTraceMessage(ServiceIds.SavePlaceCounterConditions, TraceAction.Update, typeof(Condition), request.PlaceCounterId);
                return response;
            }
        }

        /// <summary>
        /// Sets status -1 and a message that lists the ids comma-separated. For example, Set on
        /// Place with ids "3" and "7" gives "... right Set on object Place [3, 7]". The params
        /// array lets callers pass either a single id or the arrays of refused place ids.
        /// </summary>
        public void InsufficientCounterRights(ref CountersServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, params string[] ids)
        {
            r.Status = -1;
            string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + string.Join(", ", ids) + "]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
