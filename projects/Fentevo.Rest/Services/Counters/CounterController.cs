/*
 * Exposes HTTP POST endpoints that read and change counters, the links between places and
 * counters, and the on-change conditions and actions tied to them, all through static
 * repositories. Every handler builds a CountersServiceResponse and reports a failure by setting a
 * negative Status and a Message and returning early, so on success those fields keep the values
 * the response was created with. Reads take the shared LockManager upgradable read lock and writes
 * take its write lock, each held by a using declaration until the method returns. Parking counters
 * form master and child pairs through ParentId, so adding, deleting, updating, setting and
 * resetting them keep the master's value and the child links in step. Most writes end with a
 * SaveTraceMessage call that records the service id, the action and the object id.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Fentevo.Domain.AdminRight;
using System.Net;
using static Fentevo.Domain.Counter;
using System.Diagnostics.Metrics;
using Fentevo.Rest.Controllers;
using System.Runtime.Intrinsics.Arm;

namespace Fentevo.Rest.Services.Counters
{
    [ApiController]
    public class CounterController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Hands the controller type and the context accessor to the base class; this controller
        /// keeps no state of its own.
        /// </summary>
        public CounterController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(CounterController), httpContextAccessor)
        {
        }

        [HttpPost]
        [Route("/access/counters/all")]
        public CountersServiceResponse GetCounters()
        {
            // The read lock stays held through the rights check, the repository read and the
            // trace, and is released when the method returns.
            using var lockRead = LockManager.Locker.UpgradableReadLock();
			CountersServiceResponse response = new CountersServiceResponse();
			try
			{
				// Two read rights, one for the counter-management menu and one for the
				// on-change-conditions menu, go to checkAdminAnyRights together; on refusal the
				// message names only the counter-management menu.
				List<AdminRight> rights = new List<AdminRight>();
				rights.Add(new AdminRight(ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_READ, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString()));
				rights.Add(new AdminRight(ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_READ, MenuActions.MENU_USERLISTS_MANAGEMENT_ONCHANGE_CONDITIONS.ToString()));
				if (!checkAdminAnyRights(rights))
				{
					InsufficientCounterRights(ref response, ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_READ, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString());
					return response;
				}

				response.Counters = CountersRepository.GetAll();

				SaveTraceMessage(ServiceIds.SRCID_CNT_GET_COUNTERS, TraceAction.TA_READ, typeof(Counter),
						0, "Got all counters");
			}
			catch (CodeksACLException ex)
			{
				// A CodeksACLException raised inside the try gives an empty counter list with the
				// response's default status rather than an error status.
				response.Counters = new List<Counter> { };
			}

            return response;
		}

		[HttpPost]
		[Route("/access/counters/add")]
		public CountersServiceResponse AddCounter(CountersServiceRequest request)
		{
            // The write lock is taken before the rights check, so even a refused request waits for
            // other writers to finish.
            using var lockWrite = LockManager.Locker.WriteLock();

			CountersServiceResponse response = new CountersServiceResponse();
			List<AdminRight> rights = new List<AdminRight>();
			rights.Add(new AdminRight(ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_CREATE, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString()));
			if (!checkAdminAnyRights(rights))
			{
				InsufficientCounterRights(ref response, ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_CREATE, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString());
				return response;
			}

			// Only parking counters are checked against a place and a master; other counter types
			// go straight to Create.
			if (request.Counter.Type == CounterType.CT_PARKING_COUNTER)
			{
				Place place = PlacesRepository.GetPlace(request.Counter.CounterLocationId);
				if (place == null)
				{
					// Status -7 means the parking counter's CounterLocationId does not resolve to
					// a place, and nothing is written.
					response.Status = -7;
					response.Message = $"Parking counter location was not found";
					return response;
				}
				// A child parking counter links to the first master with the same location and the
				// same CounterSubtype, so a child at location 5 with a department subtype can only
				// attach to a department master at location 5.
				if (!request.Counter.IsMaster)
				{
					// Child counter must have parent (master).
					Counter master = CountersRepository.GetAll().FirstOrDefault(ctr => ctr.IsMaster
                                                                                       && ctr.CounterLocationId == request.Counter.CounterLocationId
                                                                                       && ctr.CounterSubtype == request.Counter.CounterSubtype);
					if (master == null)
					{
						// Status -6 also returns before any write; the message uses the name of
						// the place found by the earlier lookup.
						response.Status = -6;
						response.Message = $"Could not find master counter for location: {place.Name}";
						return response;
					}

					// Any ParentId the client sent is overwritten with the Id of the master that
					// was found.
					request.Counter.ParentId = master.Id;
				}
			}
			CountersRepository.Create(request.Counter);
			// The Id is read back from the request object after Create, so the response carries
			// whatever Id that object holds once Create returns.
			response.Id = request.Counter.Id;

			SaveTraceMessage(ServiceIds.SRCID_CNT_ADD_COUNTER, TraceAction.TA_ADD, typeof(Counter),
					response.Id);
			return response;
		}

		[HttpPost]
		[Route("/access/counters/delete")]
		public CountersServiceResponse DeleteCounter(CountersServiceRequest request)
		{
            using var lockWrite = LockManager.Locker.WriteLock();

			CountersServiceResponse response = new CountersServiceResponse();
			List<AdminRight> rights = new List<AdminRight>();
			rights.Add(new AdminRight(ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_DELETE, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString()));
			if (!checkAdminAnyRights(rights))
			{
				InsufficientCounterRights(ref response, ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_DELETE, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString());
				return response;
			}
			// The lookup only decides whether children must go as well; if no counter is found,
			// the removal calls below still run with the requested id.
			Counter ctr = CountersRepository.Get(request.CounterId);
			if (ctr != null && ctr.Type == CounterType.CT_PARKING_COUNTER && ctr.IsMaster) 
			{
				// Children are found by ParentId across all counters, and each child's place links
				// and conditions are removed before the child itself, the same order the requested
				// counter follows below.
				List<Counter> childCounters = CountersRepository.GetAll().Where(ct => ct.ParentId == ctr.Id).ToList();
				foreach (Counter child in childCounters)
				{
					// remove child place counters
					PlaceCountersRepository.RemovePlaceCountersAndConditionsByCounterId(child.Id);
					// remove child counters
					CountersRepository.Delete(child.Id);
				}
			}
			// remove place counters and conditions connected to counter
			PlaceCountersRepository.RemovePlaceCountersAndConditionsByCounterId(request.CounterId);
			// remove master / unchanged counter
			CountersRepository.Delete(request.CounterId);

            SaveTraceMessage(ServiceIds.SRCID_CNT_DELETE_COUNTER, TraceAction.TA_DELETE, typeof(Counter),
                    request.CounterId);

            return response;
		}

		[HttpPost]
		[Route("/access/counters/update")]
		public CountersServiceResponse UpdateCounter(CountersServiceRequest request)
		{
            using var lockWrite = LockManager.Locker.WriteLock();
			CountersServiceResponse response = new CountersServiceResponse();
			List<AdminRight> rights = new List<AdminRight>();
			rights.Add(new AdminRight(ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_WRITE, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString()));
			if (!checkAdminAnyRights(rights))
			{
				InsufficientCounterRights(ref response, ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_WRITE, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString());
				return response;
			}

			// Masters and non-parking counters are written as sent; only a child parking counter
			// passes its change on to its master.
			if (request.Counter.Type == CounterType.CT_PARKING_COUNTER 
                && !request.Counter.IsMaster)
			{
				// If the stored counter is not found, the update goes ahead with the ParentId the
				// client sent and no master is adjusted.
				Counter preChangeCounter = CountersRepository.Get(request.Counter.Id);
				if (preChangeCounter != null)
				{
					// copy parentId from changed counter (excluded from update)
					request.Counter.ParentId = preChangeCounter.ParentId;

					// update marster accordingly to change (add value difference of old and new value)
					Counter master = CountersRepository.Get(preChangeCounter.ParentId);
					if (master != null)
					{
						// The master moves by the child's change and is clamped to its own range:
						// with a master at 10 and a range of 0 to 20, a child going from 3 to 5
						// gives 12, while a child going from 3 to 15 gives 22, clamped to 20.
						master.Value = Math.Clamp(
							master.Value + (request.Counter.Value - preChangeCounter.Value), 
							master.MinValue, 
							master.MaxValue);
						CountersRepository.Update(master);
						SaveTraceMessage(ServiceIds.SRCID_CNT_UPDATE_COUNTER, TraceAction.TA_WRITE, typeof(Counter),
								master.Id, $"Value: {master.Value}", ServiceTraceTypes.SRTTTA);
					}
					else
					{
						// A ParentId that does not resolve is only logged; the child update below
						// still takes place.
						log.LogMessage(Message.LSD_ERROR,
								 $"Counter with id {preChangeCounter.Id} has unknown parent with id {preChangeCounter.ParentId}",
								 "",
								 nameof(UpdateCounter));
					}
				}
			}
			// The master is written first and then the child, after which
			// UpdateCounterOnChangeConditions receives the request's OnChangeConditions for this
			// counter.
			CountersRepository.Update(request.Counter);
			PlaceCountersRepository.UpdateCounterOnChangeConditions(request.Counter.Id, request.OnChangeConditions);

            SaveTraceMessage(ServiceIds.SRCID_CNT_UPDATE_COUNTER, TraceAction.TA_WRITE, typeof(Counter),
                    request.Counter.Id);

            return response;
		}


		[HttpPost]
		[Route("/CounterService/SetCountersValue")]
		public CountersServiceResponse SetCountersValue(CountersServiceRequest request)
		{
            using var lockWrite = LockManager.Locker.WriteLock();
			CountersServiceResponse response = new CountersServiceResponse();
			List<AdminRight> rights = new List<AdminRight>();
			// Unlike the counter-management endpoints, this one requires the manual
			// time-attendance menu right and checks it through checkAdminAllRights.
			rights.Add(new AdminRight(ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_MODIFY, MenuActions.MENU_TIMEATTENDANCE_MANUAL_ADD.ToString()));
			if (!checkAdminAllRights(rights))
			{
				InsufficientCounterRights(ref response, ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_MODIFY, MenuActions.MENU_TIMEATTENDANCE_MANUAL_ADD.ToString());
				return response;
			}
			// Status -5 means the comment is blank, and no counter has been touched yet.
			if (String.IsNullOrWhiteSpace(request.Comment))
			{
				response.Status = -5;
				response.Message = $"Undefined comment!";
				return response;
			}

			// Entries whose Id is not stored are skipped without an error or a trace.
			foreach (Counter counter in request.CounterList)
			{
				Counter existingCounter = CountersRepository.Get(counter.Id);
				if (existingCounter != null)
				{
					// changeDifference captures the value from before SetValue; the parent is
					// later shifted by the value SetValue returns minus this one.
					int changeDifference = existingCounter.Value;
					int newCounterValue = CountersRepository.SetValue(existingCounter, counter.Value);

					SaveTraceMessage(ServiceIds.SRCID_CNT_SET_COUNTERS_VALUE, TraceAction.TA_WRITE, typeof(Counter),
							existingCounter.Id, $"Value: {existingCounter.Value}", ServiceTraceTypes.SRTTTA);

					Counter parentCounter = CountersRepository.Get(existingCounter.ParentId);
					if (parentCounter != null)
					{
						// check if parent is included in this inital list, If not change parent value 
						if (!request.CounterList.Contains(parentCounter))
						{
							// Example: a child set from 4 to 7 whose parent is at 10 with a range
							// of 0 to 20 moves the parent to 13; a shift past either bound stops
							// at that bound.
							CountersRepository.SetValue(parentCounter, Math.Clamp(parentCounter.Value + (newCounterValue - changeDifference), parentCounter.MinValue, parentCounter.MaxValue));
							SaveTraceMessage(ServiceIds.SRCID_CNT_SET_COUNTERS_VALUE, TraceAction.TA_WRITE, typeof(Counter),
									parentCounter.Id, $"Value: {parentCounter.Value}", ServiceTraceTypes.SRTTTA);
						}
					}
					else
					{
						// When no counter is found for the ParentId, an error is logged and the
						// loop moves on to the next entry.
						log.LogMessage(Message.LSD_ERROR,
								 $"Counter with id {existingCounter.Id} has unknown parent with id {existingCounter.ParentId}",
								 "",
								 nameof(SetCountersValue));
					}
				}
			}
			// A final trace with object id 0 marks the batch as a whole, after the per-counter
			// traces.
			SaveTraceMessage(ServiceIds.SRCID_CNT_SET_COUNTERS_VALUE, TraceAction.TA_WRITE, typeof(Counter), 0);
            return response;
		}

		[HttpPost]
		[Route("/CounterService/SetPlaceCounterValues")]
		public CountersServiceResponse SetPlaceCounterValues(CountersServiceRequest request)
		{
            using var lockWrite = LockManager.Locker.WriteLock();
			CountersServiceResponse response = new CountersServiceResponse();

			// --- ACL place-level check ---
			List<AdminRight> rights = new List<AdminRight>();
			// The first check is on request.PlaceId itself and runs before the comment is
			// validated or any passages are resolved.
			rights.Add(new AdminRight(ObjectTypeEnum.OT_PLACE, ActionsEnum.ACT_MODIFY, request.PlaceId.ToString()));
			if (!checkAdminAllRights(rights))
			{
				InsufficientCounterRights(ref response, ObjectTypeEnum.OT_PLACE, ActionsEnum.ACT_MODIFY, request.PlaceId.ToString());
				return response;
			}

			if (String.IsNullOrWhiteSpace(request.Comment))
			{
				response.Status = -5;
				response.Message = $"Undefined comment!";
				return response;
			}

			// --- ACL check on individual place level ---
			// Determine which place ids the user wants to change
			HashSet<int> passageIds = new HashSet<int>();
			// A positive PlaceId takes precedence over PlaceIds; if neither is given, the passage
			// set stays empty, so no counter changes but a reset event is still logged at the end.
			if (request.PlaceId > 0)
			{
				// Single place — passages check
				List<int> passages = PlacesRepository.GetAllPassageIds(request.PlaceId);
				passageIds = new HashSet<int>(passages);
			}
			else if (request.PlaceIds != null && request.PlaceIds.Count > 0)
			{
				// Batch mode (all places) — filter out non-passage places so only passages remain
				passageIds = new HashSet<int>(PlacesRepository.FilterPlacesByType(request.PlaceIds, PlaceTypes.PT_PASSAGE));
			}


			// Check if the user has ACT_MODIFY on every individual place
			HashSet<int> allowedPlaceIds = new HashSet<int>(ACL.GetAllowedPlaceIds(ActionsEnum.ACT_MODIFY));
			// Every passage outside the allowed set is listed, so one refusal names all of them:
			// passages {3, 4, 8} with allowed {3, 8} report "4".
			string[] unauthorizedPlaceIds = passageIds.Except(allowedPlaceIds).Select(id => id.ToString()).ToArray();
			if (unauthorizedPlaceIds.Length > 0)
			{
				InsufficientCounterRights(ref response, ObjectTypeEnum.OT_PLACE, ActionsEnum.ACT_MODIFY, unauthorizedPlaceIds);
				return response;
			}

			// Collect counter ids that belong to the passage ids
			List<Counter> counters = new List<Counter>();
			HashSet<int> counterIds = new HashSet<int>();
			// The full place-counter list is loaded once and reused for the second rights check
			// after the loop.
			List<PlaceCounter> placeCounters = PlaceCountersRepository.GetAll();
			// Distinct keeps a counter shared by several passages from being checked and collected
			// twice.
			foreach (int counterId in placeCounters.Where(pc => passageIds.Contains(pc.PlaceId)).Select(pc => pc.CounterId).Distinct())
			{
				Counter c = CountersRepository.Get(counterId);
				if (c == null)
				{
					// Status -3 and -4 return before anything is written, because all writes
					// happen in the loop after every counter has been checked, so a request is
					// applied completely or not at all.
					response.Status = -3;
					response.Message = $"Unknown counter id = {counterId}!";
					return response;
				}

				// Only counters linked directly to the passages are checked against the requested
				// value; children pulled in through a master below are not, and are fitted to
				// their own range later.
				if (request.Value < c.MinValue || request.Value > c.MaxValue)
				{
					response.Status = -4;
					response.Message = $"Counter value {request.Value} is out of range for counter {c}!";
					return response;
				}
				// counterIds holds only the directly linked counters and drives the second rights
				// check, while counters also gathers the children and is the list that gets
				// written.
				counterIds.Add(c.Id);
				counters.Add(c);


				// This counter is the link between parking counter subtype and location master counter
				// This disables the change of subcounters previously set on masters
				if (c.Type == CounterType.CT_PARKING_COUNTER
					&& c.IsMaster)
				{
					// Children marked UnlimitedParking are left out, so setting a master leaves
					// them unchanged.
					List<Counter> childCounters = CountersRepository.GetAll().Where(cc =>
																					cc.ParentId == c.Id
																					&& !cc.UnlimitedParking).ToList();
					if (childCounters != null && childCounters.Count > 0)
					{
						foreach (Counter childCounter in childCounters)
						{
							// The Contains check keeps a child that was already collected as a
							// directly linked counter from being added a second time.
							if (!counters.Contains(childCounter))
							{
								counters.Add(childCounter);
							}
						}

					}
				}
			}

			// Check if user has rights for on every place - counterLocation (for the counters to be modified)
			string[] unauthorizedCounterLocationIds = placeCounters
				.Where(pc => counterIds.Contains(pc.CounterId) && !allowedPlaceIds.Contains(pc.PlaceId))
				.Select(pc => pc.PlaceId.ToString()).Distinct().ToArray();
			// This second check covers every place linked to the collected counters, not just the
			// passages, so a counter that is also linked to a place the admin cannot modify blocks
			// the whole request.
			if (unauthorizedCounterLocationIds.Length > 0)
			{
				InsufficientCounterRights(ref response, ObjectTypeEnum.OT_PLACE, ActionsEnum.ACT_MODIFY, unauthorizedCounterLocationIds);
				return response;
			}

			// This trace with object id 0 is written once, before the loop, and records the
			// requested value for the batch.
			SaveTraceMessage(ServiceIds.SRCID_CNT_UPDATE_LOCATION_COUNTER, TraceAction.TA_WRITE, typeof(Counter),
					0, $"Value: {request.Value}");
			// Update counter values
			foreach (Counter counter in counters)
			{
				// oldValue is kept so the on-change check below can compare the value before and
				// after this write.
				int oldValue = counter.Value;
				int newValue = request.Value;
				// if the new value is outside of max min boundaries then default to either 0 or max counter.MaxValue
				if (counter.Type == CounterType.CT_PARKING_COUNTER)
				{
					// For parking counters 0 means refill, so it becomes MaxValue, and other
					// values are clamped: with a range of 0 to 50, a request of 0 gives 50 and a
					// request of 70 gives 50. Non-parking counters take the requested value as
					// sent.
					if (newValue == 0)
					{
						newValue = counter.MaxValue;
					}
					else if (newValue > counter.MaxValue)
					{
						newValue = counter.MaxValue;
					}
					else if (newValue < counter.MinValue)
					{
						newValue = counter.MinValue;
					}
				}

				counter.Value = newValue;
				CountersRepository.Update(counter);

				// When a counter value changes, automatically evaluate all OnChange conditions
				// linked to this counter via the place⇔counter mapping, and trigger matching actions
				CountersRepository.CheckAndTriggerCounterOnChangeActions(counter, oldValue, newValue);
				SaveTraceMessage(ServiceIds.SRCID_CNT_UPDATE_LOCATION_COUNTER, TraceAction.TA_WRITE, typeof(Counter),
						counter.Id, $"Value: {counter.Value}", ServiceTraceTypes.SRTTTA);
			}
			// generate event log entry
			AddCounterResetEvent(request.Comment);
			return response;
		}

		/// <summary>
		/// Builds a system hardware event that records a counter reset, already marked as confirmed
		/// by the logged-in admin and carrying the admin's comment as its notes, and passes it to
		/// HardwareManager.
		/// </summary>
		private void AddCounterResetEvent(string comment)
		{
			DateTime now = DateTime.Now;
			HardwareEvent newEvent = new HardwareEvent(now);
			newEvent.Username = "System";
			newEvent.UserToken = "0";
			newEvent.UserTokenProtected = newEvent.UserToken;
            newEvent.UserTokenType = unchecked((UserIDType)(-1));

            newEvent.EventId = 109;
			// The time is rounded to whole seconds first, and the UTC offset and DST delta are
			// then computed for that rounded time in the default time zone.
			newEvent.EventTime = DateTimeUtils.RoundTimeToSeconds(now);
			newEvent.EventSource = EventSource.ES_SYSTEM;
			newEvent.HasTZOffset = true;
			newEvent.UTCOffset = FentevoEvent.GetUTCOffset(CodeksConfigManager.DefaultTimeZone, newEvent.EventTime);
			newEvent.DSTDelta = FentevoEvent.GetDSTDelta(CodeksConfigManager.DefaultTimeZone, newEvent.EventTime);
			newEvent.PlaceName = EventSource.ES_SYSTEM.ToString();
			newEvent.IPAddress = RemoteIpAddress;

			// confirm by current admin
			newEvent.RequireConfirmation = true;
			// RequireConfirmation and Confirmed are both set, with the current session's admin as
			// confirmer, so the event carries its confirmation from the start.
			newEvent.Confirmed = true;
			newEvent.ConfirmedByAdminId = sessionData.Admin.Id;
			newEvent.Notes = comment;

			// The Original fields copy the event's values as they stand at this point; Button,
			// ControllerId and Reader are not set in this method, so their copies take whatever
			// values the new event already holds.
			newEvent.OriginalButton = newEvent.Button;
			newEvent.OriginalEventId = newEvent.EventId;
			newEvent.OriginalEventTime = newEvent.EventTime;
			newEvent.OriginalUserToken = newEvent.UserToken;
			newEvent.OriginalControllerId = newEvent.ControllerId;
			newEvent.OriginalReader = newEvent.Reader;

			HardwareManager.Instance.AddHardwareEvent(newEvent);
		}

		[HttpPost]
		[Route("/access/counters/resetparkingcounters")]
		public CountersServiceResponse ResetParkingCounters(CountersServiceRequest request)
		{
			CountersServiceResponse response = new CountersServiceResponse();

			// Without this license the method returns Status -1 with Translated false and touches
			// no counter; the write lock is taken only inside the licensed branch.
			if (CodeksConfigManager.haveLicense(7, 12))
			{
                using var lockWrite = LockManager.Locker.WriteLock();
                DateTime limitFrom = DateTime.Now;
				// The presence window runs from midnight two days ago to one hour from now; at
				// 14:30, for example, it spans from 00:00 two days earlier to 15:30 today.
				DateTime limitTo = limitFrom.AddDays(-2).Date;
				DateTime endOfDay = limitFrom.AddHours(1);

				List<Counter> allCounters = CountersRepository.GetAll();
				// Only children of parking masters are reset; the masters keep their values, and
				// counters without a parking master are not touched.
				List<Counter> masterCounters = allCounters.Where(mc => mc.Type == CounterType.CT_PARKING_COUNTER
														&& mc.IsMaster).ToList();
				foreach (Counter master in masterCounters)
				{
					List<Counter> allChildCounters = allCounters.Where(ac => ac.ParentId == master.Id).ToList();
					foreach (Counter counter in allChildCounters)
					{
						// The default branch comes first in the switch but only catches subtypes
						// other than PCT_TotalUsersInLocation, refilling them to MaxValue; only
						// the visitor-list and department subtypes get a trace, typed as
						// AccessesCollection and UserList respectively.
						switch (counter.CounterSubtype)
						{
							default:
								counter.Value = counter.MaxValue;
								CountersRepository.Update(counter);
								if (counter.CounterSubtype == ParkingCounterType.PCT_VisitorList)
								{
                                    SaveTraceMessage(ServiceIds.SRCID_CNT_RESET_DEPARTMENTS_PARKING_COUNTERS, TraceAction.TA_WRITE, typeof(AccessesCollection),
                                        counter.ObjectId, $"Reset parking counters", ServiceTraceTypes.SRTTTA);
								}
								else if(counter.CounterSubtype == ParkingCounterType.PCT_Department)
								{
                                    SaveTraceMessage(ServiceIds.SRCID_CNT_RESET_DEPARTMENTS_PARKING_COUNTERS, TraceAction.TA_WRITE, typeof(Domain.UserList),
                                        counter.ObjectId, $"Reset parking counters", ServiceTraceTypes.SRTTTA);
								}
								break;
							case ParkingCounterType.PCT_TotalUsersInLocation:
								{
									// If the counter's location does not resolve to a place, this
									// child keeps its current value and gets no trace.
									Place place = PlacesRepository.GetPlace(counter.CounterLocationId);
									if (place != null)
									{
										List<int> placeIds = new List<int>() { place.Id };
										List<int> accessCollections = new List<int>() { counter.ObjectId };
										int count = UsersRepository.GetPresentUsers(limitTo, endOfDay, placeIds, accessCollections).Count();
										// The value is MaxValue minus the users present at the
										// location in the window, filtered by the counter's
										// ObjectId as access collection; a maximum of 100 with 37
										// present gives 63.
										counter.Value = counter.MaxValue - count;
										CountersRepository.Update(counter);
										SaveTraceMessage(ServiceIds.SRCID_CNT_RESET_DEPARTMENTS_PARKING_COUNTERS, TraceAction.TA_WRITE, typeof(Department),
												counter.ObjectId, $"Reset departments parking counters", ServiceTraceTypes.SRTTTA);
									}
								}
								break;
						}
					}
				}
				SaveTraceMessage(ServiceIds.SRCID_CNT_RESET_DEPARTMENTS_PARKING_COUNTERS, TraceAction.TA_WRITE, typeof(Counter),
						0, $"Reset parking counters");
			}
			else 
			{
				response.Status = -1;
				response.Translated = false;
				response.Message = "csm_you_do_not_have_license_for_this_product";
			}
            return response;
		}

        [HttpPost]
        [Route("/CounterService/GetLocationCounters")]
        public CountersServiceResponse GetLocationCounters()
        {
            using var lockRead = LockManager.Locker.UpgradableReadLock();
            CountersServiceResponse response = new CountersServiceResponse();
			response.PlaceCounters = PlaceCountersRepository.GetAll();

            SaveTraceMessage(ServiceIds.SRCID_CNT_GET_LOC_COUNTERS, TraceAction.TA_READ, typeof(PlaceCounter),
                    0, "Get all location counters");
            return response;
        }

        [HttpPost]
        [Route("/CounterService/GetCounterOnChangeConditions")]
        public CountersServiceResponse GetCounterOnChangeConditions(CountersServiceRequest request)
        {
            using var lockRead = LockManager.Locker.UpgradableReadLock();
            CountersServiceResponse response = new CountersServiceResponse();
			// The request's CounterId is passed to GetCountersOnChangeConditionsForLocation and is
			// also used as the trace object id.
			response.CounterOnChangeConditions = PlaceCountersRepository.GetCountersOnChangeConditionsForLocation(request.CounterId);

            SaveTraceMessage(ServiceIds.SRCID_CNT_GET_COUNTER_ON_CHANGE_CONDITIONS, TraceAction.TA_READ, typeof(Counter),
                    request.CounterId, "Get on change conditions");
            return response;
        }

        [HttpPost]
        [Route("/CounterService/GetCounterChangeConditionActions")]
        public CountersServiceResponse GetCounterChangeConditionActions(CountersServiceRequest request)
		{
            using var lockRead = LockManager.Locker.UpgradableReadLock();
            CountersServiceResponse response = new CountersServiceResponse();
			response.ConditionActions = PlaceCountersRepository.GetConditionActionsForOnChangeActionId(request.CounterOnChangeConditionId);

            SaveTraceMessage(ServiceIds.SRCID_CNT_GET_COUNTER_CHANGE_CONDITION_ACTIONS, TraceAction.TA_READ, typeof(CounterOnChangeCondition),
                    request.CounterOnChangeConditionId, "Get on change condition actions");
            return response;
        }

        [HttpPost]
        [Route("/CounterService/AddUpdateCounterOnChangeCondition")]
        public CountersServiceResponse AddUpdateCounterOnChangeCondition(CountersServiceRequest request)
		{
            using var lockWrite = LockManager.Locker.WriteLock();
            CountersServiceResponse response = new CountersServiceResponse();
			// Status -2 means no on-change condition was sent, and nothing is written.
			if (request.CounterOnChangeCondition == null)
			{
				response.Status = -2;
				response.Message = "Counter on change confition undefined";
				return response;
			}

			// An Id of 0 creates a new on-change record, and any other Id edits the stored one.
			if (request.CounterOnChangeCondition.Id == 0)
			{
				// A CounterId of 0 means the counter is first created here from request.Counter
				// under the create right, and the Id read back from it is put on the on-change
				// record and returned in response.Id.
				if (request.CounterOnChangeCondition.CounterId == 0)
				{
					List<AdminRight> rights = new List<AdminRight>();
					rights.Add(new AdminRight(ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_CREATE, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString()));
					if (!checkAdminAnyRights(rights))
					{
						InsufficientCounterRights(ref response, ObjectTypeEnum.OT_USERS, ActionsEnum.ACT_CREATE, MenuActions.MENU_LOCAL_USERS_MANAGEMENT_LOCATION_COUNTER_MANAGEMENT.ToString());
						return response;
					}
					CountersRepository.Create(request.Counter);
					response.Id = request.Counter.Id;
					request.CounterOnChangeCondition.CounterId = response.Id;
				}


				CounterOnChangeCondition counterOnChangeCondition =
					new CounterOnChangeCondition()
					{
						CounterId = request.CounterOnChangeCondition.CounterId,
						ConditionId = request.CounterOnChangeCondition.ConditionId,
						Name = request.CounterOnChangeCondition.Name
					};
				// The record is saved here with the client's ConditionId and saved again below,
				// after ConditionId is replaced by the Id of the condition created from
				// request.Conditions[0].
				PlaceCountersRepository.AddSaveCounterOnChangeCondition(counterOnChangeCondition);

				// Only the first entry of Conditions is used, and the "<record name> Condition"
				// name is applied only when ConditionActions is not null.
				Condition conditionAction = request.Conditions[0];
				if (request.ConditionActions != null)
				{
					conditionAction.Name = counterOnChangeCondition.Name + " Condition";
				}
				ConditionsRepository.Create(conditionAction);
				ConditionsRepository.UpdateConditionActions(conditionAction, request.ConditionActions);

				counterOnChangeCondition.ConditionId = conditionAction.Id;
				PlaceCountersRepository.AddSaveCounterOnChangeCondition(counterOnChangeCondition);
			}
			else
			{
				// In the edit branch the condition's name is always rebuilt from the new record
				// name and five comparison fields are copied from the first request condition,
				// while the record's ConditionId and CounterId stay as stored.
				CounterOnChangeCondition counterOnChangeCondition = PlaceCountersRepository.GetCounterOnChangeConditionById(request.CounterOnChangeCondition.Id);
				counterOnChangeCondition.Name = request.CounterOnChangeCondition.Name;
				PlaceCountersRepository.AddSaveCounterOnChangeCondition(counterOnChangeCondition);

				Condition conditionAction = ConditionsRepository.Get(counterOnChangeCondition.ConditionId);
				conditionAction.Name = counterOnChangeCondition.Name + " Condition";
                conditionAction.NewValue = request.Conditions[0].NewValue;
                conditionAction.OldValue = request.Conditions[0].OldValue;
                conditionAction.NewValueOperand = request.Conditions[0].NewValueOperand;
                conditionAction.OldValueOperand = request.Conditions[0].OldValueOperand;
                conditionAction.CounterChangeType = request.Conditions[0].CounterChangeType;
                
				ConditionsRepository.Update(conditionAction);
				ConditionsRepository.UpdateConditionActions(conditionAction, request.ConditionActions);
            }

            // The trace uses the request's CounterId, which in the create branch may have just
            // been set to the new counter's Id.
            SaveTraceMessage(ServiceIds.SRCID_CNT_UPDATE_COUNTER_ON_CHANGE_CONDITIONS, TraceAction.TA_WRITE, typeof(CounterOnChangeCondition),
					request.CounterOnChangeCondition.CounterId);
			return response;
		}

		[HttpPost]
		[Route("/CounterService/GetPlaceCounterConditions")]
		public CountersServiceResponse GetPlaceCounterConditions(CountersServiceRequest request)
        {
			CountersServiceResponse response = new CountersServiceResponse();
            using var lockRead = LockManager.Locker.UpgradableReadLock();
            response.Conditions = PlaceCountersRepository.GetPlaceCounterConditions(request.PlaceCounterId);

            SaveTraceMessage(ServiceIds.SRCID_CNT_GET_PLACE_COUNTER_CONDITIONS, TraceAction.TA_READ, typeof(Condition),
                    request.PlaceCounterId);
            return response;
        }

        [HttpPost]
        [Route("/CounterService/SavePlaceCounterConditions")]
        public CountersServiceResponse SavePlaceCounterConditions(CountersServiceRequest request)
        {
			CountersServiceResponse response = new CountersServiceResponse();
			using var lockWrite = LockManager.Locker.WriteLock();
			// Status -8 covers a PlaceCounterId of 0; otherwise the request's conditions go to
			// SavePlaceCounterConditions for that id.
			if (request.PlaceCounterId == 0) 
			{
				response.Status = -8;
				response.Message = $"Cannot save condition for PlaceCounter Id: {request.PlaceCounterId}";
				return response;
			}

            PlaceCountersRepository.SavePlaceCounterConditions(request.PlaceCounterId, request.Conditions);

            SaveTraceMessage(ServiceIds.SRCID_CNT_UPDATE_PLACE_COUNTER_CONDITIONS, TraceAction.TA_WRITE, typeof(Condition),
                    request.PlaceCounterId);

            return response;
        }

        /// <summary>
        /// Writes a refusal into the response with Status -1 and Translated true; for OT_PLACE,
        /// ACT_MODIFY and the ids "4" and "9", the message reads "User does not have required right
        /// ACT_MODIFY on object OT_PLACE [4, 9]". Because of the params array, a caller can pass a
        /// single menu name or a whole array of place ids.
        /// </summary>
        private void InsufficientCounterRights(ref CountersServiceResponse r, ObjectTypeEnum type, ActionsEnum action, params string[] ids)
		{
			r.Status = -1;
			string message = $"User does not have required right {action} on object {type} [{string.Join(", ", ids)}]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
