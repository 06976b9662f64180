using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// Each action carries its own absolute route. Session state, tracing and logging come through
    /// the inherited members sessionData, CurrentSessionType, SaveTraceMessage and log.
    /// </summary>
    [ApiController]
    public class FrontDeskController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// The controller holds no state of its own. The base receives this controller's type and
        /// the accessor, and ASP.NET Core creates a new instance for each request.
        /// </summary>
        public FrontDeskController(IHttpContextAccessor httpContextAccessor) : base(typeof(FrontDeskController), httpContextAccessor)
        {
        }
        /// <summary>
        /// Checks a person in and opens an ActiveVisitor record. A Visitor-type request describes a
        /// guest, and a new Visitor row is created when VisitorId is 0 or less. A Master-type
        /// request names an existing user by VisitorId. Validation, the card-in-use test, the
        /// insert and the hardware push all run inside one write-locked section. When the card is
        /// not "0", it is handed to HardwareManager with the chosen access group.
        /// </summary>
        [HttpPost("addons/frontdesk/addvisitor")]
        public AddonFrontDeskAddVisitorResponse AddVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            // Status keeps its initial value until checkFrontDeskDataBasic sets it to Success.
            // Each later failure overwrites it. The card-in-use branch does not return early; it
            // falls through to the final return.
            var response = new AddonFrontDeskAddVisitorResponse();

            // The write lock covers the whole check-in, including the hardware push and the user
            // updates at the end.
            using (LockManager.Locker.WriteLock())
            {

                // Without the FDesk Guest license nothing else is checked, and the else branch at
                // the bottom only fills the NoLicense status.
                if (CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
                {

                    // Exactly one right is required here: Write on the AP_FrontDesk module.
                    var rights = new List<AdminRight>
                        {
                            new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Write, (AdminRight.MenuActions.AP_FrontDesk).ToString())
                        };

                    if (!checkFrontDeskRights(rights))
                    {
                        InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Write, (AdminRight.MenuActions.AP_FrontDesk).ToString());
                        return response;
                    }

                    // Runs the session, name, time, card and access-group validation. On false the
                    // response already holds the collected messages, and execution drops to the
                    // final return.
                    if (checkFrontDeskData(request, ref response))
                    {

                        // Throughout this method the string "0" means "no card": it skips this
                        // ownership check, the availability check and the hardware push. Any other
                        // value must be the card of a user whose CardType is Master or Visitor. An
                        // unknown card number, or the card of a user with another card type, is
                        // refused.
                        User u = UsersRepository.FindByCardNumber(request.Card);
                        if (request.Card != "0" && (u == null || (u.CardType != UserCardType.Master && u.CardType != UserCardType.Visitor)))
                        {
                            // The client message is built from three parts: a key, the card number
                            // itself and a second key.
                            response.Status = (int)ServiceResponseStatus.IncorrectCardGuestRefused;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("mm_card"));
                            response.AddMessagePart(new MessageToTranslate(request.Card, true));
                            response.AddMessagePart(new MessageToTranslate("csm_not_fd_card"));
                            return response;
                        }

                        // A guest without a stored Visitor gets one now, marked
                        // IsFrontDeskVisitor. The Id read back from v after Insert replaces
                        // request.VisitorId, so the ActiveVisitor below points at the new row. A
                        // guest with VisitorId above 0 reuses the existing row unchanged.
                        if (request.VisitorType == ActiveVisitorType.Visitor && request.VisitorId <= 0)
                        {
                            var v = new Visitor();
                            v.Firstname = request.Firstname;
                            v.Lastname = request.Lastname;
                            v.BirthDate = request.BirthDate;
                            v.Address = request.Address;
                            v.Document = request.Document;
                            v.DocumentNumber = request.DocumentNumber;
                            v.City = request.City;
                            v.PostCode = request.PostCode;
                            v.Country = request.Country;
                            v.Company = request.Company;
                            v.visitoid = request.visitoid;
                            v.visitto = request.visitto;
                            v.Comments = request.Comments;
                            v.IsFrontDeskVisitor = true;
                            VisitorMap.Insert(v);
                            // From here on, request.VisitorId identifies the Visitor row for
                            // guests, or the user for Master check-ins.
                            request.VisitorId = v.Id;
                        }
                        // One timestamp is shared by the access-group check, the ActiveVisitor's
                        // LastChange and the hardware push, so all three refer to the same moment.
                        DateTime lastChange = DateTime.Now;
                        // For a Master check-in, VisitorId is a user id rather than a Visitor id,
                        // and the user's stored data decides the outcome.
                        if (request.VisitorType == ActiveVisitorType.Master)
                        {
                            // An id with no matching user ends the request with
                            // BadData_FailedToFindObjectInDB before anything has been written on
                            // this path.
                            User user = UsersRepository.GetUserIfSet(request.VisitorId);
                            if (user == null)
                            {
                                response.Status = (int)ServiceResponseStatus.BadData_FailedToFindObjectInDB;
                                response.Message = "Failed, unknown user. User Id=" + request.VisitorId.ToString();
                                return response;
                            }

                            // A blocked user cannot be checked in on a Master card, and the
                            // request ends before any record is created.
                            if (user.Blocked == true)
                            {
                                response.Status = (int)ServiceResponseStatus.CannotAssignReplcementCardToBlockedUser;
                                response.Message = "ac_cannot_assign_replacement_card_to_blocked_user";
                                response.Translated = false;
                                return response;
                            }

                            // The stored user's names replace whatever the client sent, so the
                            // ActiveVisitor record shows the user's own names.
                            request.Lastname = user.Lastname;
                            request.Firstname = user.Firstname;
                        }
                        else //Visitor
                        {
                            // Only guests are checked against the access group: it must exist, be
                            // of Visitor type and pass CheckAccessGroupRights at lastChange.
                            // Master check-ins skip this test, and checkFrontDeskData does not
                            // require an access group for them either.
                            if (!CheckFrontDeskAccessGroupRights(response, request.AccessGroup, lastChange))
                                return response;
                        }
                        // isCardAvailable looks through the current active visitors. On a match,
                        // foundUserName receives "Lastname Firstname" of the holder for the
                        // message below.
                        string foundUserName = "";
                        if (request.Card != "0" && !isCardAvailable(request.Card, out foundUserName))
                        {
                            // There is no return here. The else branch is skipped and the method
                            // reaches its final return with this status and message.
                            response.Status = (int)ServiceResponseStatus.FrontDeskCardIsAlreadyInUse;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("mm_card"));
                            response.AddMessagePart(new MessageToTranslate(request.Card, true));
                            response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by"));
                            response.AddMessagePart(new MessageToTranslate(foundUserName, true));
                        }
                        else
                        {
                            var AV = new ActiveVisitor();
                            // A null comment is stored as an empty string on the ActiveVisitor. A
                            // Visitor row created above has already taken the value as sent.
                            if (request.Comments == null)
                            {
                                request.Comments = string.Empty;
                            }

                            AV.VisitorId = request.VisitorId;
                            AV.PresentStatus = true;
                            AV.Firstname = request.Firstname;
                            AV.Lastname = request.Lastname;
                            AV.BirthDate = request.BirthDate;
                            AV.Address = request.Address;
                            AV.Document = request.Document;
                            AV.DocumentNumber = request.DocumentNumber;
                            AV.City = request.City;
                            AV.PostCode = request.PostCode;
                            AV.Country = request.Country;
                            AV.Company = request.Company;
                            AV.visitoid = request.visitoid;
                            AV.visitto = request.visitto;
                            AV.Comments = request.Comments;
                            AV.TimeIn = request.TimeIn;
                            AV.TimeOut = request.TimeOut;
                            AV.Card = request.Card;
                            AV.AccessGroup = request.AccessGroup;
                            AV.VisitorType = request.VisitorType;
                            AV.CardType = UserIDType.Undefined;
                            AV.LastChange = lastChange;
                            // Insert gives AV its Id, which the trace entry below uses to name the
                            // new record.
                            ActiveVisitorMap.Insert(AV);
                            AV.TimeOut = request.TimeOut;
                            AV.Firstname = request.Firstname;
                            AV.Lastname = request.Lastname;
                            SaveTraceMessage(ServiceIds.FrontDesk_AddVisitor, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(Visitor), AV.Id);
                            // A real card gets the new access handed to HardwareManager, stamped
                            // with lastChange and the session owner.
                            if (AV.Card != "0")
                            {
                                HardwareManager.Instance.SetNewUserAccess(AV, lastChange, sessionData.Owner);
                            }

                            // Touches the linked user record by calling Update with the three
                            // optional arguments null. For a Master check-in this is the user
                            // named by VisitorId, which was already found non-null above under the
                            // same lock. For a guest it is the user who owns the card, if there is
                            // one.
                            switch (request.VisitorType)
                            {
                                case ActiveVisitorType.Master:
                                    var editUser = UsersRepository.GetUserIfSet(request.VisitorId);
                                    UsersRepository.Update(editUser,null, null,null);
                                    break;
                                case ActiveVisitorType.Visitor:
                                    User user = UsersRepository.FindByCardNumber(AV.Card);
                                    if (user != null)
                                    {
                                        UsersRepository.Update(user, null, null, null);
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // On a license failure the response carries the key-like message
                    // "csm_you_do_not_have_license_for_this_product" with Translated false.
                    response.Status = (int)ServiceResponseStatus.NoLicense;
                    response.Translated = false;
                    response.Message = "csm_you_do_not_have_license_for_this_product";

                }
            }
            return response;
        }
        /// <summary>
        /// Edits the personal details of a visitor who is already checked in. Here
        /// request.VisitorId identifies the ActiveVisitor record, while that record's own VisitorId
        /// points to the Visitor row or the user. Card, times and access group are not touched, so
        /// no hardware update is made and only the basic validation runs. With the lunch add-on
        /// licensed, the visitor's selected meals are replaced by those in the request.
        /// </summary>
        [HttpPost("addons/frontdesk/updatevisitor")]
        public AddonFrontDeskAddVisitorResponse UpdateVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            // Status becomes Success inside checkFrontDeskDataBasic. A rights failure, a missing
            // record or a missing license overwrites it.
            var response = new AddonFrontDeskAddVisitorResponse();


            // Everything below, including the lunch changes, runs inside one write-locked section.
            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
                {
                    var rights = new List<AdminRight>
                        {
                          new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Modify, (AdminRight.MenuActions.AP_FrontDesk).ToString())
                        };

                    if (!checkFrontDeskRights(rights))
                    {
                        InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Write, (AdminRight.MenuActions.AP_FrontDesk).ToString());
                        return response;
                    }

                    // Only the session and name checks apply here. The time, card and access-group
                    // rules of checkFrontDeskData are skipped because none of those fields change.
                    if (checkFrontDeskDataBasic(request, ref response))
                    {
                        // In this endpoint the request id is the ActiveVisitor id. If no record
                        // matches, the reply is BadData_FailedToFindObjectInDB.
                        var visitor = AddonFrontDeskRepository.GetActiveVisitor(request.VisitorId);
                        if (visitor == null)
                        {
                            response.Status = (int)ServiceResponseStatus.BadData_FailedToFindObjectInDB;
                            response.Message = "Failed, unknown user. Id=" + request.VisitorId.ToString();
                            return response;
                        }

                        // Only these fields are copied. BirthDate, PostCode, Country, visitoid,
                        // TimeIn, TimeOut, Card and AccessGroup keep their stored values, and
                        // LastChange records the moment of the edit.
                        visitor.Firstname = request.Firstname;
                        visitor.Lastname = request.Lastname;
                        visitor.Address = request.Address;
                        visitor.City = request.City;
                        visitor.Company = request.Company;
                        visitor.Comments = request.Comments;
                        visitor.Document = request.Document;
                        visitor.DocumentNumber = request.DocumentNumber;
                        visitor.visitto = request.visitto;
                        visitor.LastChange = DateTime.Now;

                        // The record is saved before the linked user is touched and before the
                        // meals are changed.
                        AddonFrontDeskRepository.UpdateActiveVisitor(visitor);
                        // The branch follows the VisitorType sent in the request, not the one
                        // stored on the record.
                        switch (request.VisitorType)
                        {
                            case ActiveVisitorType.Master:
                                var user = UsersRepository.GetUserIfSet(visitor.VisitorId);
                                if (user != null)
                                {
                                    UsersRepository.Update(user, null, null, null);
                                }
                                break;
                            case ActiveVisitorType.Visitor:
                                user = UsersRepository.FindByCardNumber(visitor.Card);
                                if (user != null)
                                {
                                    UsersRepository.Update(user, null, null, null);
                                }
                                break;
                        }

                        // Meals are replaced as a whole: every meal of the visitor is deleted
                        // first. A null SelectedMeals leaves the visitor with none, and a non-null
                        // list is stored in its place.
                        if (CodeksConfigManager.haveLicense(LicenseProductIndices.StravovaniDravevan, (int)LunchesLicenseTypes.AddonFD))
                        {
                            Visitor v = LunchGuestsRepository.GetVisitorById(visitor.VisitorId);
                            LunchUserSelectedMealsRepository.DeleteForVisitor(v.Id);
                            if (request.SelectedMeals != null)
                            {
                                LunchUserSelectedMealsRepository.AddForVisitor(v.Id, request.SelectedMeals);
                            }
                        }

                        SaveTraceMessage(ServiceIds.FrontDesk_UpdateVisitor, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(Visitor), visitor.Id, "Visitor update");
                    }
                }
                else
                {
                    response.Status = (int)ServiceResponseStatus.NoLicense;
                    response.Translated = false;
                    response.Message = "csm_you_do_not_have_license_for_this_product";

                }
            }
            return response;
        }
        /// <summary>
        /// Returns the current active visitors for a Fentevo session. The checks run in the order
        /// session type, license, rights, and only then is the read lock taken. Read on either
        /// AP_FrontDeskManager or AP_FrontDesk is enough. A SuperHero admin gets the list without a
        /// department filter; any other admin gets only the departments from
        /// GetAllowedDepartmentIds.
        /// </summary>
        [HttpPost("addons/frontdesk/getactivevisitors")]
        public AddonFrontDeskActiveVisitorsResponse GetActiveVisitors()
        {
            var response = new AddonFrontDeskActiveVisitorsResponse();

            // Only Fentevo sessions may list active visitors. This check runs before any lock is
            // taken.
            if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
            {
                response.Status = (int)ServiceResponseStatus.AuthenticationError;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            if (!CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
            {
                response.Status = (int)ServiceResponseStatus.NoLicense;
                response.Message = "csm_you_do_not_have_license_for_this_product";
                response.Translated = false;
                return response;
            }



            // Either right passes, because checkFrontDeskRights stops at the first right the
            // session holds.
            var rights = new List<AdminRight>
            {
               new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDeskManager).ToString()),
               new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDesk).ToString())
            };

            // The rights message names only AP_FrontDeskManager, even though either right would
            // have passed.
            if (!checkFrontDeskRights(rights))
            {
                InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDeskManager).ToString());
                return response;
            }

            // The lock covers the department lookup, the query and the trace entry.
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<int> allowedDepartmentIds = this.sessionData.GetAllowedDepartmentIds();
                // null is passed in place of the department list for SuperHero admins. The session
                // language is handed to the repository with the query.
                response.ActiveVisitors = AddonFrontDeskRepository.GetActiveVisitors(null, sessionData.Admin.SuperHero ? null : allowedDepartmentIds, true, this.sessionData.Language, null);

                SaveTraceMessage(ServiceIds.FrontDesk_GetActiveVisitors, FentevoLib.Definitions.TraceAction.View, typeof(Visitor));
            }
            return response;
        }
        /// <summary>
        /// Server side of a DataTables-style grid. Paging, sorting and search values come from the
        /// request and go to FindActiveVisitors, which returns one page in data and the matching
        /// count in iTotalRecords. The same count is reported as both total and filtered total.
        /// sEcho is copied back so the client can match the answer to its request.
        /// </summary>
        [HttpPost("json/PagedGetActiveVisitors")]
        public JsonResult PagedGetActiveVisitors(DataTablesRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                int displayStart = request.iDisplayStart;
                int displayLength = request.iDisplayLength;
                int columns = request.iColumns;
                string search = request.sSearch;
                bool isRegex = request.bRegex;
                int echo = request.sEcho;
                int sortingColumns = request.iSortingCols;
                bool isSearchable = request.bSearchable_0;
                string parameters = request.parameters;


                ActiveVisitorsJsonPagedResponse response = new ActiveVisitorsJsonPagedResponse();
                response.sEcho = echo;
                // The free-form parameters string is split into a dictionary, and iColumns is
                // added for the repository. Dictionary.Add throws if that key is already present.
                Dictionary<string, string> parsedParameters = JUtils.SplitStringParameter(parameters);
                parsedParameters.Add("iColumns", columns.ToString());
                int iTotalRecords = 0;
                Fentevo.Domain.ActiveVisitor[] data;

                // data receives the page of records, and iTotalRecords, passed by ref from 0,
                // receives the count used for both totals.
                AddonFrontDeskRepository.FindActiveVisitors(displayStart, displayLength, sortingColumns, search, isRegex, parsedParameters, out data, ref iTotalRecords);
                SaveTraceMessage(ServiceIds.FrontDesk_PagedGetActiveVisitors, FentevoLib.Definitions.TraceAction.View, typeof(Visitor));


                response.aaData = data;
                response.iTotalDisplayRecords = iTotalRecords;
                response.iTotalRecords = iTotalRecords;
                // JsonResultWrapped turns the DataTables response into the JsonResult that this
                // action returns.
                return response.JsonResultWrapped();
            }
        }
        /// <summary>
        /// Searches stored visitors by last and first name for a Fentevo session holding Read on
        /// AP_FrontDesk. The whole method, checks included, runs inside the read lock, and the
        /// license is checked after the rights.
        /// </summary>
        [HttpPost("addons/frontdesk/getfrequentvisitors")]
        public AddonFrontDeskFrequentVisitorsResponse GetFrequentVisitors(AddonFrontDeskFrequentVisitorsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonFrontDeskFrequentVisitorsResponse();

                if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
                {
                    response.Status = (int)ServiceResponseStatus.AuthenticationError;
                    response.Message = "am_fd_invalid_session";
                    response.Translated = false;
                    return response;
                }

                var rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDesk).ToString())
                };

                if (!checkFrontDeskRights(rights))
                {
                    InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDesk).ToString());
                    return response;
                }

                if (CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
                {
                    // Both name filters are passed to the repository as sent.
                    response.Visitors = AddonFrontDeskRepository.GetFrequentVisitors(request.SearchLastname, request.SearchFirstname);
                    SaveTraceMessage(ServiceIds.FrontDesk_GetFrequentVisitors, FentevoLib.Definitions.TraceAction.View, typeof(Visitor));
                }
                else
                {
                    response.Status = (int)ServiceResponseStatus.NoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                }
                return response;
            }
        }
        /// <summary>
        /// Returns the hardware events recorded for request.VisitorId. It applies the same session,
        /// rights and license checks, in the same order, as GetFrequentVisitors, and the trace
        /// entry names the requested id.
        /// </summary>
        [HttpPost("addons/frontdesk/getvisitorevents")]
        public AddonFrontDeskEventsResponse GetVisitorEvents(AddonFrontDeskEventsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonFrontDeskEventsResponse();

                if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
                {
                    response.Status = (int)ServiceResponseStatus.AuthenticationError;
                    response.Message = "am_fd_invalid_session";
                    response.Translated = false;
                    return response;
                }

                var rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDesk).ToString())
                };

                if (!checkFrontDeskRights(rights))
                {
                    InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDesk).ToString());
                    return response;
                }

                if (CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
                {
                    response.HardwareEvents = HardwareEventsRepository.GetVisitorEvents(request.VisitorId);
                    SaveTraceMessage(ServiceIds.FrontDesk_GetVisitorEvents, FentevoLib.Definitions.TraceAction.View, typeof(Visitor), request.VisitorId);
                }
                else
                {
                    response.Status = (int)ServiceResponseStatus.NoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                }
                return response;
            }
        }
        /// <summary>
        /// Lists the cards a guest can be given: users with a Visitor card type in the caller's
        /// allowed departments, reduced by UseOnlyAvailibleCards to cards that no active visitor
        /// holds and that are not blocked. Here the license is checked before the session type and
        /// rights. Read on either front-desk module is enough.
        /// </summary>
        [HttpPost("addons/frontdesk/getvisitorcards")]
        public AddonFrontDeskCardsResponse GetVisitorCards()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonFrontDeskCardsResponse();
                if (CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
                {
                    if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
                    {
                        response.Status = (int)ServiceResponseStatus.AuthenticationError;
                        response.Message = "am_fd_invalid_session";
                        response.Translated = false;
                        return response;
                    }

                    var rights = new List<AdminRight>
                    {
                       new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDeskManager).ToString()),
                       new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDesk).ToString())
                    };


                    if (!checkFrontDeskRights(rights))
                    {
                        InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Read, (AdminRight.MenuActions.AP_FrontDeskManager).ToString());
                        return response;
                    }
                    // Unlike GetActiveVisitors, the department list here is applied to SuperHero
                    // admins as well.
                    List<int> allowedDepartmentIds = this.sessionData.GetAllowedDepartmentIds();

                    var visitorCards = AddonFrontDeskRepository.GetUsersByCardType(UserCardType.Visitor, allowedDepartmentIds);
                    List<User> availibleCards = UseOnlyAvailibleCards(visitorCards);

                    response.VisitorCards = availibleCards;
                    SaveTraceMessage(ServiceIds.FrontDesk_GetVisitors, FentevoLib.Definitions.TraceAction.View, typeof(Visitor));
                }
                else
                {
                    response.Status = (int)ServiceResponseStatus.NoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                }

                return response;
            }
        }
        /// <summary>
        /// Lists the access collections of Visitor type that the caller may assign. Each collection
        /// must pass CheckAccessGroupRights for the same revisionDate. The license and a Fentevo
        /// session are required before the list is built.
        /// </summary>
        [HttpPost("addons/frontdesk/getvisitoraccesses")]
        public AddonFrontDeskAccessesResponse GetVisitorAccesses()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonFrontDeskAccessesResponse();
                if (CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
                {
                    if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
                    {
                        response.Status = (int)ServiceResponseStatus.AuthenticationError;
                        response.Message = "am_fd_invalid_session";
                        response.Translated = false;
                        return response;
                    }
                    // One revision time is taken for the whole loop, so every collection is judged
                    // against the same moment.
                    DateTime revisionDate = DateTime.Now;
                    List<AccessesCollection> visitorAccesses = AccessGroupsRepository.GetAccessCollectionsByType(AccessCollectionType.Visitor);
                    response.VisitorAccesses = new List<AccessesCollection>();
                    foreach (AccessesCollection item in visitorAccesses)
                    {
                        // Collections that fail the rights check are left out silently; they do
                        // not fail the request.
                        if (!CheckAccessGroupRights(item.Id, revisionDate))
                        {
                            continue;
                        }
                        response.VisitorAccesses.Add(item);
                    }
                    SaveTraceMessage(ServiceIds.FrontDesk_GetVisitorAccessGroups, FentevoLib.Definitions.TraceAction.View, typeof(Visitor));
                }
                else
                {
                    response.Status = (int)ServiceResponseStatus.NoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                }

                return response;
            }
        }
        /// <summary>
        /// Works like GetVisitorCards, but for cards of Master type. It returns users in the
        /// allowed departments whose card no active visitor holds and who are not blocked. The
        /// license and a Fentevo session are checked before the list is built.
        /// </summary>
        [HttpPost("addons/frontdesk/getreplacementcards")]
        public AddonFrontDeskCardsResponse GetReplacementCards()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonFrontDeskCardsResponse();
                if (CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
                {
                    if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
                    {
                        response.Status = (int)ServiceResponseStatus.AuthenticationError;
                        response.Message = "am_fd_invalid_session";
                        response.Translated = false;
                        return response;
                    }



                    List<int> allowedDepartmentIds = this.sessionData.GetAllowedDepartmentIds();

                    var masterCards = AddonFrontDeskRepository.GetUsersByCardType(UserCardType.Master, allowedDepartmentIds);

                    List<User> availibleCards = UseOnlyAvailibleCards(masterCards);
                    response.VisitorCards = availibleCards;
                    SaveTraceMessage(ServiceIds.FrontDesk_GetMasterCards, FentevoLib.Definitions.TraceAction.View, typeof(Visitor));
                }
                else
                {
                    response.Status = (int)ServiceResponseStatus.NoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                }

                return response;
            }
        }
        /// <summary>
        /// Checks out the records that GetVisitor returns for ActiveVisitorId. Each record is
        /// closed with the server's current time, and linked users are touched while card owners
        /// are unblocked. A linked reservation guest is marked processed, and its reservation may
        /// move on. A real card has its access rewritten at the leave time. The reply carries the
        /// refreshed active-visitor list.
        /// </summary>
        [HttpPost("addons/frontdesk/visitorleave")]
        public AddonFrontDeskActiveVisitorsResponse VisitorLeave(AddonFrontDeskVisitorLeaveRequest request)
        {
            var response = new AddonFrontDeskActiveVisitorsResponse();
            // The write lock covers the leave records, the user updates, the reservation changes
            // and the hardware pushes as one section.
            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
                {


                    // Here the session check comes after the license check, and its message is the
                    // plain text "Invalid session".
                    if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
                    {
                        response.Status = (int)ServiceResponseStatus.AuthenticationError;
                        response.Message = "Invalid session";
                        response.Translated = false;
                        return response;
                    }

                    // Checking out requires Modify on AP_FrontDesk.
                    var rights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Modify, (AdminRight.MenuActions.AP_FrontDesk).ToString())
                    };

                    if (!checkFrontDeskRights(rights))
                    {
                        InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Modify, (AdminRight.MenuActions.AP_FrontDesk).ToString());
                        return response;
                    }

                    // GetVisitor returns a list. An empty list skips the leave steps but still
                    // returns the refreshed list and writes the trace entry.
                    List<ActiveVisitor> visitors = AddonFrontDeskRepository.GetVisitor(request.ActiveVisitorId);
                    if (visitors.Count > 0)
                    {
                        DateTime leaveDateTime = DateTime.Now;
                        // Any TimeOut sent by the client is overwritten with the server's time
                        // before it is used.
                        request.TimeOut = leaveDateTime;
                        foreach (ActiveVisitor vis in visitors)
                        {
                            // Each record is passed to the repository with the same leave time.
                            // The steps after it handle users, the reservation and the hardware.
                            AddonFrontDeskRepository.VisitorLeave(vis, request.TimeOut);
                            switch (vis.VisitorType)
                            {
                                // For a Master record, the user named by VisitorId is touched and
                                // the user who owns the card is unblocked. Both can be the same
                                // person.
                                case ActiveVisitorType.Master:
                                    User user = UsersRepository.GetUserIfSet(vis.VisitorId);
                                    if (user != null)
                                    {
                                        UsersRepository.Update(user, null, null, null);
                                    }
                                    User masterUser = UsersRepository.FindByCardNumber(vis.Card);
                                    if (masterUser != null)
                                    {
                                        masterUser.Blocked = false;
                                        UsersRepository.Update(masterUser, null, null, null);
                                    }
                                    break;
                                // For a guest, only the owner of the card is unblocked and saved.
                                case ActiveVisitorType.Visitor:
                                    User visitorUser = UsersRepository.FindByCardNumber(vis.Card);
                                    if (visitorUser != null)
                                    {
                                        visitorUser.Blocked = false;
                                        UsersRepository.Update(visitorUser, null, null, null);
                                    }
                                    break;
                            }

                            //set reservation status if exist
                            HotelReservationGuest reservationGuest = Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetReservationGuestByActiveVisitorId(request.ActiveVisitorId);
                            // The reservation guest is looked up by the ActiveVisitorId the client
                            // sent. A visitor who came without an announcement has none, and this
                            // block is skipped.
                            if (reservationGuest != null)
                            {
                                // The guest is marked Proccessed before the reservation is
                                // examined, so the completeness check below already counts this
                                // guest.
                                reservationGuest.Status = HotelReservationGuest.GuestStatus.Proccessed;
                                Fentevo.Application.Repositories.Hotel.HotelReservationRepository.SaveHotelReservationGuest(reservationGuest);
                                // A guest with ReservationId 0 is marked, but no reservation is
                                // touched.
                                if (reservationGuest.ReservationId > 0)
                                {
                                    HotelReservation reservation = Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetHotelReservationById(reservationGuest.ReservationId);
                                    // On departure, ArrivalProcessed moves to DepartureConfirmed
                                    // first, which then lets the completeness check below run in
                                    // the same pass.
                                    if (reservation.Status == ReservationStatus.ArrivalProcessed)
                                    {
                                        reservation.Status = ReservationStatus.DepartureConfirmed;
                                        HotelReservationMap.Update(reservation);
                                    }
                                    if (reservation.Status == ReservationStatus.DepartureConfirmed)
                                    {
                                        // Only guests with UserId 0 are counted. Example: with
                                        // three such guests, two Proccessed and one NotArriving,
                                        // the reservation becomes Finished. If one is still
                                        // ArrivalConfirmed, it stays DepartureConfirmed until that
                                        // guest checks out too.
                                        bool allProccesed = true;
                                        List<HotelReservationGuest> guests = Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetReservationGuests(reservation.Id);
                                        foreach (HotelReservationGuest g in guests.Where(g => g.UserId == 0))
                                        {
                                            if (g.Status != HotelReservationGuest.GuestStatus.Proccessed && g.Status != HotelReservationGuest.GuestStatus.NotArriving)
                                            {
                                                allProccesed = false;
                                                break;
                                            }
                                        }
                                        if (allProccesed)
                                        {
                                            reservation.Status = ReservationStatus.Finished;
                                            HotelReservationMap.Update(reservation);
                                        }
                                    }
                                }
                            }

                            // The access of a real card is rewritten at leaveDateTime, the same
                            // moment that was stored as the leave time.
                            if (vis.Card != "0")
                            {
                                HardwareManager.Instance.SetNewUserAccess(vis, leaveDateTime, sessionData.Owner);
                            }

                        }
                    }

                    // The refreshed list is read without a department filter, unlike in
                    // GetActiveVisitors.
                    response.ActiveVisitors = AddonFrontDeskRepository.GetActiveVisitors(null, null, false);
                    SaveTraceMessage(ServiceIds.FrontDesk_GetVisitor, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(Visitor), request.ActiveVisitorId);
                }
                else
                {
                    response.Status = (int)ServiceResponseStatus.NoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                }
            }
            return response;
        }
        /// <summary>
        /// Copies access from SourceCard onto the card in request.Card through HardwareManager,
        /// with request.AccessGroup passed along. The target card must belong to a known user, and
        /// the group must pass CheckFrontDeskAccessGroupRights. An unknown card returns the
        /// response untouched. The license and a Fentevo session are the other requirements.
        /// </summary>
        [HttpPost("addons/frontdesk/copyuseraccess")]
        public AddonFrontDeskAddVisitorResponse CopyUserAccess(AddonFrontDeskAddVisitorRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonFrontDeskAddVisitorResponse();
                // CheckFDLicence writes the NoLicense status into the response itself, so the
                // method only has to return it.
                if (!CheckFDLicence(ref response))
                {
                    return response;
                }

                if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
                {
                    response.Status = (int)ServiceResponseStatus.AuthenticationError;
                    response.Message = "Invalid session";
                    response.Translated = false;
                    return response;
                }

                // Only the target card is looked up. If it has no owner, nothing is copied and no
                // trace entry is written.
                User user = UsersRepository.FindByCardNumber(request.Card);
                if (user != null)
                {
                    if (!CheckFrontDeskAccessGroupRights(response, request.AccessGroup, DateTime.Now))
                    {
                        return response;
                    }

                    // SourceCard is passed as sent, and the trace entry names the owner of the
                    // target card.
                    HardwareManager.Instance.SetNewUserAccess(request.AccessGroup, request.SourceCard, request.Card, sessionData.Owner);
                    SaveTraceMessage(ServiceIds.User_CopyAccess, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(User), user.Id);
                }
                return response;
            }
        }
        /// <summary>
        /// Sets through HardwareManager how long the card in request.Card stays valid for
        /// request.AccessGroup. It runs after the same license, session, card-owner and
        /// access-group checks as CopyUserAccess.
        /// </summary>
        [HttpPost("addons/frontdesk/setuservaliddate")]
        public AddonFrontDeskAddVisitorResponse SetUserValidDate(AddonFrontDeskAddVisitorRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new AddonFrontDeskAddVisitorResponse();
                if (!CheckFDLicence(ref response))
                {
                    return response;
                }

                if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
                {
                    response.Status = (int)ServiceResponseStatus.AuthenticationError;
                    response.Message = "Invalid session";
                    response.Translated = false;
                    return response;
                }

                User user = UsersRepository.FindByCardNumber(request.Card);
                if (user != null)
                {
                    if (!CheckFrontDeskAccessGroupRights(response, request.AccessGroup, DateTime.Now))
                    {
                        return response;
                    }
                    // When TimeOut is unset (DateTime.MinValue), the user's existing ValidTill is
                    // kept if one is set. Otherwise validity runs to midnight after the TimeOut
                    // day: a TimeOut at 16:45 on some day gives 00:00 of the following day. If
                    // both are MinValue, the result is MinValue plus one day.
                    DateTime valid;
                    if (request.TimeOut == DateTime.MinValue && user.ValidTill > DateTime.MinValue)
                    {
                        valid = user.ValidTill;
                    }
                    else
                    {
                        valid = request.TimeOut.Date.AddDays(1);
                    }

                    // The trace entry names the user who owns the card, not the access group.
                    HardwareManager.Instance.SetUserValidDate(request.AccessGroup, request.Card, valid, sessionData.Owner);
                    SaveTraceMessage(ServiceIds.FrontDesk_SetUserValidDate, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(User), user.Id);
                }
                return response;
            }
        }
        /// <summary>
        /// Returns the front-desk locations for the announcement form. A Fentevo session sees only
        /// the places it may Read, through ACL.FilterList. A Zinc session must have a user and gets
        /// the unfiltered list. Any other session type gets no locations but still a trace entry
        /// and the response.
        /// </summary>
        [HttpPost("addons/frontdesk/getvisitorannouncedata")]
        public AddonFrontDeskVisitorAnnounceResponses GetVisitorAnnounceData(AddonFrontDeskVisitorAnnounceRequest request)
        {

            var response = new AddonFrontDeskVisitorAnnounceResponses();
            using (LockManager.Locker.UpgradableReadLock())
            {

                if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.Fentevo)
                {
                    response.AnnounceLocation = ACL.FilterList(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Read, AddonFrontDeskRepository.GetFrontDeskLocations());
                }
                else if (CurrentSessionType == FentevoLib.Definitions.SessionTypes.Zinc)
                {
                    if (this.sessionData == null || this.sessionData.User == null)
                    {
                        response.Status = (int)ServiceResponseStatus.InvalidSession;
                        response.Message = "Incorrect session type or user not present";
                        return response;
                    }
                    response.AnnounceLocation = AddonFrontDeskRepository.GetFrontDeskLocations();
                }
                SaveTraceMessage(ServiceIds.FrontDesk_GetVisitorAnnounceData, FentevoLib.Definitions.TraceAction.View, typeof(HotelReservation));
                return response;
            }
        }
        /// <summary>
        /// Stores a new visit announcement from a Zinc session as a HotelReservation with its
        /// guests, and mails it. The host (ForUserId) must exist, and the group needs a reason and
        /// a name. A caller announcing for someone else needs a department right over the host's
        /// department. The reservation starts as Proposed, with the caller as RequestedBy and a
        /// send counter of 1.
        /// </summary>
        [HttpPost("addons/frontdesk/announcevisitorarrival")]
        public AddonFrontDeskVisitorAnnounceResponses AnnounceVisitorArrival(AddonFrontDeskVisitorAnnounceRequest request)
        {
            var response = new AddonFrontDeskVisitorAnnounceResponses();
            // A missing AnnounceData is refused before the lock is taken.
            if (request.AnnounceData == null)
            {
                response.Status = (int)ServiceResponseStatus.MissingData;
                response.Message = "Visitor data was not present";
                return response;
            }

            using (LockManager.Locker.WriteLock())
            {
                HotelReservation VisitorAnnounce = request.AnnounceData;

                if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Zinc)
                {
                    response.Status = (int)ServiceResponseStatus.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                // The host named by ForUserId must exist; the host's department is needed for the
                // rights check below.
                User u = UsersRepository.GetUser(VisitorAnnounce.ForUserId);
                if (u == null)
                {
                    response.Status = (int)ServiceResponseStatus.UserNotFound;
                    response.Message = "User does not exist.";
                    return response;
                }
                // A reason id of 0 or less is refused.
                if (VisitorAnnounce.GroupReasonId <= 0)
                {
                    response.Status = (int)ServiceResponseStatus.GroupReservationMustHaveReason;
                    response.Message = "Group must have reason for visit.";
                    return response;
                }
                // The reservation's Firstname holds the group or company name, as the message
                // states.
                if (string.IsNullOrEmpty(VisitorAnnounce.Firstname))
                {
                    response.Status = (int)ServiceResponseStatus.GroupReservationMustHaveName;
                    response.Message = "Group / company name is required.";
                    return response;
                }
                // Announcing for oneself passes this check. For another host, HasDepartmentRight
                // must accept that host's department.
                if (VisitorAnnounce.ForUserId != sessionData.User.Id && !sessionData.HasDepartmentRight(u.DepartmentId))
                {
                    response.Status = (int)ServiceResponseStatus.InsufficientRights;
                    response.Message = "User is not department manager.";
                    return response;
                }

                // Every new announcement starts as Proposed. Its status later moves on through
                // ProcessVisitorAnnounce.
                VisitorAnnounce.Status = ReservationStatus.Proposed; //0
                VisitorAnnounce.RequestedBy = sessionData.User.Id;
                VisitorAnnounce.LastSendingTime = DateTime.Now;
                VisitorAnnounce.SendCounter = 1;
                // Insert gives the reservation its Id, which each guest receives before it is
                // saved.
                HotelReservationMap.Insert(VisitorAnnounce);

                // Each guest is attached to the new reservation and saved in turn.
                foreach (HotelReservationGuest guest in VisitorAnnounce.ReservationGuest)
                {
                    guest.ReservationId = VisitorAnnounce.Id;
                    Fentevo.Application.Repositories.Hotel.HotelReservationRepository.SaveHotelReservationGuest(guest);

                    // Meals can only be linked after the guest is saved, because each meal stores
                    // the guest's Id.
                    if (CodeksConfigManager.haveLicense(LicenseProductIndices.StravovaniDravevan, (int)LunchesLicenseTypes.AddonFD) && guest.SelectedMeals != null && guest.SelectedMeals.Count > 0)
                    {
                        foreach (var meal in guest.SelectedMeals)
                        {
                            meal.ReservationGuestId = guest.Id;
                            HotelReservationGuestMealMap.Insert(meal);
                        }
                    }
                }

                // SentEmail is the result of buildAndSaveMail. Recipients is read from the
                // reservation after that call.
                response.SentEmail = AddonFrontDeskRepository.buildAndSaveMail(VisitorAnnounce, sessionData.User.Id);
                response.Recipient = VisitorAnnounce.Recipients;
                SaveTraceMessage(ServiceIds.FrontDesk_AnnounceVisitorArrival, FentevoLib.Definitions.TraceAction.Insert, typeof(HotelReservation));
            }
            return response;
        }
        /// <summary>
        /// Edits an announcement from a Zinc session and brings its guest list in line with the
        /// request. The caller must have requested it or manage the host for FrontDeskNew. Header
        /// fields are copied onto the stored reservation, which falls back to Proposed when the
        /// caller is the host. Stored guests missing from the request are removed, matching ones
        /// are updated and guests with Id 0 are added. With the lunch add-on, meals are replaced.
        /// </summary>
        [HttpPost("addons/frontdesk/updatevisitorarrivalannounce")]
        public AddonFrontDeskVisitorAnnounceResponses UpdateVisitorArrivalAnnounce(AddonFrontDeskVisitorAnnounceRequest request)
        {
            var response = new AddonFrontDeskVisitorAnnounceResponses();

            using (LockManager.Locker.WriteLock())
            {
                // Unlike in AnnounceVisitorArrival, the null check here runs inside the write
                // lock.
                if (request.AnnounceData == null)
                {
                    response.Status = (int)ServiceResponseStatus.MissingData;
                    response.Message = "Visitor data was not present";
                    return response;
                }

                HotelReservation VisitorAnnounce = request.AnnounceData;

                if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Zinc)
                {
                    response.Status = (int)ServiceResponseStatus.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                if (VisitorAnnounce.GroupReasonId <= 0)
                {
                    response.Status = (int)ServiceResponseStatus.GroupReservationMustHaveReason;
                    response.Message = "Group must have reason for visit.";
                    return response;
                }
                if (string.IsNullOrEmpty(VisitorAnnounce.Firstname))
                {
                    response.Status = (int)ServiceResponseStatus.GroupReservationMustHaveName;
                    response.Message = "Group / company name is required.";
                    return response;
                }

                // The stored reservation is what gets updated, not the client's copy. Its
                // ReservationGuest list is the basis of the guest comparison below.
                HotelReservation hr = HotelReservationRepository.GetHotelReservationById(VisitorAnnounce.Id);
                // The edit is allowed when the caller requested the announcement, or when the host
                // is among the users the caller manages for FrontDeskNew.
                if (sessionData.User.Id != hr.RequestedBy && !UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, AdminRight.ObjectTypeEnum.FrontDeskNew).Any(u => u.Id == hr.ForUserId))
                {
                    response.Status = (int)ServiceResponseStatus.InsufficientRights;
                    response.Message = "User is not department manager.";
                    return response;
                }
                // Only these header fields are taken from the client. Host, requester and reason
                // stay as stored, and the status changes only through the reset below.
                hr.Firstname = VisitorAnnounce.Firstname;
                hr.Comment = VisitorAnnounce.Comment;
                hr.TimeIn = VisitorAnnounce.TimeIn;
                hr.TimeOut = VisitorAnnounce.TimeOut;
                hr.PlaceId = VisitorAnnounce.PlaceId;

                // When the caller is also the host, an edit sends the announcement back to
                // Proposed and clears ProcessedBy, so it has to be decided again.
                if (hr.ForUserId == sessionData.User.Id)
                {
                    hr.Status = ReservationStatus.Proposed; //0
                    hr.ProcessedBy = 0;
                    VisitorAnnounce.LastSendingTime = DateTime.Now;
                    VisitorAnnounce.SendCounter = 1;
                }
                // The header is saved before the guest list is updated.
                HotelReservationMap.Update(hr);
                // Remove removed guests
                var oldGuestIds = hr.ReservationGuest.Select(rg => rg.Id).ToList();
                var updatedGuestIds = VisitorAnnounce.ReservationGuest.Select(rg => rg.Id).ToList();

                // Example: with stored guests 5, 6 and 7, and incoming guests 6, 7 and a new one
                // with Id 0, guest 5 is removed, 6 and 7 are updated, and the new guest is added
                // by the loop further down.
                foreach (var oldGuestId in oldGuestIds)
                {
                    if (!updatedGuestIds.Contains(oldGuestId))
                    {
                        HotelReservationRepository.RemoveHotelReservationGuestById(oldGuestId);
                    }
                }
                foreach (var newGuestId in updatedGuestIds)
                {
                    var visitorAnnounceGuest = VisitorAnnounce.ReservationGuest.FirstOrDefault(rg => rg.Id == newGuestId);
                    if (visitorAnnounceGuest != null)
                    {
                        var guest = hr.ReservationGuest.FirstOrDefault(rg => rg.Id == newGuestId);
                        if (guest != null)
                        {
                            guest.Firstname = visitorAnnounceGuest.Firstname;
                            guest.Lastname = visitorAnnounceGuest.Lastname;

                            // Names are updated for every matched guest. Address, city, company,
                            // comment and document fields are updated only for guests linked to a
                            // user (UserId above 0).
                            if (guest.UserId > 0)
                            {
                                guest.Address = visitorAnnounceGuest.Address;
                                guest.City = visitorAnnounceGuest.City;
                                guest.Company = visitorAnnounceGuest.Company;
                                guest.Comment = visitorAnnounceGuest.Comment;
                                guest.Document = visitorAnnounceGuest.Document;
                                guest.DocumentNumber = visitorAnnounceGuest.DocumentNumber;
                            }
                            HotelReservationRepository.SaveHotelReservationGuest(guest);

                            // The guest's stored meals are deleted, and the incoming ones are
                            // inserted with the guest's Id. An empty or null list leaves the guest
                            // with no meals.
                            if (CodeksConfigManager.haveLicense(LicenseProductIndices.StravovaniDravevan, (int)LunchesLicenseTypes.AddonFD))
                            {
                                HotelReservationRepository.DeleteHotelReservationMealsForGuest(guest.Id);
                                if (visitorAnnounceGuest.SelectedMeals!=null && visitorAnnounceGuest.SelectedMeals.Count > 0)
                                {
                                    foreach (var meal in visitorAnnounceGuest.SelectedMeals)
                                    {
                                        meal.ReservationGuestId = guest.Id;
                                        HotelReservationGuestMealMap.Insert(meal);
                                    }
                                }
                            }
                        }
                    }
                }

                // Guests with Id 0 are new. Each is attached to the stored reservation and saved,
                // and its meals are linked afterwards.
                foreach (var guest in VisitorAnnounce.ReservationGuest.Where(rg => rg.Id == 0))
                {
                    guest.ReservationId = hr.Id;
                    HotelReservationRepository.SaveHotelReservationGuest(guest);

                    if (CodeksConfigManager.haveLicense(LicenseProductIndices.StravovaniDravevan, (int)LunchesLicenseTypes.AddonFD))
                    {
                        HotelReservationRepository.DeleteHotelReservationMealsForGuest(guest.Id);
                        if (guest.SelectedMeals != null && guest.SelectedMeals.Count > 0)
                        {
                            foreach (var meal in guest.SelectedMeals)
                            {
                                meal.ReservationGuestId = guest.Id;
                                HotelReservationGuestMealMap.Insert(meal);
                            }
                        }
                    }

                }

                // Unlike the other announcement calls, buildAndSaveMail receives two more
                // arguments, 0 and true, and no Recipients are returned.
                response.SentEmail = AddonFrontDeskRepository.buildAndSaveMail(VisitorAnnounce, sessionData.User.Id, 0, true);
                SaveTraceMessage(ServiceIds.FrontDesk_UpdateVisitorArrivalAnnounce, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(HotelReservation));
            }
            return response;
        }
        /// <summary>
        /// Lists the session user's announcements from one month back (DateTime.Now.AddMonths(-1)),
        /// together with the front-desk locations. Only Zinc sessions are served.
        /// </summary>
        [HttpPost("addons/frontdesk/getvisitorarrivaldata")]
        public AddonFrontDeskVisitorAnnounceResponses GetVisitorArrivalData(AddonFrontDeskVisitorAnnounceRequest request)
        {
            var response = new AddonFrontDeskVisitorAnnounceResponses();
            if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Zinc)
            {
                response.Status = (int)ServiceResponseStatus.InvalidSession;
                response.Message = "Invalid session";
                return response;
            }
            using (LockManager.Locker.UpgradableReadLock())
            {
                response.VisitorAnnounce = AddonFrontDeskRepository.GetVisitorAnnouncesForUser(this.sessionData.User, DateTime.Now.AddMonths(-1));
                response.AnnounceLocation = AddonFrontDeskRepository.GetFrontDeskLocations();
                SaveTraceMessage(ServiceIds.FrontDesk_GetVisitorArrivalData, FentevoLib.Definitions.TraceAction.View, typeof(HotelReservation));
                return response;
            }
        }
        /// <summary>
        /// Applies a decision to an announcement. The host's manager, or the host when allowed, can
        /// set Denied or Confirmed. The person who both requested and hosts it can set
        /// CancelledDoNotSend. After the switch the mail is built and the trace written. An
        /// AnnounceAction that matches no case changes nothing but still reaches those steps.
        /// </summary>
        [HttpPost("addons/frontdesk/processvisitorannounce")]
        public AddonFrontDeskVisitorAnnounceResponses ProcessVisitorAnnounce(AddonFrontDeskVisitorAnnounceRequest request)
        {
            var response = new AddonFrontDeskVisitorAnnounceResponses();

            using (LockManager.Locker.WriteLock())
            {
                if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Zinc)
                {
                    response.Status = (int)ServiceResponseStatus.InvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                // A Zinc session without a user is refused, because every check below compares
                // against the user's id.
                if (this.sessionData == null || this.sessionData.User == null)
                {
                    response.Status = (int)ServiceResponseStatus.InvalidSession;
                    response.Message = "Incorrect session type or user not present";
                    return response;
                }
                HotelReservation hr = Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetHotelReservationById(request.AnnounceId);
                switch (request.AnnounceAction)
                {
                    case ReservationStatus.Denied:
                    case ReservationStatus.Confirmed:
                        // && binds tighter than ||, so the refusal covers two cases. Either the
                        // host is someone else and the caller does not manage that host for
                        // FrontDeskNew, or the host is the caller and
                        // FDProccessOwnVisitorAnnounces is not set. A caller who manages the host
                        // passes; a host deciding on their own announcement passes only with that
                        // flag.
                        if (hr.ForUserId != sessionData.User.Id && !UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, AdminRight.ObjectTypeEnum.FrontDeskNew).Any(u => u.Id == hr.ForUserId) || hr.ForUserId == sessionData.User.Id && !sessionData.User.FDProccessOwnVisitorAnnounces)
                        {
                            response.Status = (int)ServiceResponseStatus.InsufficientRights;
                            response.Message = "User is not department manager.";
                            return response;
                        }
                        // The decision and the deciding user are saved before any lunches are
                        // ordered.
                        hr.Status = request.AnnounceAction;
                        hr.ProcessedBy = sessionData.User.Id;
                        HotelReservationMap.Update(hr);

                        // When an announcement is confirmed with the lunch add-on, lunches are
                        // ordered for every guest. A failed order sets LunchesOrderOnlyOncePerDay
                        // and a message, but it does not stop the loop or undo the saved status.
                        if (CodeksConfigManager.haveLicense(LicenseProductIndices.StravovaniDravevan, (int)LunchesLicenseTypes.AddonFD) && request.AnnounceAction == ReservationStatus.Confirmed && hr.ReservationGuest != null && hr.ReservationGuest.Count > 0)
                        {
                            foreach (var guest in hr.ReservationGuest)
                            {
                                Visitor sourceVisitor = null;
                                if (!LunchGuestsRepository.OrderLunchesForGuests(guest, hr.ForUserId, ref sourceVisitor))
                                {
                                    response.Message = "One or more lunch orders are after ordering limit";
                                    response.Status = (int)ServiceResponseStatus.LunchesOrderOnlyOncePerDay;
                                }
                                // OrderLunchesForGuests can hand back a Visitor through the ref
                                // argument. The guest is then linked to that Visitor and saved.
                                if (sourceVisitor != null)
                                {
                                    guest.VisitorId = sourceVisitor.Id;
                                    HotelReservationGuestMap.Update(guest);
                                }
                            }
                        }

                        break;
                    case ReservationStatus.CancelledDoNotSend:
                        //Applicant cancels
                        User u = sessionData.User;
                        // Cancelling requires the caller to be both host and requester. An
                        // announcement made for, or by, someone else cannot be cancelled this way.
                        if (hr.ForUserId != u.Id || hr.RequestedBy != u.Id)
                        {
                            response.Status = (int)ServiceResponseStatus.CancelNotAllowed;
                            response.Message = "User is not allowed to cancel announce request";
                            return response;
                        }
                        hr.Status = request.AnnounceAction;
                        HotelReservationMap.Update(hr);
                        break;
                }

                // The mail is built on every path that reaches here, cancellation included, and
                // Recipients is read from the reservation afterwards.
                response.SentEmail = AddonFrontDeskRepository.buildAndSaveMail(hr, sessionData.User.Id);
                response.Recipient = hr.Recipients;
                SaveTraceMessage(ServiceIds.FrontDesk_ProcessVisitorAnnounce, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(HotelReservation));
            }
            return response;
        }
        /// <summary>
        /// Lists confirmed announcements between FromTime and ToTime for the front desk. A
        /// SuperHero admin sees those for every place. Any other admin sees only places they may
        /// Read, and only hosts in their allowed departments. The front-desk locations are returned
        /// with them.
        /// </summary>
        [HttpPost("addons/frontdesk/getconfirmedvisitorannounces")]
        public AddonFrontDeskVisitorAnnounceResponses GetConfirmedVisitorAnnounces(AddonFrontDeskVisitorAnnounceRequest request)
        {
            var response = new AddonFrontDeskVisitorAnnounceResponses();

            using (LockManager.Locker.UpgradableReadLock())
            {
                List<int> placeAccessIds = new List<int>();
                List<Place> places = PlacesRepository.All();

                if (!this.sessionData.Admin.SuperHero)
                {
                    List<Place> placesIAccess = ACL.FilterList(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Read, places);
                    placeAccessIds = placesIAccess.Select(pl => pl.Id).ToList();
                    List<int> departmentIds = this.sessionData.GetAllowedDepartmentIds();
                    // Each reservation's host is loaded one at a time. If the host no longer
                    // exists, the reservation is left out.
                    response.VisitorAnnounce = AddonFrontDeskRepository.GetConfirmedVisitorAnnounces(request.FromTime, request.ToTime, placeAccessIds).Where(va =>
                    {
                        User u = UsersRepository.GetUser(va.ForUserId);
                        if (u != null)
                        {
                            return departmentIds.Contains(u.DepartmentId);
                        }
                        return false;
                    }).ToList<HotelReservation>();
                }
                else
                {
                    placeAccessIds = places.Select(pl => pl.Id).ToList();
                    response.VisitorAnnounce = AddonFrontDeskRepository.GetConfirmedVisitorAnnounces(request.FromTime, request.ToTime, placeAccessIds);
                }
                response.AnnounceLocation = AddonFrontDeskRepository.GetFrontDeskLocations();
                SaveTraceMessage(ServiceIds.FrontDesk_GetConfirmedVisitorAnnounces, FentevoLib.Definitions.TraceAction.View, typeof(HotelReservation));
            }
            return response;
        }
        /// <summary>
        /// Checks in one or more guests of a group visit, under the write lock and a database
        /// transaction. With GroupReservationId 0, a new Confirmed reservation is created from
        /// AnnounceData; otherwise the given reservation is used. Its id is returned in
        /// GroupAnnounceId. The guests are either one new guest built from the request, or the
        /// listed Waiting reservation guests. Each guest gets an ActiveVisitor record and is marked
        /// ArrivalConfirmed. Only a check-in with exactly one guest receives the request's card and
        /// access group.
        /// </summary>
        [HttpPost("addons/frontdesk/addgroupvisitor")]
        public AddonFrontDeskAddVisitorResponse AddGroupVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            var response = new AddonFrontDeskAddVisitorResponse();

            // Session, license and rights are all checked before the lock and the transaction are
            // taken.
            if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
            {
                response.Status = (int)ServiceResponseStatus.AuthenticationError;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }

            if (!CheckFDLicence(ref response))
            {
                return response;
            }

            var rights = new List<AdminRight>
                        {
                            new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Write, (AdminRight.MenuActions.AP_FrontDesk).ToString())
                        };

            if (!checkFrontDeskRights(rights))
            {
                InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Write, (AdminRight.MenuActions.AP_FrontDesk).ToString());
                return response;
            }


            using (LockManager.Locker.WriteLock())
            {
                // The transaction is committed only at the end of the try block. Every early
                // return inside it leaves without calling Commit.
                using (FentevoTransaction tran = DAL.DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        User userByCard = UsersRepository.FindByCardNumber(request.Card);
                        // The card rules are the same as in AddVisitor: "0" means no card, and any
                        // other card must be a Master or Visitor card.
                        if (request.Card != "0" && (userByCard == null || (userByCard.CardType != UserCardType.Master && userByCard.CardType != UserCardType.Visitor)))
                        {
                            response.Status = (int)ServiceResponseStatus.IncorrectCardGuestRefused;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("mm_card"));
                            response.AddMessagePart(new MessageToTranslate(request.Card, true));
                            response.AddMessagePart(new MessageToTranslate("csm_not_fd_card"));
                            return response;
                        }

                        DateTime lastChange = DateTime.Now;

                        string foundUserName = "";
                        // Unlike in AddVisitor, a card that is already in use ends the request
                        // here.
                        if (request.Card != "0" && !isCardAvailable(request.Card, out foundUserName))
                        {
                            response.Status = (int)ServiceResponseStatus.FrontDeskCardIsAlreadyInUse;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("mm_card"));
                            response.AddMessagePart(new MessageToTranslate(request.Card, true));
                            response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by"));
                            response.AddMessagePart(new MessageToTranslate(foundUserName, true));
                            return response;
                        }

                        int reservationId = 0;
                        // Creating a reservation requires an existing host, a reason, a group name
                        // and a front-desk place. It is stored directly as Confirmed, with the
                        // host as requester, and skips the Proposed step.
                        if (request.GroupReservationId == 0)
                        {
                            HotelReservation visitorAnnounce = request.AnnounceData;

                            User u = UsersRepository.GetUser(visitorAnnounce.ForUserId);
                            if (u == null)
                            {
                                response.Status = (int)ServiceResponseStatus.UserNotFound;
                                response.Message = "User does not exist.";
                                return response;
                            }
                            if (visitorAnnounce.GroupReasonId <= 0)
                            {
                                response.Status = (int)ServiceResponseStatus.GroupReservationMustHaveReason;
                                response.Message = "Group must have reason for visit.";
                                return response;
                            }
                            if (string.IsNullOrEmpty(visitorAnnounce.Firstname))
                            {
                                response.Status = (int)ServiceResponseStatus.GroupReservationMustHaveName;
                                response.Message = "Group / company name is required.";
                                return response;
                            }
                            if (visitorAnnounce.PlaceId == 0)
                            {
                                response.Status = (int)ServiceResponseStatus.GroupReservationMustHavePlace;
                                response.Message = "Cannot check-in visitor without FrontDesk location.";
                                return response;
                            }
                            visitorAnnounce.Status = ReservationStatus.Confirmed; //1
                            visitorAnnounce.RequestedBy = visitorAnnounce.ForUserId;
                            visitorAnnounce.LastSendingTime = DateTime.Now;
                            visitorAnnounce.SendCounter = 1;
                            HotelReservationMap.Insert(visitorAnnounce);
                            reservationId = visitorAnnounce.Id;
                        }
                        else
                        {
                            reservationId = request.GroupReservationId;
                        }
                        // GroupAnnounceId carries the reservation id in use, whether it was just
                        // created or was given in the request.
                        response.GroupAnnounceId = reservationId;

                        var guestsForVisitorAnnounce = new List<HotelReservationGuest>();
                        // With no reservation guest ids, a single Present guest is built from the
                        // request fields. With ids, each one must name an existing guest still in
                        // Waiting status, and the first bad id ends the request.
                        if (request.ReservationGuestIds.Count == 0)
                        {
                            HotelReservationGuest guestFromRequest = new HotelReservationGuest { ReservationId = reservationId, ReservationGuestType = HotelReservationGuest.GuestType.Present, Firstname = request.Firstname, Lastname = request.Lastname, Address = request.Address, City = request.City, PostalCode = request.PostCode, Country = request.Country, Company = request.Company, Comment = request.Comments, Document = request.Document, DocumentNumber = request.DocumentNumber };

                            if (CodeksConfigManager.haveLicense(LicenseProductIndices.StravovaniDravevan, (int)LunchesLicenseTypes.AddonFD) && request.SelectedMeals != null)
                            {
                                guestFromRequest.SelectedMeals = request.SelectedMeals;
                            }

                            guestsForVisitorAnnounce.Add(guestFromRequest);
                        }
                        else
                        {
                            // Distinct drops repeated ids, so each guest is checked in only once
                            // per request.
                            foreach (int reservationGuestId in request.ReservationGuestIds.Distinct())
                            {
                                HotelReservationGuest guest = HotelReservationRepository.GetHotelReservationGuestById(reservationGuestId);
                                if (guest == null)
                                {
                                    response.Status = (int)ServiceResponseStatus.UnknownReservationGuest;
                                    response.Message = "Unknown reservation guest. Id=" + reservationGuestId.ToString();
                                    return response;
                                }
                                if (guest.Status != HotelReservationGuest.GuestStatus.Waiting)
                                {
                                    response.Status = (int)ServiceResponseStatus.ReservationGuestInvalidStatus;
                                    response.Message = "Invalid reservation guest status. Id=" + reservationGuestId.ToString() + ", Status=" + guest.Status.ToString();
                                    return response;
                                }
                                guestsForVisitorAnnounce.Add(guest);
                            }
                        }

                        foreach (HotelReservationGuest guestFromRequest in guestsForVisitorAnnounce)
                        {
                            // The ActiveVisitor starts without a card or access group; the
                            // single-guest branch below may set them.
                            ActiveVisitor visitor = new ActiveVisitor();
                            visitor.PresentStatus = true;
                            visitor.GuestGroupResevationId = reservationId;
                            int visitorId = request.VisitorId;
                            // For guests, a stored Visitor is reused when request.VisitorId finds
                            // one. Otherwise a new Visitor is built from the request fields, so
                            // with several guests and no VisitorId each pass creates its own row
                            // carrying the request's names. The reservation guest is linked to
                            // that Visitor.
                            if (request.VisitorType == ActiveVisitorType.Visitor)
                            {
                                Visitor v = null;
                                if (request.VisitorId > 0)
                                {
                                    v = VisitorMap.Select(request.VisitorId);
                                }

                                if (v == null)
                                {
                                    v = new Visitor();
                                    v.IsFrontDeskVisitor = true;
                                    v.Firstname = request.Firstname;
                                    v.Lastname = request.Lastname;
                                    v.BirthDate = request.BirthDate;
                                    v.Address = request.Address;
                                    v.City = request.City;
                                    v.PostCode = request.PostCode;
                                    v.Country = request.Country;
                                    v.Company = request.Company;
                                    v.Comments = request.Comments;
                                    v.Document = request.Document;
                                    v.DocumentNumber = request.DocumentNumber;
                                    v.visitoid = request.visitoid;
                                    v.visitto = request.visitto;
                                    VisitorMap.Insert(v);
                                }
                                visitorId = v.Id;
                                guestFromRequest.VisitorId = v.Id;
                            }
                            visitor.VisitorId = visitorId;
                            visitor.VisitorType = request.VisitorType;
                            visitor.Firstname = guestFromRequest.Firstname;
                            visitor.Lastname = guestFromRequest.Lastname;
                            // In the group case the details come from the reservation guest, and
                            // no birth date is known.
                            visitor.BirthDate = DateTime.MinValue;
                            visitor.Address = guestFromRequest.Address;
                            visitor.City = guestFromRequest.City;
                            visitor.PostCode = guestFromRequest.PostalCode;
                            visitor.Country = guestFromRequest.Country;
                            visitor.Company = guestFromRequest.Company;
                            visitor.Comments = guestFromRequest.Comment;
                            visitor.Document = guestFromRequest.Document;
                            visitor.DocumentNumber = guestFromRequest.DocumentNumber;
                            visitor.visitoid = request.visitoid;
                            visitor.visitto = request.visitto;
                            visitor.TimeIn = request.TimeIn;
                            visitor.TimeOut = request.TimeOut;
                            visitor.Card = "0";
                            visitor.CardType = UserIDType.Undefined;
                            visitor.AccessGroup = 0;
                            visitor.LastChange = lastChange;

                            // With exactly one guest, the request fields win over the guest's
                            // stored ones and are written back onto the guest, and the card and
                            // access group are applied. A non-zero access group must pass
                            // CheckFrontDeskAccessGroupRights. A group of 0 is accepted, and then
                            // no hardware update follows.
                            if (guestsForVisitorAnnounce.Count == 1)
                            {
                                if (request.AccessGroup != 0 && !CheckFrontDeskAccessGroupRights(response, request.AccessGroup, lastChange))
                                {
                                    return response;
                                }
                                visitor.VisitorId = visitorId;
                                visitor.Firstname = request.Firstname;
                                visitor.Lastname = request.Lastname;
                                visitor.BirthDate = request.BirthDate;
                                visitor.Address = request.Address;
                                visitor.City = request.City;
                                visitor.PostCode = request.PostCode;
                                visitor.Country = request.Country;
                                visitor.Company = request.Company;
                                visitor.Comments = request.Comments;
                                visitor.Document = request.Document;
                                visitor.DocumentNumber = request.DocumentNumber;
                                visitor.Card = request.Card;
                                visitor.AccessGroup = request.AccessGroup;

                                guestFromRequest.Firstname = request.Firstname;
                                guestFromRequest.Lastname = request.Lastname;
                                guestFromRequest.Address = request.Address;
                                guestFromRequest.City = request.City;
                                guestFromRequest.PostalCode = request.PostCode;
                                guestFromRequest.Country = request.Country;
                                guestFromRequest.Company = request.Company;
                                guestFromRequest.Comment = request.Comments;
                                guestFromRequest.Document = request.Document;
                                guestFromRequest.DocumentNumber = request.DocumentNumber;
                            }


                            // Lunches are ordered only for guests already linked to a Visitor, so
                            // a guest whose VisitorId is still 0 is skipped. The ref argument can
                            // replace visitorx, and its Id then becomes the ActiveVisitor's
                            // VisitorId. A late order sets LunchesOrderOnlyOncePerDay, but the
                            // check-in continues.
                            if (CodeksConfigManager.haveLicense(LicenseProductIndices.StravovaniDravevan, (int)LunchesLicenseTypes.AddonFD) && guestFromRequest.SelectedMeals != null && guestFromRequest.SelectedMeals.Count > 0)
                            {
                                if (guestFromRequest.VisitorId != 0)
                                {
                                    Visitor visitorx = LunchGuestsRepository.GetVisitorById(guestFromRequest.VisitorId);

                                    if (!LunchGuestsRepository.OrderLunchesForGuests(guestFromRequest, request.visitoid, ref visitorx))
                                    {
                                        response.Message = "One or more lunch orders are after ordering limit";
                                        response.Status = (int)ServiceResponseStatus.LunchesOrderOnlyOncePerDay;
                                    }

                                    visitor.VisitorId = visitorx.Id;
                                }
                            }

                            // After the insert, the card owner's last-change time is set to the
                            // same lastChange timestamp.
                            ActiveVisitorMap.Insert(visitor);
                            if (userByCard != null)
                            {
                                UsersRepository.SetLastChangedTime(userByCard, lastChange);
                            }
                            //save reservationGuestId with visitorId to update Status from arrival reservation page
                            guestFromRequest.ActiveVisitorId = visitor.Id;
                            // The guest now stores the ActiveVisitor id, which VisitorLeave later
                            // uses to find this guest.
                            guestFromRequest.Status = HotelReservationGuest.GuestStatus.ArrivalConfirmed;
                            guestFromRequest.TimeIn = request.TimeIn;
                            guestFromRequest.TimeOut = request.TimeOut;
                            // Saving the guest stores its new status, its times, its VisitorId and
                            // its ActiveVisitorId together.
                            Fentevo.Application.Repositories.Hotel.HotelReservationRepository.SaveHotelReservationGuest(guestFromRequest);

                            if (guestFromRequest.ReservationId > 0)
                            {
                                HotelReservation reservation = Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetHotelReservationById(guestFromRequest.ReservationId);
                                // On arrival, Confirmed moves to ArrivalConfirmed. The reservation
                                // then becomes ArrivalProcessed once every guest with UserId 0 is
                                // ArrivalConfirmed or NotArriving. Example: four such guests, two
                                // checked in, one NotArriving and one still Waiting, keep it at
                                // ArrivalConfirmed.
                                if (reservation.Status == ReservationStatus.Confirmed)
                                {
                                    reservation.Status = ReservationStatus.ArrivalConfirmed;
                                    HotelReservationMap.Update(reservation);
                                }
                                if (reservation.Status == ReservationStatus.ArrivalConfirmed)
                                {
                                    bool allProccesed = true;
                                    List<HotelReservationGuest> guests = Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetReservationGuests(reservation.Id);
                                    foreach (HotelReservationGuest g in guests.Where(g => g.UserId == 0))
                                    {
                                        if (g.Status != HotelReservationGuest.GuestStatus.ArrivalConfirmed && g.Status != HotelReservationGuest.GuestStatus.NotArriving)
                                        {
                                            allProccesed = false;
                                            break;
                                        }
                                    }
                                    if (allProccesed)
                                    {
                                        reservation.Status = ReservationStatus.ArrivalProcessed; //7
                                        HotelReservationMap.Update(reservation);
                                    }
                                }
                            }

                            // There is one trace entry per checked-in guest, plus one for the
                            // group after the loop.
                            SaveTraceMessage(ServiceIds.FrontDesk_AddVisitor, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(Visitor), visitor.Id);
                            // The hardware is updated only when both a real card and an access
                            // group are set, which happens only in the single-guest case.
                            if (visitor.Card != "0" && visitor.AccessGroup != 0)
                            {
                                HardwareManager.Instance.SetNewUserAccess(visitor, lastChange, sessionData.Owner);
                            }
                        }
                        SaveTraceMessage(ServiceIds.FrontDesk_AddGroupVisitor, FentevoLib.Definitions.TraceAction.Insert, typeof(ActiveVisitor));
                        // Commit comes after all guests are handled, so a failure with any guest
                        // leaves the whole group uncommitted.
                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged and rolled back. The method then returns the
                        // response as built so far, without rethrowing. Only a failing rollback is
                        // rethrown, after it has been logged.
                        this.log.LogMessage(FentevoLib.Logger.Message.Exception, "AddGroupVisitor transaction exception. Trying rollback.", ex);
                        try
                        {
                            tran.Rollback();
                        }
                        catch (Exception exr)
                        {
                            this.log.LogMessage(FentevoLib.Logger.Message.Exception, "AddGroupVisitor rollback exception", exr);
                            throw;
                        }
                    }
                }
            }
            return response;
        }
        /// <summary>
        /// Marks the listed reservation guests that are still Waiting as NotArriving; missing
        /// guests and guests in any other status are skipped without an error. A reservation in
        /// ArrivalProcessed moves to DepartureConfirmed. A reservation in DepartureConfirmed
        /// becomes Finished once every one of its guests is Proccessed or NotArriving.
        /// </summary>
        [HttpPost("addons/frontdesk/groupvisitornotarriving")]
        public AddonFrontDeskAddVisitorResponse GroupVisitorNotArriving(AddonFrontDeskAddVisitorRequest request)
        {
            var response = new AddonFrontDeskAddVisitorResponse();

            using (LockManager.Locker.WriteLock())
            {
                if (!CheckFDLicence(ref response))
                {
                    return response;
                }

                var rights = new List<AdminRight>
                        {
                            new AdminRight(AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Modify, (AdminRight.MenuActions.AP_FrontDesk).ToString())
                        };

                if (!checkFrontDeskRights(rights))
                {
                    InsufficientFrontDeskRights(ref response, AdminRight.ObjectTypeEnum.Module, AdminRight.ActionsEnum.Modify, (AdminRight.MenuActions.AP_FrontDesk).ToString());
                    return response;
                }

                // Ids are processed in the order sent, and unknown ids are passed over.
                foreach (int reservationGuestId in request.ReservationGuestIds)
                {
                    HotelReservationGuest guest = HotelReservationRepository.GetHotelReservationGuestById(reservationGuestId);
                    if (guest != null)
                    {
                        if (guest.Status == HotelReservationGuest.GuestStatus.Waiting)
                        {
                            // Only Waiting guests change; a guest who has already arrived keeps
                            // their status.
                            guest.Status = HotelReservationGuest.GuestStatus.NotArriving;
                            Fentevo.Application.Repositories.Hotel.HotelReservationRepository.SaveHotelReservationGuest(guest);
                            if (guest.ReservationId > 0)
                            {
                                HotelReservation reservation = Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetHotelReservationById(guest.ReservationId);
                                if (reservation.Status == ReservationStatus.ArrivalProcessed)
                                {
                                    reservation.Status = ReservationStatus.DepartureConfirmed;
                                    HotelReservationMap.Update(reservation);
                                }
                                if (reservation.Status == ReservationStatus.DepartureConfirmed)
                                {
                                    bool allProccesed = true;
                                    List<HotelReservationGuest> guests = Fentevo.Application.Repositories.Hotel.HotelReservationRepository.GetReservationGuests(reservation.Id);
                                    // Here every guest counts, including those with a UserId,
                                    // unlike the similar check in VisitorLeave.
                                    foreach (HotelReservationGuest g in guests)
                                    {
                                        if (g.Status != HotelReservationGuest.GuestStatus.Proccessed && g.Status != HotelReservationGuest.GuestStatus.NotArriving)
                                        {
                                            allProccesed = false;
                                            break;
                                        }
                                    }
                                    if (allProccesed)
                                    {
                                        reservation.Status = ReservationStatus.Finished;
                                        HotelReservationMap.Update(reservation);
                                    }
                                }
                            }
                        }
                    }
                }

                SaveTraceMessage(ServiceIds.FrontDesk_AddGroupVisitor, FentevoLib.Definitions.TraceAction.InsertUpdate, typeof(ActiveVisitor));
            }
            return response;
        }
        /// <summary>
        /// Returns the group visit reasons that an announcement's GroupReasonId, which must be
        /// above 0, refers to.
        /// </summary>
        [HttpPost("FrontDesk/GetFDGroupVisitReasons")]
        public AddonFrontDeskVisitorAnnounceResponses GetFDGroupVisitReasons()
        {
            AddonFrontDeskVisitorAnnounceResponses response = new AddonFrontDeskVisitorAnnounceResponses();
            response.Reasons = AddonFrontDeskRepository.GetGroupVisitReasons();
            return response;
        }
        /// <summary>
        /// A DataTables-style paged list of users for a Zinc session. The departments are those of
        /// the users the caller manages for DepartmentFrontDesk. The repository pages, sorts and
        /// searches within those departments and reports one count for both totals.
        /// </summary>
        [HttpPost("json/PagedGetAccompanyingUsers")]
        public JsonResult GetAccompanyingUsers(DataTablesRequest request)
        {
            int displayStart = request.iDisplayStart;
            int displayLength = request.iDisplayLength;
            int columns = request.iColumns;
            string search = request.sSearch;
            bool isRegex = request.bRegex;
            int echo = request.sEcho;
            int sortingColumns = request.iSortingCols;
            bool isSearchable = request.bSearchable_0;
            string parameters = request.parameters;
            AddonFrontDeskUsersJsonPagedResponse response = new AddonFrontDeskUsersJsonPagedResponse();

            if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Zinc)
            {
                response.Status = (int)ServiceResponseStatus.InvalidSession;
                response.Message = "Invalid session";
                return response.JsonResultWrapped();
            }

            using (LockManager.Locker.UpgradableReadLock())
            {

                response.sEcho = echo;
                List<int> departmentIds = new List<int>();
                List<User> users = UsersRepository.GetUsersForDepartmentManager(this.sessionData.User.Id, false, AdminRight.ObjectTypeEnum.DepartmentFrontDesk);
                // Distinct keeps each department once, even when the caller manages several users
                // in it.
                departmentIds = users.Select(au => au.DepartmentId).Distinct<int>().ToList<int>();
                Fentevo.Domain.MinimalUser[] data;
                int iTotalRecords = 0;
                Dictionary<string, string> parsedParameters = JUtils.SplitStringParameter(parameters);
                parsedParameters.Add("iColumns", columns.ToString());
                AddonFrontDeskRepository.GetAccompanyingUsers(displayStart, displayLength, sortingColumns, search, isRegex, departmentIds, parsedParameters, out data, ref iTotalRecords);
                response.aaData = data;
                response.iTotalDisplayRecords = iTotalRecords;
                response.iTotalRecords = iTotalRecords;

                return response.JsonResultWrapped();
            }
        }

        #region "helpers"
        /// <summary>
        /// Returns true when the FDesk Guest license is present.
        /// </summary>
        bool CheckFDLicence()
        {
            if (!CodeksConfigManager.haveLicense(LicenseProductIndices.FDesk, (int)FrontDeskLicenseTypes.Guest))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When the license is absent, writes the NoLicense status and message into the add-visitor
        /// response and returns false. Otherwise the response is left as it was.
        /// </summary>
        bool CheckFDLicence(ref AddonFrontDeskAddVisitorResponse fdr)
        {
            if (!CheckFDLicence())
            {
                fdr.Status = (int)ServiceResponseStatus.NoLicense;
                fdr.Message = "csm_you_do_not_have_license_for_this_product";
                fdr.Translated = false;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Common validation for adding and updating a visitor. Status is set to Success first, and
        /// each failure overwrites it, so the last failure decides the status while all failures
        /// are collected as lines in ClientMessage. A wrong session type does not stop the field
        /// checks. Example: a guest with an empty first name and an empty visitto gets BadRequest,
        /// with the parts: name key, required key, "\n", visit-to key, required key.
        /// </summary>
        bool checkFrontDeskDataBasic(AddonFrontDeskAddVisitorRequest request, ref AddonFrontDeskAddVisitorResponse fdr)
        {
            bool res = true;
            fdr.Status = (int)ServiceResponseStatus.Success;
            if (CurrentSessionType != FentevoLib.Definitions.SessionTypes.Fentevo)
            {
                newClientMessageLine(ref fdr);
                fdr.Status = (int)ServiceResponseStatus.AuthenticationError;
                fdr.AddMessagePart(new MessageToTranslate("am_fd_invalid_session"));
                fdr.Message = "Error";
                res = false;
            }
            // Creates the message list, or adds a separator after a session error, so the field
            // checks can append their parts.
            newClientMessageLine(ref fdr);
            if (request.VisitorType == ActiveVisitorType.Visitor)
            {
                // null and the empty string both count as missing; a name made of spaces is
                // accepted.
                if (request.Firstname == null || request.Firstname == string.Empty)
                {
                    newClientMessageLine(ref fdr);
                    fdr.Status = (int)ServiceResponseStatus.BadRequest;
                    fdr.AddMessagePart(new MessageToTranslate("mm_required_name"));
                    fdr.AddMessagePart(new MessageToTranslate("am_is_required_field"));
                    fdr.Message = "Error";
                    res = false;
                }
                if (request.Lastname == null || request.Lastname == string.Empty)
                {
                    newClientMessageLine(ref fdr);
                    fdr.Status = (int)ServiceResponseStatus.BadRequest;
                    fdr.AddMessagePart(new MessageToTranslate("mm_required_last_name"));
                    fdr.AddMessagePart(new MessageToTranslate("am_is_required_field"));
                    fdr.Message = "Error";
                    res = false;
                }
                if (request.visitto == null || request.visitto == string.Empty)
                {
                    newClientMessageLine(ref fdr);
                    fdr.Status = (int)ServiceResponseStatus.BadRequest;
                    fdr.AddMessagePart(new MessageToTranslate("am_fd_visit_to_person_required"));
                    fdr.AddMessagePart(new MessageToTranslate("am_is_required_field"));
                    fdr.Message = "Error";
                    res = false;
                }
            }
            else if (request.VisitorType == ActiveVisitorType.Master)
            {
                // No checks
            }
            // A message list that is still empty is reset to null, so a clean reply carries no
            // ClientMessage.
            if (fdr.ClientMessage != null && fdr.ClientMessage.Count == 0) fdr.ClientMessage = null;
            return res;
        }



        /// <summary>
        /// Full validation for AddVisitor: it runs the basic checks and, only if they pass, the
        /// time, card and access-group rules.
        /// </summary>
        bool checkFrontDeskData(AddonFrontDeskAddVisitorRequest request, ref AddonFrontDeskAddVisitorResponse fdr)
        {
            bool res = checkFrontDeskDataBasic(request, ref fdr);
            if (res)
            {
                if (request.VisitorType == ActiveVisitorType.Visitor)
                {
                    // The arrival time must lie within the last hour. At 10:00 a TimeIn from 09:00
                    // to 10:00 is accepted, while 08:59 or 10:01 is rejected.
                    if (request.TimeIn < DateTime.Now.AddHours(-1) || request.TimeIn > DateTime.Now)
                    {
                        newClientMessageLine(ref fdr);
                        fdr.Status = (int)ServiceResponseStatus.InvalidData;
                        fdr.AddMessagePart(new MessageToTranslate("am_fd_arrival_required"));
                        fdr.AddMessagePart(new MessageToTranslate("csm_is_missing_or_invalid"));
                        fdr.Message = "Error";
                        res = false;
                    }
                    // Dates are compared without their time, so a leave time earlier on the same
                    // day as the arrival still passes.
                    if (request.TimeOut.Date < request.TimeIn.Date)
                    {
                        newClientMessageLine(ref fdr);
                        fdr.Status = (int)ServiceResponseStatus.InvalidData;
                        fdr.AddMessagePart(new MessageToTranslate("am_fd_leave_required"));
                        fdr.AddMessagePart(new MessageToTranslate("csm_is_missing_or_invalid"));
                        fdr.Message = "Error";
                        res = false;
                    }
                    // Only the empty string is rejected here; "0" is the no-card value and passes.
                    if (request.Card == string.Empty)
                    {
                        newClientMessageLine(ref fdr);
                        fdr.Status = (int)ServiceResponseStatus.BadRequest;
                        fdr.AddMessagePart(new MessageToTranslate("mm_card_required"));
                        fdr.AddMessagePart(new MessageToTranslate("am_is_required_field"));
                        fdr.Message = "Error";
                        res = false;
                    }
                    // A real card needs an access group id of 1 or more.
                    if (request.Card != "0" && request.AccessGroup < 1)
                    {
                        newClientMessageLine(ref fdr);
                        fdr.Status = (int)ServiceResponseStatus.BadRequest;
                        fdr.AddMessagePart(new MessageToTranslate("mm_access_group_required"));
                        fdr.AddMessagePart(new MessageToTranslate("am_is_required_field"));
                        fdr.Message = "Error";
                        res = false;
                    }
                }
                else if (request.VisitorType == ActiveVisitorType.Master)
                {
                    // A Master check-in without an arrival time gets the current time written into
                    // the request, and AddVisitor then stores that time.
                    if (request.TimeIn == DateTime.MinValue)
                    {
                        request.TimeIn = DateTime.Now;
                    }
                    // These Master messages are added without newClientMessageLine, so no
                    // separators are placed between them.
                    if (request.VisitorId <= 0)
                    {
                        fdr.Status = (int)ServiceResponseStatus.BadRequest;
                        fdr.AddMessagePart(new MessageToTranslate("csm_you_must_select_user"));
                        fdr.Message = "Error";
                        res = false;
                    }
                    if (request.Card == string.Empty)
                    {
                        fdr.Status = (int)ServiceResponseStatus.BadRequest;
                        fdr.AddMessagePart(new MessageToTranslate("mm_card"));
                        fdr.AddMessagePart(new MessageToTranslate("am_is_required_field"));
                        fdr.Message = "Error";
                        res = false;
                    }
                }
                if (fdr.ClientMessage != null && fdr.ClientMessage.Count == 0) fdr.ClientMessage = null;
            }
            return res;
        }

        /// <summary>
        /// Starts the message list or, if parts already exist, adds a "\n" part so the next message
        /// begins on a new line.
        /// </summary>
        void newClientMessageLine(ref AddonFrontDeskAddVisitorResponse fdr)
        {
            if (fdr.ClientMessage == null) fdr.ClientMessage = new List<MessageToTranslate>();
            else if (fdr.ClientMessage.Count > 0) fdr.AddMessagePart(new MessageToTranslate("\n", true));
        }
        bool checkTimeOutForVisitor(AddonFrontDeskVisitorLeaveRequest request, ref AddonFrontDeskActiveVisitorsResponse r)
        {
            DateTime time = request.TimeOut;
            int id = request.ActiveVisitorId;

            return true;
        }

        /// <summary>
        /// Compares the card string exactly, case included, against each record returned by
        /// GetActiveVisitors(). On the first match, name becomes "Lastname Firstname" and the
        /// result is false. Each call loads that list again under a read lock.
        /// </summary>
        private bool isCardAvailable(string card, out string name)
        {
            using (LockManager.Locker.ReadLock())
            {
                bool res = true;
                name = "";
                List<Fentevo.Domain.ActiveVisitor> activeVisitors = Fentevo.Application.Repositories.AddonFrontDeskRepository.GetActiveVisitors();
                foreach (var item in activeVisitors)
                {
                    if (item.Card == card)
                    {
                        name = item.Lastname + " " + item.Firstname;
                        res = false;
                        break;
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Keeps the users whose card is free and who are not blocked, in their original order.
        /// isCardAvailable runs once per card, so the active list is loaded once per card.
        /// </summary>
        List<User> UseOnlyAvailibleCards(List<User> cards)
        {
            List<User> availibleCards = new List<User>();
            foreach (var item in cards)
            {
                string name = "";
                if (isCardAvailable(item.Card, out name) && item.Blocked == false)
                {
                    availibleCards.Add(item);
                }
            }
            return availibleCards;
        }

        /// <summary>
        /// An any-of check: it returns true as soon as the session ACL grants one listed right, and
        /// false for an empty list.
        /// </summary>
        bool checkFrontDeskRights(List<AdminRight> rights)
        {
            foreach (var r in rights)
            {
                if (sessionData.ACL.HasRight(r.ObjectType, r.Action, r.ObjectId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Validates an access group for a front-desk check-in: it must exist, be of Visitor type
        /// and pass CheckAccessGroupRights at revisionDate. On failure the response is filled by
        /// its SetMessage helper, and that helper's return value is returned. true means all three
        /// checks passed.
        /// </summary>
        bool CheckFrontDeskAccessGroupRights(ServiceResponseBase response, int groupId, DateTime revisionDate)
        {
            var accGroup = AccessGroupsRepository.Get(groupId);

            if (accGroup == null)
                return response.SetMessageObjectNotFound((int)ServiceResponseStatus.ObjectNotFound, "AccessesCollection", groupId);

            if (accGroup.Type != AccessCollectionType.Visitor)
                return response.SetMessageArgumentOutOfRange((int)ServiceResponseStatus.ArgumentOutOfRange, "Type", accGroup.Type);

            Domain.Access badAccess;

            // badAccess is the access that failed the check, and its Place goes into the rights
            // message.
            if (!CheckAccessGroupRights(groupId, revisionDate, out badAccess))
                return response.SetMessageInsufficientRights((int)ServiceResponseStatus.InsufficientRights, AdminRight.ObjectTypeEnum.Place.ToString(), AdminRight.ActionsEnum.Read.ToString(), badAccess.Place.ToString());

            return true;
        }



        #endregion

        #region InsufficientFrontDeskRights
        /// <summary>
        /// Five overloads with the same body, one for each response type used here. The message is
        /// plain text of the form "User does not have required right Read on object Module [id]",
        /// and Translated is set to true.
        /// </summary>
        void InsufficientFrontDeskRights(ref AddonFrontDeskActiveVisitorsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)ServiceResponseStatus.InsufficientRights;
            string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
        void InsufficientFrontDeskRights(ref AddonFrontDeskCardsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)ServiceResponseStatus.InsufficientRights;
            string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
        void InsufficientFrontDeskRights(ref AddonFrontDeskAddVisitorResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)ServiceResponseStatus.InsufficientRights;
            string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
        void InsufficientFrontDeskRights(ref AddonFrontDeskFrequentVisitorsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)ServiceResponseStatus.InsufficientRights;
            string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
        void InsufficientFrontDeskRights(ref AddonFrontDeskEventsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)ServiceResponseStatus.InsufficientRights;
            string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
        #endregion
    }

}
