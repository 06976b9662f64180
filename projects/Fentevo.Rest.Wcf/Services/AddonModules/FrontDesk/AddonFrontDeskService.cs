/*
 * Runs the front-desk operations: checking visitors and employees in and out, listing active and
 * frequent visitors, handing out free visitor and replacement cards, and managing visitor
 * announcements, which are stored as hotel reservations with reservation guests. Most public
 * operations pass the same gates first: session type, FrontDesk licence and front-desk admin
 * rights. They then take the shared LockManager lock, a write lock for changes and an upgradable
 * read lock for queries, before calling repositories and maps. Check-in and leave paths keep the
 * ActiveVisitor row, the related user or Visitor record and the reservation guest with its
 * reservation status in step. They push access to HardwareManager whenever a real card, not the
 * default "0", is involved. The validation helpers collect translatable message parts into the
 * response instead of stopping at the first error, and announcement create, update and process
 * calls end by building a mail and writing a trace message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLibEX;
using Fentevo.Application.Managers;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Rest.Shared.Requests;
using Fentevo.DAL;
using PelmeRia;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;
namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    /// <summary>
    /// The only state the class keeps between calls is the logger below. Every operation reads the
    /// caller's identity, session type and rights from the current session each time it runs, so
    /// the same request can give different results for an admin session and a user session.
    /// </summary>
    class AddonFrontDeskService : ServiceBase, IAddonFrontDeskService
    {
        /// <summary>
        /// Used only by AddGroupVisitor, to record an exception in its transaction and any
        /// exception raised while rolling that transaction back.
        /// </summary>
        IMessageLog log = MessageLogFactory.GetMessageLogger();
        public AddonFrontDeskService()
        {
        }

        /// <summary>
        /// Checks in one visitor or employee. The gates run in this order: FrontDesk licence, New
        /// right on the new-visitor menu, then checkFrontDeskData, which fills r with every
        /// validation error it finds. After that the card is checked for type and availability. A
        /// new Visitor row is stored for an unknown person without an Id. The ActiveVisitor row is
        /// inserted, the card access goes to the hardware, and the linked user record is written
        /// back. Every failure leaves its status and messages in r, and r is returned.
        /// </summary>
        public AddonFrontDeskAddVisitorResponse AddVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            AddonFrontDeskAddVisitorResponse r = new AddonFrontDeskAddVisitorResponse();
            // The write lock covers the whole sequence, from the card checks through the insert
            // and the hardware call. Any other caller that takes the same lock therefore cannot
            // check in the same card between the isCardAvailable test and ActiveVisitorMap.Insert.
            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
                {
                    List<AdminRight> rights = new List<AdminRight>();
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.New, AdminRight.MenuActions.menuNewVisitor.ToString()));
                    // checkFrontDeskRights succeeds if the session holds any one right in the
                    // list. Here the list holds a single right, so the New action on the
                    // new-visitor menu is required.
                    if (!checkFrontDeskRights(rights))//Check if user has rights to use front-desk module
                    {
                        InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.New, AdminRight.MenuActions.menuNewVisitor.ToString());
                    }
                    else
                    {
                        // On failure checkFrontDeskData has already set r.Status, r.Message and
                        // the client message parts. Execution then skips to the final return and
                        // nothing is written.
                        if (checkFrontDeskData(request, ref r))//Check if data transferred is valid
                        {
                            User u = UsersRepository.FindByCardNumber(request.Card);
                            // "0" is the default card and bypasses this check. Any other number
                            // must belong to an existing user whose CardType is VisitorCard or
                            // SecondVisitorCard. For example, a card that belongs to an ordinary
                            // employee gets InvalidUserCard with the parts "mm_card", the number
                            // and "csm_not_fd_card".
                            if (request.Card != "0" && (u == null || (u.CardType != UserCardType.SecondVisitorCard && u.CardType != UserCardType.VisitorCard)))
                            {
                                r.Status = (int)StatusCodes.InvalidUserCard;
                                r.ClientMessage = new List<MessageToTranslate>();
                                r.AddMessagePart(new MessageToTranslate("mm_card", false));
                                r.AddMessagePart(new MessageToTranslate(request.Card, true));
                                r.AddMessagePart(new MessageToTranslate("csm_not_fd_card", false));
                                return r;
                            }

                            // An unknown person without a stored Visitor record gets a new Visitor
                            // marked IsFrontDeskVisitor. Its generated Id is then copied into
                            // request.VisitorId, so the ActiveVisitor inserted below points to
                            // this new row. A request with VisitorId above zero reuses the
                            // existing Visitor and skips this insert.
                            if (request.VisitorType == ActiveVisitorType.UnknownPerson && !(request.VisitorId > 0))
                            {
                                Visitor vis = new Visitor();
                                vis.Firstname = request.Firstname;
                                vis.Lastname = request.Lastname;
                                vis.BirthDate = request.BirthDate;
                                vis.Address = request.Address;
                                vis.Document = request.Document;
                                vis.DocumentNumber = request.DocumentNumber;
                                vis.City = request.City;
                                vis.PostCode = request.PostCode;
                                vis.Country = request.Country;
                                vis.Company = request.Company;
                                vis.visitoid = request.visitoid;
                                vis.visitto = request.visitto;
                                vis.Comments = request.Comments;
                                vis.IsFrontDeskVisitor = true;
                                VisitorMap.Insert(vis);
                                request.VisitorId = vis.Id;
                            }
                            // Taken once, before any insert, and passed to HardwareManager as the
                            // change time for this check-in.
                            DateTime lastUserChangeTime = DateTime.Now; //Time for last user change

                            // For an employee, VisitorId is a user Id. The user must exist, and
                            // the request's names are replaced by the names on the user record, so
                            // the ActiveVisitor shows the stored names whatever the client sent.
                            if (request.VisitorType == ActiveVisitorType.Employee)
                            {
                                User user = UsersRepository.GetUserIfSet(request.VisitorId);
                                if (user == null)
                                {
                                    r.Status = (int)StatusCodes.UnknownUserId;
                                    r.Message = "Failed, unknown user. Id=" + request.VisitorId;
                                    return r;

                                }

                                request.Lastname = user.Lastname;
                                request.Firstname = user.Firstname;
                            }

                            string name = "";
                            // A real card already held by an active visitor is refused.
                            // isCardAvailable returns the holder as "Lastname Firstname", which is
                            // added to the message. This branch does not return early; it just
                            // skips the insert in the else block, and r is returned at the end.
                            if (request.Card != "0" && !isCardAvailable(request.Card, out name))
                            {
                                r.Status = (int)StatusCodes.CardIsInUse;
                                r.ClientMessage = new List<MessageToTranslate>();
                                r.AddMessagePart(new MessageToTranslate("mm_card", false));
                                r.AddMessagePart(new MessageToTranslate(request.Card, true));
                                r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                                r.AddMessagePart(new MessageToTranslate(name, true));
                            }
                            else
                            {
                                ActiveVisitor newVisitor = new ActiveVisitor();
                                // Comments are stored as an empty string rather than null on the
                                // active visitor row.
                                if (request.Comments == null)
                                {
                                    request.Comments = string.Empty;
                                }

                                newVisitor.VisitorId = request.VisitorId;
                                newVisitor.PresentStatus = true;
                                newVisitor.Firstname = request.Firstname;
                                newVisitor.Lastname = request.Lastname;
                                newVisitor.BirthDate = request.BirthDate;
                                newVisitor.Address = request.Address;
                                newVisitor.Document = request.Document;
                                newVisitor.DocumentNumber = request.DocumentNumber;
                                newVisitor.City = request.City;
                                newVisitor.PostCode = request.PostCode;
                                newVisitor.Country = request.Country;
                                newVisitor.Company = request.Company;
                                newVisitor.visitoid = request.visitoid;
                                newVisitor.visitto = request.visitto;
                                newVisitor.Comments = request.Comments;
                                newVisitor.TimeIn = request.TimeIn;
                                newVisitor.TimeOut = request.TimeOut;
                                newVisitor.Card = request.Card;
                                newVisitor.AccessGroup = request.AccessGroup;
                                newVisitor.VisitorType = request.VisitorType;
                                // Every ActiveVisitor created in this file, here and in
                                // AddGroupVisitor, is given UserIDType.Kind9 as its card type.
                                newVisitor.CardType = UserIDType.Kind9;
                                newVisitor.LastChange = DateTime.Now;
                                // The insert gives newVisitor its Id, which the trace message
                                // below records. PresentStatus true marks the row as currently on
                                // site.
                                ActiveVisitorMap.Insert(newVisitor);
                                newVisitor.TimeOut = request.TimeOut;
                                newVisitor.Firstname = request.Firstname;
                                newVisitor.Lastname = request.Lastname;
                                SaveTraceMessage(ServiceIds.AddonFrontDeskAddVisitor, TraceAction.Update, typeof(Visitor), newVisitor.Id);

                                // Hardware access is pushed only for a physical card. A visitor on
                                // the default card "0" exists only in the database and gets no
                                // reader access.
                                if (newVisitor.Card != "0")
                                {
                                    HardwareManager.Instance.SetNewUserAccess(newVisitor, lastUserChangeTime, sessionData.Owner); //Card has to be set only if request card was not default
                                }

                                // After check-in the related user record is written back through
                                // UsersRepository.Update. For an employee this is the user with
                                // VisitorId. For an unknown person it is the user that owns the
                                // card, if there is one, which is always the case for a non-"0"
                                // card because of the card check above.
                                switch (request.VisitorType)
                                {
                                    case ActiveVisitorType.Employee:
                                        User user = UsersRepository.GetUserIfSet(request.VisitorId);
                                        UsersRepository.Update(
                                            user
                                        );
                                        break;
                                    case ActiveVisitorType.UnknownPerson:
                                        User u2 = UsersRepository.FindByCardNumber(newVisitor.Card);
                                        if (u2 != null)
                                        {
                                            UsersRepository.Update(
                                                u2
                                            );
                                        }
                                        break;
                                }
                            }
                        }

                    }
                }
                else
                {
                    r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                    r.Translated = false;
                    r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                }
            }
            return r;
        }

        /// <summary>
        /// Edits an active visitor's personal data. Unlike AddVisitor it needs the Edit right and
        /// runs only checkFrontDeskDataBasic, so the arrival time, card and access group rules do
        /// not apply. Only names, address, city, company, comments, document fields and visitto are
        /// copied. Card, times, access group, birth date, post code and country on the stored row
        /// stay unchanged.
        /// </summary>
        public AddonFrontDeskAddVisitorResponse UpdateVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            AddonFrontDeskAddVisitorResponse r = new AddonFrontDeskAddVisitorResponse();
            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
                {
                    List<AdminRight> rights = new List<AdminRight>();
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.menuNewVisitor.ToString()));
                    if (!checkFrontDeskRights(rights))  //Check if user has rights to use front-desk module
                    {
                        InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.menuNewVisitor.ToString());
                    }
                    else
                    {
                        if (checkFrontDeskDataBasic(request, ref r))    //Check if data transferred is valid
                        {
                            // request.VisitorId is used here as the Id passed to GetActiveVisitor.
                            // If nothing is found, UnknownUserId is returned and nothing is
                            // written.
                            ActiveVisitor actVis = AddonFrontDeskRepository.GetActiveVisitor(request.VisitorId);

                            if (actVis == null)
                            {
                                r.Status = (int)StatusCodes.UnknownUserId;
                                r.Message = "Failed, unknown user. Id=" + request.VisitorId;
                                return r;
                            }

                            actVis.Firstname = request.Firstname;
                            actVis.Lastname = request.Lastname;
                            actVis.Address = request.Address;
                            actVis.City = request.City;
                            actVis.Company = request.Company;
                            actVis.Comments = request.Comments;
                            actVis.Document = request.Document;
                            actVis.DocumentNumber = request.DocumentNumber;
                            actVis.visitto = request.visitto;
                            actVis.LastChange = DateTime.Now;

                            AddonFrontDeskRepository.UpdateActiveVisitor(actVis);
                            // The branch is chosen by request.VisitorType, not by the stored
                            // actVis.VisitorType. A null lookup result is skipped here, unlike in
                            // AddVisitor.
                            switch (request.VisitorType)
                            {
                                case ActiveVisitorType.Employee:
                                    User user = UsersRepository.GetUserIfSet(actVis.VisitorId);
                                    if (user != null)
                                    {
                                        UsersRepository.Update(user);
                                    }
                                    break;
                                case ActiveVisitorType.UnknownPerson:
                                    User u = UsersRepository.FindByCardNumber(actVis.Card);
                                    if (u != null)
                                    {
                                        UsersRepository.Update(u);
                                    }
                                    break;
                            }

                            // With a Lunch licence the visitor's selected meals are replaced: all
                            // existing selections are deleted first. New ones are added only when
                            // the request carries a list, so a null SelectedMeals clears every
                            // meal selection for the visitor.
                            if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.Lunch.Module, (int)SpecialItemsCodes.Lunch.DefaultCode))
                            {
                                // update visitor meals
                                Visitor visitor = LunchGuestsRepository.GetVisitorById(actVis.VisitorId);
                                LunchUserSelectedMealsRepository.DeleteForVisitor(visitor.Id);
                                if (request.SelectedMeals != null)
                                {
                                    LunchUserSelectedMealsRepository.AddForVisitor(visitor.Id, request.SelectedMeals);
                                }
                            }

                            SaveTraceMessage(ServiceIds.AddonFrontDeskUpdateVisitor, TraceAction.Update, typeof(Visitor), actVis.Id, "Visitor update");
                        }
                    }
                }
                else
                {
                    r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                    r.Translated = false;
                    r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                }
            }

            return r;
        }

        /// <summary>
        /// Lists visitors currently on site whose card the caller may see. The gates are an admin
        /// session, then the FrontDesk licence, then View on either the active-visitors or the
        /// new-visitor menu, since one right is enough. Each gate returns early with its own
        /// status.
        /// </summary>
        public AddonFrontDeskActiveVisitorsResponse GetActiveVisitors()
        {
            AddonFrontDeskActiveVisitorsResponse r = new AddonFrontDeskActiveVisitorsResponse();
            if (CurrentSessionType != SessionTypes.Admin)
            {
                r.Status = (int)StatusCodes.InvalidSession;
                r.Message = "am_fd_invalid_session";
                r.Translated = false;
                return r;
            }

            if (!CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
            {
                r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                r.Translated = false;
                return r;
            }

            List<AdminRight> rights = new List<AdminRight>();
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuActiveVisitors.ToString()));
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuNewVisitor.ToString()));
            if (!checkFrontDeskRights(rights))//Check if user has rights to use front-desk module
            {
                InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuActiveVisitors.ToString());
                return r;
            }

            // The lock and the database connection are held together while both card lists and the
            // visitor list are read.
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    List<int> allowedDepIds = sessionData.GetAllowedDepartmentIds();

                    // The visible cards are the caller's department visitor cards, plus "0", plus
                    // the replacement cards, with duplicates removed. For example, visitor cards
                    // {A, B} and second cards {B, C} give {A, B, 0, C}, so visitors on the default
                    // card are shown to every caller.
                    List<string> cards = AddonFrontDeskRepository.GetUsersByCardType(UserCardType.VisitorCard, allowedDepIds).Select(u => u.Card).ToList();
                    cards.Add("0"); //Everyone may use visitor with default card
                    List<string> secondCards = AddonFrontDeskRepository.GetUsersByCardType(UserCardType.SecondVisitorCard, allowedDepIds).Select(u => u.Card).ToList();

                    cards.AddRange(secondCards);
                    cards = cards.Distinct().ToList();

                    // get active visitors
                    r.ActiveVisitors = AddonFrontDeskRepository.GetActiveVisitors(cards, loadCardUserAndDepartment: true, language: sessionData.Language);
                    // The trace is written only after the list has been loaded inside the
                    // connection scope.
                    SaveTraceMessage(ServiceIds.AddonFrontDeskGetActiveVisitors, TraceAction.View, typeof(Visitor));
                }
            }

            return r;
        }

        /// <summary>
        /// Server-side paging for the active-visitor table. sEcho is returned unchanged so the
        /// client can match the reply to its request. The paging, sorting and search values go
        /// straight to FindActiveVisitors, which fills the page and the record count. This method
        /// does not check session type, licence or rights.
        /// </summary>
        public ActiveVisitorsJsonPagedResponse PagedGetActiveVisitors(int iDisplayStart, int iDisplayLength, int iColumns, string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                ActiveVisitorsJsonPagedResponse r = new ActiveVisitorsJsonPagedResponse();
                r.sEcho = sEcho;

                Dictionary<string, string> parametersDict = JUtils.SplitStringParameter(parameters);

                // Dictionary.Add throws if the parsed parameters already contain an "iColumns"
                // key, so that key must not be part of the parameters string.
                parametersDict.Add("iColumns", iColumns.ToString());

                int out_records = 0;
                Fentevo.Domain.ActiveVisitor[] out_list;

                AddonFrontDeskRepository.FindActiveVisitors(iDisplayStart, iDisplayLength, iSortingCols,
                    sSearch, bRegex, parametersDict,
                    out out_list, ref out_records);

                SaveTraceMessage(ServiceIds.AddonFrontDeskPagedGetActiveVisitors, TraceAction.View, typeof(Visitor));

                // The same count goes into both total fields, so the client sees the filtered
                // count as the overall total.
                r.aaData = out_list;
                r.iTotalDisplayRecords = out_records;
                r.iTotalRecords = out_records;
                return r;
            }
        }

        /// <summary>
        /// Searches stored visitors by last and first name for reuse at check-in. The gate order is
        /// admin session, then the View right on the new-visitor menu, then the licence. A missing
        /// licence therefore gives NoLicenseForModuleOrSaas only after the rights check has passed.
        /// </summary>
        public AddonFrontDeskFrequentVisitorsResponse GetFrequentVisitors(AddonFrontDeskFrequentVisitorsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonFrontDeskFrequentVisitorsResponse r = new AddonFrontDeskFrequentVisitorsResponse();
                if (CurrentSessionType != SessionTypes.Admin)
                {
                    r.Status = (int)StatusCodes.InvalidSession;
                    r.Message = "am_fd_invalid_session";
                    r.Translated = false;
                    return r;
                }

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuNewVisitor.ToString()));
                if (!checkFrontDeskRights(rights))  //Check if user has rights to use front-desk module
                {
                    InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuNewVisitor.ToString());
                    return r;
                }

                if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
                {
                    // get visitors
                    r.Visitors = AddonFrontDeskRepository.GetFrequentVisitors(request.SearchLastname, request.SearchFirstname);
                    SaveTraceMessage(ServiceIds.AddonFrontDeskGetFrequentVisitors, TraceAction.View, typeof(Visitor));
                }
                else
                {
                    r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                    r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                    r.Translated = false;
                }
                return r;
            }
        }

        /// <summary>
        /// Returns the hardware events recorded for request.VisitorId, behind the same
        /// admin-session, View-right and licence gates as GetFrequentVisitors. The trace message
        /// records which visitor's events were viewed.
        /// </summary>
        public AddonFrontDeskEventsResponse GetVisitorEvents(AddonFrontDeskEventsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonFrontDeskEventsResponse r = new AddonFrontDeskEventsResponse();
                if (CurrentSessionType != SessionTypes.Admin)
                {
                    r.Status = (int)StatusCodes.InvalidSession;
                    r.Message = "am_fd_invalid_session";
                    r.Translated = false;
                    return r;
                }

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuNewVisitor.ToString()));
                if (!checkFrontDeskRights(rights))  //Check if user has rights to use front-desk module
                {
                    InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuNewVisitor.ToString());
                    return r;
                }

                if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
                {
                    // get visitor events
                    r.HardwareEvents = HardwareEventsRepository.GetVisitorEvents(request.VisitorId);
                    SaveTraceMessage(ServiceIds.AddonFrontDeskVisitEventsForVisitor, TraceAction.View, typeof(Visitor), request.VisitorId);
                }
                else
                {
                    r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                    r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                    r.Translated = false;
                }
                return r;
            }
        }

        /// <summary>
        /// Returns the visitor cards that can be handed out now. The licence is checked first, then
        /// the admin session, then View on either front-desk menu.
        /// </summary>
        public AddonFrontDeskCardsResponse GetVisitorCards()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonFrontDeskCardsResponse r = new AddonFrontDeskCardsResponse();
                if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
                {
                    if (CurrentSessionType != SessionTypes.Admin)
                    {
                        r.Status = (int)StatusCodes.InvalidSession;
                        r.Message = "am_fd_invalid_session";
                        r.Translated = false;
                        return r;
                    }

                    List<AdminRight> rights = new List<AdminRight>();
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuActiveVisitors.ToString()));
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuNewVisitor.ToString()));
                    if (!checkFrontDeskRights(rights))  //Check if user has rights to use front-desk module
                    {
                        InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.View, AdminRight.MenuActions.menuActiveVisitors.ToString());
                        return r;
                    }

                    List<int> allowedDepIds = sessionData.GetAllowedDepartmentIds();
                    // Cards are limited to the caller's allowed departments. UseOnlyAvailibleCards
                    // then drops every card held by an active visitor, so a card comes back into
                    // this list once its holder leaves.
                    List<User> visitorCards = AddonFrontDeskRepository.GetUsersByCardType(UserCardType.VisitorCard, allowedDepIds);
                    List<User> usableCards = UseOnlyAvailibleCards(visitorCards);

                    r.VisitorCards = usableCards;
                    SaveTraceMessage(ServiceIds.AddonFrontDeskGetVisitorCards, TraceAction.View, typeof(Visitor));
                }
                else
                {
                    r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                    r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                    r.Translated = false;
                }
                return r;
            }
        }

        /// <summary>
        /// Returns the access collections of type VisitorAccess that a visitor can be given. After
        /// the licence and admin-session gates it makes no rights check of its own.
        /// </summary>
        public AddonFrontDeskAccessesResponse GetVisitorAccesses()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonFrontDeskAccessesResponse r = new AddonFrontDeskAccessesResponse();
                if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
                {
                    if (CurrentSessionType != SessionTypes.Admin)
                    {
                        r.Status = (int)StatusCodes.InvalidSession;
                        r.Message = "am_fd_invalid_session";
                        r.Translated = false;
                        return r;
                    }

                    r.VisitorAccesses = AccessGroupsRepository.GetAccessCollectionsByType(AccessCollectionType.VisitorAccess);
                    SaveTraceMessage(ServiceIds.AddonFrontDeskGetVisitorAccesses, TraceAction.View, typeof(Visitor));
                }
                else
                {
                    r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                    r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                    r.Translated = false;
                }
                return r;
            }
        }

        /// <summary>
        /// Same as GetVisitorCards but for SecondVisitorCard users, and with only the licence and
        /// admin-session gates.
        /// </summary>
        public AddonFrontDeskCardsResponse GetReplacementCards()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonFrontDeskCardsResponse r = new AddonFrontDeskCardsResponse();
                if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
                {
                    if (CurrentSessionType != SessionTypes.Admin)
                    {
                        r.Status = (int)StatusCodes.InvalidSession;
                        r.Message = "am_fd_invalid_session";
                        r.Translated = false;
                        return r;
                    }

                    List<int> allowedDepIds = sessionData.GetAllowedDepartmentIds();
                    List<User> visitorCards = AddonFrontDeskRepository.GetUsersByCardType(UserCardType.SecondVisitorCard, allowedDepIds);
                    List<User> openedVisitorCards = UseOnlyAvailibleCards(visitorCards);

                    r.VisitorCards = openedVisitorCards;
                    SaveTraceMessage(ServiceIds.AddonFrontDeskGetReplacementCards, TraceAction.View, typeof(Visitor));
                }
                else
                {
                    r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                    r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                    r.Translated = false;
                }
                return r;
            }
        }

        /// <summary>
        /// Checks out the visitor with request.ActiveVisitorId. For each row found, it marks the
        /// leave, writes back the related user record, moves the linked reservation guest and
        /// reservation forward, and refreshes hardware access for real cards. It always returns the
        /// full active-visitor list when the rights check passes, even if no row matched.
        /// </summary>
        public AddonFrontDeskActiveVisitorsResponse VisitorLeave(AddonFrontDeskVisitorLeaveRequest request)
        {
            AddonFrontDeskActiveVisitorsResponse r = new AddonFrontDeskActiveVisitorsResponse();
            using (LockManager.Locker.WriteLock())
            {
                if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
                {
                    if (CurrentSessionType != SessionTypes.Admin)
                    {
                        r.Status = (int)StatusCodes.InvalidSession;
                        r.Message = "Invalid session";
                        r.Translated = false;
                        return r;
                    }

                    List<AdminRight> rights = new List<AdminRight>();
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.menuNewVisitor.ToString()));
                    if (!checkFrontDeskRights(rights))  //Check if user has rights to use front-desk module
                    {
                        InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.menuNewVisitor.ToString());
                    }
                    else
                    {
                        // GetVisitor returns a list. An Id with no rows skips straight to
                        // reloading the visitor list.
                        List<ActiveVisitor> vis = AddonFrontDeskRepository.GetVisitor(request.ActiveVisitorId);
                        if (vis.Count > 0)
                        {
                            //Time for last user change
                            DateTime lastUpdate = DateTime.Now;

                            // The leave time is always the server time; a TimeOut sent by the
                            // client is overwritten before it is used.
                            request.TimeOut = lastUpdate;
                            foreach (ActiveVisitor visitor in vis)
                            {
                                AddonFrontDeskRepository.VisitorLeave(visitor, request.TimeOut);
                                switch (visitor.VisitorType)
                                {
                                    case ActiveVisitorType.Employee:
                                        User user = UsersRepository.GetUserIfSet(visitor.VisitorId);
                                        if (user != null)
                                        {
                                            UsersRepository.Update(
                                                user
                                            );
                                        }
                                        break;
                                    case ActiveVisitorType.UnknownPerson:
                                        User u = UsersRepository.FindByCardNumber(visitor.Card);
                                        if (u != null)
                                        {
                                            UsersRepository.Update(
                                                u
                                            );
                                        }
                                        break;
                                }

                                // The guest is looked up by the request's active-visitor Id, once
                                // for each row in the loop. A visitor not checked in from a
                                // reservation has no guest, and the reservation steps are skipped.
                                HotelReservationGuest g = HotelReservationRepository.GetReservationGuestByActiveVisitorId(request.ActiveVisitorId);
                                if (g != null)
                                {
                                    g.Status = HotelReservationGuest.GuestStatus.Left;
                                    HotelReservationRepository.SaveHotelReservationGuest(g);

                                    //visitor is from reservation - update reservation status
                                    if (g.ReservationId > 0)
                                    {
                                        HotelReservation reservation = HotelReservationRepository.GetHotelReservationById(g.ReservationId);
                                        // The two ifs run one after the other, so a reservation
                                        // can go from AnnounceInProgress to AnnounceLeft and then
                                        // straight on to AnnounceProcessed in a single call.
                                        if (reservation.Status == ReservationStatus.AnnounceInProgress)
                                        {
                                            reservation.Status = ReservationStatus.AnnounceLeft;
                                            HotelReservationMap.Update(reservation);
                                        }
                                        if (reservation.Status == ReservationStatus.AnnounceLeft)
                                        {
                                            bool changeToProcessed = true;
                                            List<HotelReservationGuest> reservationGuests = HotelReservationRepository.GetReservationGuests(reservation.Id);
                                            // Only guests with UserId 0 count. The reservation
                                            // becomes AnnounceProcessed when each of them is Left
                                            // or NotArrived. For example, guests {Left,
                                            // NotArrived} close it, but {Left, CheckedIn} keep it
                                            // at AnnounceLeft.
                                            foreach (HotelReservationGuest rg in reservationGuests.Where(g1 => g1.UserId == 0))
                                            {
                                                if (rg.Status != HotelReservationGuest.GuestStatus.Left && rg.Status != HotelReservationGuest.GuestStatus.NotArrived)
                                                {
                                                    changeToProcessed = false;
                                                    break;
                                                }
                                            }
                                            if (changeToProcessed)
                                            {
                                                reservation.Status = ReservationStatus.AnnounceProcessed;
                                                HotelReservationMap.Update(reservation);
                                            }
                                        }
                                    }
                                }

                                // The hardware gets the leave with lastUpdate as its change time.
                                // Visitors on the default card "0" have nothing on the readers to
                                // change.
                                if (visitor.Card != "0")
                                {
                                    HardwareManager.Instance.SetNewUserAccess(visitor, lastUpdate, sessionData.Owner);//Card has to be set only if request card was not default
                                }
                            }
                        }

                        r.ActiveVisitors = AddonFrontDeskRepository.GetActiveVisitors();
                        SaveTraceMessage(ServiceIds.AddonFrontDeskVisitorLeave, TraceAction.Update, typeof(Visitor), request.ActiveVisitorId);
                    }
                }
                else
                {
                    r.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                    r.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                    r.Translated = false;
                }
            }
            return r;
        }

        /// <summary>
        /// Copies access from request.SourceCard to request.Card on the hardware for
        /// request.AccessGroup. It runs only when request.Card belongs to a known user. For an
        /// unknown card nothing happens and r is returned without an error status being set.
        /// </summary>
        public AddonFrontDeskAddVisitorResponse CopyUserAccess(AddonFrontDeskAddVisitorRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonFrontDeskAddVisitorResponse r = new AddonFrontDeskAddVisitorResponse();
                if (!CheckFDLicence(ref r))
                {
                    return r;
                }

                if (CurrentSessionType != SessionTypes.Admin)
                {
                    r.Status = (int)StatusCodes.InvalidSession;
                    r.Message = "Invalid session";
                    r.Translated = false;
                    return r;
                }
                User u = UsersRepository.FindByCardNumber(request.Card);
                if (u != null)
                {
                    HardwareManager.Instance.SetNewUserAccess(request.AccessGroup, request.SourceCard, request.Card, sessionData.Owner);
                    SaveTraceMessage(ServiceIds.AddonFrontDeskCopyUserAccess, TraceAction.Update, typeof(User), u.Id);
                }
                return r;
            }
        }

        /// <summary>
        /// Sets how long request.Card stays valid on the hardware for request.AccessGroup. Like
        /// CopyUserAccess, it does nothing when the card has no user.
        /// </summary>
        public AddonFrontDeskAddVisitorResponse SetUserValidDate(AddonFrontDeskAddVisitorRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonFrontDeskAddVisitorResponse r = new AddonFrontDeskAddVisitorResponse();
                if (!CheckFDLicence(ref r))
                {
                    return r;
                }

                if (CurrentSessionType != SessionTypes.Admin)
                {
                    r.Status = (int)StatusCodes.InvalidSession;
                    r.Message = "Invalid session";
                    r.Translated = false;
                    return r;
                }
                User u = UsersRepository.FindByCardNumber(request.Card);
                if (u != null)
                {
                    DateTime date;
                    // With no TimeOut in the request and a ValidTill already on the user, the
                    // existing ValidTill is kept. Otherwise validity ends at midnight after
                    // TimeOut's day: a TimeOut at 14:30 gives 00:00 of the next day. With both
                    // unset it gives the day after DateTime.MinValue.
                    if (request.TimeOut == DateTime.MinValue && u.ValidTill > DateTime.MinValue)
                    {
                        date = u.ValidTill;
                    }
                    else
                    {
                        date = request.TimeOut.Date.AddDays(1);
                    }

                    HardwareManager.Instance.SetUserValidDate(request.AccessGroup, request.Card, date, sessionData.Owner);
                    SaveTraceMessage(ServiceIds.AddonFrontDeskSetUserValidTime, TraceAction.Update, typeof(User), u.Id);
                }
                return r;
            }
        }

        /// <summary>
        /// Returns the front-desk locations for the announcement form. Admin sessions see only the
        /// locations they hold the View right on. User sessions see every location but must have a
        /// user. Any other session type gets an empty AnnounceLocation with no error status, and
        /// the trace is still written.
        /// </summary>
        public AddonFrontDeskVisitorAnnounceResponses GetVisitorAnnounceData(AddonFrontDeskVisitorAnnounceRequest request)
        {
            AddonFrontDeskVisitorAnnounceResponses r = new AddonFrontDeskVisitorAnnounceResponses();
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (CurrentSessionType == SessionTypes.Admin)
                {
                    r.AnnounceLocation = ACL.FilterList(AdminRight.ObjectTypeEnum.LocationPlace, AdminRight.ActionsEnum.View, AddonFrontDeskRepository.GetFrontDeskLocations());
                }
                else if (CurrentSessionType == SessionTypes.User)
                {
                    if (sessionData == null || sessionData.User == null)
                    {
                        r.Status = -2;
                        r.Message = "Incorrect session type or user not present";
                        return r;
                    }

                    r.AnnounceLocation = AddonFrontDeskRepository.GetFrontDeskLocations();
                }
                SaveTraceMessage(ServiceIds.AddonFrontDeskGetVisitorAnnounceData, TraceAction.View, typeof(HotelReservation));
                return r;
            }
        }

        /// <summary>
        /// Lets a logged-in user announce a visiting group. The announcement is stored as a
        /// HotelReservation and each guest as a HotelReservationGuest, with meals if a Lunch
        /// licence exists. A mail is then built. Validation failures return negative statuses: -1
        /// no data, -2 wrong session, -3 unknown target user, -6 no reason, -7 no group name, -4 no
        /// department right.
        /// </summary>
        public AddonFrontDeskVisitorAnnounceResponses AnnounceVisitorArrival(AddonFrontDeskVisitorAnnounceRequest request)
        {
            AddonFrontDeskVisitorAnnounceResponses r = new AddonFrontDeskVisitorAnnounceResponses();

            // This check runs before the lock is taken, so a request without announcement data
            // never waits on the lock.
            if (request.AnnounceData == null)
            {
                r.Status = -1;
                r.Message = "Visitor data was not present";
                return r;
            }

            using (LockManager.Locker.WriteLock())
            {
                HotelReservation VisitorAnnounce = request.AnnounceData;

                if (CurrentSessionType != SessionTypes.User)
                {
                    r.Status = -2;
                    r.Message = "Invalid session";
                    return r;
                }

                User user = UsersRepository.GetUser(VisitorAnnounce.ForUserId);
                if (user == null)
                {
                    r.Status = -3;
                    r.Message = "User does not exist.";
                    return r;
                }

                //Must have reason for visit
                if (!(VisitorAnnounce.GroupReasonId > 0))
                {
                    r.Status = -6;
                    r.Message = "Group must have reason for visit.";
                    return r;
                }

                //Must have firstname (group name)
                if (string.IsNullOrEmpty(VisitorAnnounce.Firstname))
                {
                    r.Status = -7;
                    r.Message = "Group / company name is required.";
                    return r;
                }

                // Users may announce for themselves. Announcing for someone else needs a
                // department right over that user, checked through the session.
                if (VisitorAnnounce.ForUserId != sessionData.User.Id && !sessionData.HasDepartmentRight(user))
                {
                    r.Status = -4;
                    r.Message = "User is not department manager.";
                    return r;
                }

                // The status starts at New and RequestedBy is always the caller, not the client's
                // value. SendCounter starts at 1 because a mail is built below.
                VisitorAnnounce.Status = ReservationStatus.New;
                VisitorAnnounce.RequestedBy = sessionData.User.Id;
                VisitorAnnounce.LastSendingTime = DateTime.Now;
                VisitorAnnounce.SendCounter = 1;
                // The insert must come before the guest loop, because each guest stores the new
                // reservation Id.
                HotelReservationMap.Insert(VisitorAnnounce);

                foreach (HotelReservationGuest rg in VisitorAnnounce.ReservationGuest)
                {
                    rg.ReservationId = VisitorAnnounce.Id;
                    HotelReservationRepository.SaveHotelReservationGuest(rg);
                    // Meals are inserted only after the guest is saved, because each meal is
                    // linked by rg.Id. Without a Lunch licence any meals sent are ignored.
                    if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.Lunch.Module, (int)SpecialItemsCodes.Lunch.DefaultCode) && rg.SelectedMeals != null && rg.SelectedMeals.Count > 0)
                    {
                        foreach (HotelReservationGuestMeal meal in rg.SelectedMeals)
                        {
                            meal.ReservationGuestId = rg.Id;
                            HotelReservationGuestMealMap.Insert(meal);
                        }
                    }
                }

                // Recipients is read from the announcement after buildAndSaveMail has run.
                r.SentEmail = AddonFrontDeskRepository.buildAndSaveMail(VisitorAnnounce, sessionData.User.Id, 0, false);
                r.Recipient = VisitorAnnounce.Recipients;
                SaveTraceMessage(ServiceIds.AddonFrontDeskAnnounceVisitorArrival, TraceAction.New, typeof(HotelReservation));
            }
            return r;
        }

        /// <summary>
        /// Edits an announcement. The caller must be its requester or a department manager of the
        /// user it is for. Header fields are copied, and the guest list is reconciled: guests
        /// missing from the request are removed, matching Ids are updated, and guests with Id 0 are
        /// inserted. Meals are replaced for each kept or new guest when a Lunch licence exists.
        /// </summary>
        public AddonFrontDeskVisitorAnnounceResponses UpdateVisitorArrivalAnnounce(AddonFrontDeskVisitorAnnounceRequest request)
        {
            AddonFrontDeskVisitorAnnounceResponses r = new AddonFrontDeskVisitorAnnounceResponses();

            if (request.AnnounceData == null)
            {
                r.Status = -1;
                r.Message = "Visitor data was not present";
                return r;
            }

            using (LockManager.Locker.WriteLock())
            {
                HotelReservation VisitorAnnounce = request.AnnounceData;
                if (CurrentSessionType != SessionTypes.User)
                {
                    r.Status = -2;
                    r.Message = "Invalid session";
                    return r;
                }

                //Must have reason for visit
                if (!(VisitorAnnounce.GroupReasonId > 0))
                {
                    r.Status = -6;
                    r.Message = "Group must have reason for visit.";
                    return r;
                }

                //Must have firstname (group name)
                if (string.IsNullOrEmpty(VisitorAnnounce.Firstname))
                {
                    r.Status = -7;
                    r.Message = "Group / company name is required.";
                    return r;
                }

                HotelReservation existingAnnounce = HotelReservationRepository.GetHotelReservationById(VisitorAnnounce.Id);
                // Permission comes from the stored announcement, not the request. The caller must
                // be the original requester, or the user it is for must be among the users the
                // caller manages under the FrontDeskNew right.
                if (sessionData.User.Id != existingAnnounce.RequestedBy && !UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, AdminRight.ObjectTypeEnum.FrontDeskNew).Any(u => u.Id == existingAnnounce.ForUserId))
                {
                    r.Status = -4;
                    r.Message = "User is not department manager.";
                    return r;
                }

                existingAnnounce.Firstname = VisitorAnnounce.Firstname;
                existingAnnounce.Comment = VisitorAnnounce.Comment;
                existingAnnounce.TimeIn = VisitorAnnounce.TimeIn;
                existingAnnounce.TimeOut = VisitorAnnounce.TimeOut;
                existingAnnounce.PlaceId = VisitorAnnounce.PlaceId;

                // if updated by the user the announce is for reset status to new, no reseting from department manager
                if (existingAnnounce.ForUserId == sessionData.User.Id)
                {
                    existingAnnounce.Status = ReservationStatus.New;
                    existingAnnounce.ProcessedBy = 0;
                    VisitorAnnounce.LastSendingTime = DateTime.Now;
                    VisitorAnnounce.SendCounter = 1;
                }
                HotelReservationMap.Update(existingAnnounce);

                // Guest reconciliation works by Id. For example, stored guests {5, 7} and
                // requested guests {5, 0} remove 7, update 5 and insert the new guest with Id 0.
                List<int> exisitngRgList = existingAnnounce.ReservationGuest.Select(rg => rg.Id).ToList();
                List<int> newRgList = VisitorAnnounce.ReservationGuest.Select(rg => rg.Id).ToList();

                //Remove HotelReservationGuest for VisitorAnnounce
                foreach (int rgId in exisitngRgList)
                {
                    if (!newRgList.Contains(rgId))
                    {
                        HotelReservationRepository.RemoveHotelReservationGuestById(rgId);
                    }
                }

                //save new/existing HotelReservationGuest
                foreach (int newGuestId in newRgList)
                {
                    // The requested Id list can hold 0 for new guests. Such an Id finds no stored
                    // guest and is skipped here, then handled by the Id 0 loop below.
                    HotelReservationGuest newGuest = VisitorAnnounce.ReservationGuest.FirstOrDefault(rg => rg.Id == newGuestId);
                    if (newGuest != null)
                    {
                        HotelReservationGuest existingGuest = existingAnnounce.ReservationGuest.FirstOrDefault(rg => rg.Id == newGuestId);
                        if (existingGuest != null)
                        {
                            existingGuest.Firstname = newGuest.Firstname;
                            existingGuest.Lastname = newGuest.Lastname;
                            // Names are always updated. Address, city, company, comment and
                            // document fields are copied only for a guest with UserId above zero.
                            if (existingGuest.UserId > 0)
                            {
                                existingGuest.Address = newGuest.Address;
                                existingGuest.City = newGuest.City;
                                existingGuest.Company = newGuest.Company;
                                existingGuest.Comment = newGuest.Comment;
                                existingGuest.Document = newGuest.Document;
                                existingGuest.DocumentNumber = newGuest.DocumentNumber;
                            }

                            HotelReservationRepository.SaveHotelReservationGuest(existingGuest);

                            // Meals are replaced, not merged: all stored meals for the guest are
                            // deleted, then the request's meals are inserted under the guest's Id.
                            if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.Lunch.Module, (int)SpecialItemsCodes.Lunch.DefaultCode))
                            {
                                HotelReservationRepository.DeleteHotelReservationMealsForGuest(existingGuest.Id);
                                if (newGuest.SelectedMeals != null && newGuest.SelectedMeals.Count > 0)
                                {
                                    foreach (HotelReservationGuestMeal meal in newGuest.SelectedMeals)
                                    {
                                        meal.ReservationGuestId = existingGuest.Id;
                                        HotelReservationGuestMealMap.Insert(meal);
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (HotelReservationGuest rg in VisitorAnnounce.ReservationGuest.Where(rg => rg.Id == 0))
                {
                    rg.ReservationId = existingAnnounce.Id;
                    HotelReservationRepository.SaveHotelReservationGuest(rg);

                    if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.Lunch.Module, (int)SpecialItemsCodes.Lunch.DefaultCode))
                    {
                        HotelReservationRepository.DeleteHotelReservationMealsForGuest(rg.Id);
                        if (rg.SelectedMeals != null && rg.SelectedMeals.Count > 0)
                        {
                            foreach (HotelReservationGuestMeal meal in rg.SelectedMeals)
                            {
                                meal.ReservationGuestId = rg.Id;
                                HotelReservationGuestMealMap.Insert(meal);
                            }
                        }
                    }
                }

                // The mail is built from the request's announcement object with the last argument
                // true, while AnnounceVisitorArrival passes false.
                r.SentEmail = AddonFrontDeskRepository.buildAndSaveMail(VisitorAnnounce, sessionData.User.Id, 0, true);
                SaveTraceMessage(ServiceIds.AddonFrontDeskUpdateVisitorArrivalAnnounce, TraceAction.Update, typeof(HotelReservation));
            }
            return r;
        }

        /// <summary>
        /// For a user session, returns that user's announcements from one month before now up to
        /// the present, together with all front-desk locations.
        /// </summary>
        public AddonFrontDeskVisitorAnnounceResponses GetVisitorArrivalData(AddonFrontDeskVisitorAnnounceRequest request)
        {
            AddonFrontDeskVisitorAnnounceResponses r = new AddonFrontDeskVisitorAnnounceResponses();
            if (CurrentSessionType != SessionTypes.User)
            {
                r.Status = -2;
                r.Message = "Invalid session";
                return r;
            }

            using (LockManager.Locker.UpgradableReadLock())
            {
                r.VisitorAnnounce = AddonFrontDeskRepository.GetVisitorAnnouncesForUser(sessionData.User, DateTime.Now.AddMonths(-1));
                r.AnnounceLocation = AddonFrontDeskRepository.GetFrontDeskLocations();
                SaveTraceMessage(ServiceIds.AddonFrontDeskGetVisitorArrivalData, TraceAction.View, typeof(HotelReservation));
                return r;
            }
        }

        /// <summary>
        /// Changes an announcement's status for a user session. Approve and reject need the caller
        /// to manage the target user, or to be the target and hold FDProccessOwnVisitorAnnounces.
        /// AnnounceWaitingApproval needs the caller to be both target and requester. For any other
        /// action nothing is changed, but the mail and trace below still run.
        /// </summary>
        public AddonFrontDeskVisitorAnnounceResponses ProcessVisitorAnnounce(AddonFrontDeskVisitorAnnounceRequest request)
        {
            AddonFrontDeskVisitorAnnounceResponses r = new AddonFrontDeskVisitorAnnounceResponses();
            using (LockManager.Locker.WriteLock())
            {
                if (CurrentSessionType != SessionTypes.User)
                {
                    r.Status = -2;
                    r.Message = "Invalid session";
                    return r;
                }

                if (sessionData == null || sessionData.User == null)
                {
                    r.Status = -2;
                    r.Message = "Incorrect session type or user not present";
                    return r;
                }

                HotelReservation hr = HotelReservationRepository.GetHotelReservationById(request.AnnounceId);

                switch (request.AnnounceAction)
                {
                    case ReservationStatus.AnnounceApproved:
                    case ReservationStatus.AnnounceRejected:
                        {
                            // Refused when the target is someone else whom the caller does not
                            // manage, or when the target is the caller without
                            // FDProccessOwnVisitorAnnounces. A manager may therefore approve for
                            // team members, but a user may approve their own announcement only
                            // with that flag.
                            if ((hr.ForUserId != sessionData.User.Id && !UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, AdminRight.ObjectTypeEnum.FrontDeskNew).Any(u => u.Id == hr.ForUserId)) || (hr.ForUserId == sessionData.User.Id && !sessionData.User.FDProccessOwnVisitorAnnounces))
                            {
                                r.Status = -4;
                                r.Message = "User is not department manager.";
                                return r;
                            }

                            hr.Status = request.AnnounceAction;
                            hr.ProcessedBy = sessionData.User.Id;
                            HotelReservationMap.Update(hr);

                            // Lunches are ordered only on approval with a Lunch licence, guest by
                            // guest. A failed order sets status 10 and a message but does not stop
                            // the loop, so the other guests still get their orders.
                            if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.Lunch.Module, (int)SpecialItemsCodes.Lunch.DefaultCode) &&
                                request.AnnounceAction == ReservationStatus.AnnounceApproved &&
                                hr.ReservationGuest != null && hr.ReservationGuest.Count > 0)
                            {
                                foreach (HotelReservationGuest rg in hr.ReservationGuest)
                                {
                                    Visitor visitor = null;
                                    if (!LunchGuestsRepository.OrderLunchesForGuests(rg, hr.ForUserId, ref visitor))
                                    {
                                        r.Message = "One or more lunch orders are after ordering limit";
                                        r.Status = 10;
                                    }
                                    // When the order creates or returns a Visitor, its Id is
                                    // stored on the guest so later check-in can reuse it.
                                    if (visitor != null)
                                    {
                                        rg.VisitorId = visitor.Id;
                                        HotelReservationGuestMap.Update(rg);
                                    }
                                }
                            }
                        }
                        break;
                    case ReservationStatus.AnnounceWaitingApproval:
                        {
                            User user = sessionData.User;
                            // Only the user who both requested the announcement and is its target
                            // may move it to AnnounceWaitingApproval. Anyone else gets -5.
                            if (hr.ForUserId != user.Id || !(hr.RequestedBy == user.Id))
                            {
                                r.Status = -5;
                                r.Message = "User is not allowed to cancel announce request";
                                return r;
                            }

                            hr.Status = request.AnnounceAction;
                            HotelReservationMap.Update(hr);
                        }
                        break;
                }
                r.SentEmail = AddonFrontDeskRepository.buildAndSaveMail(hr, sessionData.User.Id, 0, false);
                r.Recipient = hr.Recipients;
                SaveTraceMessage(ServiceIds.AddonFrontDeskSetVisitorAnnounceStatus, TraceAction.Update, typeof(HotelReservation));
            }
            return r;
        }

        /// <summary>
        /// Returns approved announcements between FromTime and ToTime for the places the caller may
        /// view, together with the front-desk locations.
        /// </summary>
        public AddonFrontDeskVisitorAnnounceResponses GetConfirmedVisitorAnnounces(AddonFrontDeskVisitorAnnounceRequest request)
        {
            AddonFrontDeskVisitorAnnounceResponses r = new AddonFrontDeskVisitorAnnounceResponses();
            using (LockManager.Locker.UpgradableReadLock())
            {
                Session session = sessionData;
                List<int> filter_departmentIds = new List<int>();
                List<Place> locations = PlacesRepository.All();
                // A SuperHero admin gets every place Id. Other admins get only places passing the
                // View check on LocationPlace, so an admin with none gets an empty Id list.
                if (!session.Admin.SuperHero)
                {
                    List<Place> filter_Places = ACL.FilterList(AdminRight.ObjectTypeEnum.LocationPlace, AdminRight.ActionsEnum.View, locations);
                    filter_departmentIds = filter_Places.Select(pl => pl.Id).ToList();
                }
                else
                {
                    filter_departmentIds = locations.Select(pl => pl.Id).ToList();
                }

                r.VisitorAnnounce = AddonFrontDeskRepository.GetConfirmedVisitorAnnounces(request.FromTime, request.ToTime, filter_departmentIds);
                r.AnnounceLocation = AddonFrontDeskRepository.GetFrontDeskLocations();
                SaveTraceMessage(ServiceIds.AddonFrontDeskGetCheckedInVisitors, TraceAction.View, typeof(HotelReservation));
                return r;
            }
        }

        /// <summary>
        /// Checks in a group, or a single person, against a reservation. It can create a new
        /// approved reservation from AnnounceData, or use GroupReservationId. It builds one new
        /// guest or loads the listed guests, then inserts one ActiveVisitor per guest and moves
        /// guest and reservation states forward. The session, licence and rights gates run before
        /// the lock. All writes share one database transaction.
        /// </summary>
        public AddonFrontDeskAddVisitorResponse AddGroupVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            AddonFrontDeskAddVisitorResponse r = new AddonFrontDeskAddVisitorResponse();
            if (CurrentSessionType != SessionTypes.Admin)
            {
                r.Status = (int)StatusCodes.InvalidSession;
                r.Message = "am_fd_invalid_session";
                r.Translated = false;
                return r;
            }

            if (!CheckFDLicence(ref r))
            {
                return r;
            }

            List<AdminRight> rights = new List<AdminRight>();
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.New, AdminRight.MenuActions.menuNewVisitor.ToString()));
            if (!checkFrontDeskRights(rights))//Check if user has rights to use front-desk module
            {
                InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.New, AdminRight.MenuActions.menuNewVisitor.ToString());
                return r;
            }

            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    // Every early return inside this try leaves the block before
                    // transaction.Commit() is reached.
                    try
                    {
                        User u = UsersRepository.FindByCardNumber(request.Card);
                        // Same card rule as AddVisitor: "0" is always accepted, any other card
                        // must belong to a VisitorCard or SecondVisitorCard user.
                        if (request.Card != "0" && (u == null || (u.CardType != UserCardType.SecondVisitorCard && u.CardType != UserCardType.VisitorCard)))
                        {
                            r.Status = (int)StatusCodes.InvalidUserCard;
                            r.ClientMessage = new List<MessageToTranslate>();
                            r.AddMessagePart(new MessageToTranslate("mm_card", false));
                            r.AddMessagePart(new MessageToTranslate(request.Card, true));
                            r.AddMessagePart(new MessageToTranslate("csm_not_fd_card", false));
                            return r;
                        }


                        //Time for last user change
                        DateTime lastUpdate = DateTime.Now;

                        string name = "";
                        if (request.Card != "0" && !isCardAvailable(request.Card, out name))
                        {
                            r.Status = (int)StatusCodes.CardIsInUse;
                            r.ClientMessage = new List<MessageToTranslate>();
                            r.AddMessagePart(new MessageToTranslate("mm_card", false));
                            r.AddMessagePart(new MessageToTranslate(request.Card, true));
                            r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                            r.AddMessagePart(new MessageToTranslate(name, true));
                            return r;
                        }

                        int reservationGroupId = 0;
                        // A GroupReservationId of 0 means a walk-in group. A reservation is
                        // created already AnnounceApproved, with RequestedBy set to the target
                        // user, after the same -3, -6 and -7 checks as an announcement plus a
                        // required PlaceId (-8).
                        if (request.GroupReservationId == 0)
                        {
                            HotelReservation VisitorAnnounce = request.AnnounceData;

                            User user = UsersRepository.GetUser(VisitorAnnounce.ForUserId);
                            if (user == null)
                            {
                                r.Status = -3;
                                r.Message = "User does not exist.";
                                return r;
                            }

                            //Must have reason for visit
                            if (!(VisitorAnnounce.GroupReasonId > 0))
                            {
                                r.Status = -6;
                                r.Message = "Group must have reason for visit.";
                                return r;
                            }

                            //Must have firstname (group name)
                            if (string.IsNullOrEmpty(VisitorAnnounce.Firstname))
                            {
                                r.Status = -7;
                                r.Message = "Group / company name is required.";
                                return r;
                            }

                            //Visitor must have location
                            if (VisitorAnnounce.PlaceId == 0)
                            {
                                r.Status = -8;
                                r.Message = "Cannot check-in visitor without FrontDesk location.";
                                return r;
                            }

                            VisitorAnnounce.Status = ReservationStatus.AnnounceApproved;
                            VisitorAnnounce.RequestedBy = VisitorAnnounce.ForUserId;
                            VisitorAnnounce.LastSendingTime = DateTime.Now;
                            VisitorAnnounce.SendCounter = 1;
                            HotelReservationMap.Insert(VisitorAnnounce);
                            reservationGroupId = VisitorAnnounce.Id;
                        }
                        else
                        {
                            // A given reservation Id is used as it is, without loading or checking
                            // it.
                            reservationGroupId = request.GroupReservationId;
                        }

                        r.GroupAnnounceId = reservationGroupId;


                        List<HotelReservationGuest> reservationGuests = new List<HotelReservationGuest>();
                        // With no guest Ids, one TravellerInGroup guest is built from the
                        // request's personal data, with meals only under a Lunch licence.
                        // Otherwise each distinct listed guest must exist (-11) and still be New
                        // (-12). For example, Ids {4, 4, 9} load guests 4 and 9 once each.
                        if (request.ReservationGuestIds.Count == 0)
                        {
                            HotelReservationGuest reservationGuest = new HotelReservationGuest
                            {
                                ReservationId = reservationGroupId,
                                ReservationGuestType = HotelReservationGuest.GuestType.TravellerInGroup,
                                Firstname = request.Firstname,
                                Lastname = request.Lastname,
                                Address = request.Address,
                                City = request.City,
                                PostalCode = request.PostCode,
                                Country = request.Country,
                                Company = request.Company,
                                Comment = request.Comments,
                                Document = request.Document,
                                DocumentNumber = request.DocumentNumber
                            };

                            if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.Lunch.Module, (int)SpecialItemsCodes.Lunch.DefaultCode) && request.SelectedMeals != null)
                            {
                                reservationGuest.SelectedMeals = request.SelectedMeals;
                            }

                            reservationGuests.Add(reservationGuest);
                        }
                        else
                        {
                            foreach (int reservationGuestId in request.ReservationGuestIds.Distinct())
                            {
                                HotelReservationGuest reservationGuest = HotelReservationRepository.GetHotelReservationGuestById(reservationGuestId);
                                if (reservationGuest == null)
                                {
                                    r.Status = -11;
                                    r.Message = "Unknown reservation guest. Id=" + reservationGuestId;
                                    return r;
                                }

                                if (reservationGuest.Status != HotelReservationGuest.GuestStatus.New)
                                {
                                    r.Status = -12;
                                    r.Message = "Invalid reservation guest status. Id=" + reservationGuestId + ", Status=" + reservationGuest.Status;
                                    return r;
                                }

                                reservationGuests.Add(reservationGuest);
                            }
                        }

                        // Each guest gets its own ActiveVisitor linked to the reservation through
                        // GuestGroupResevationId, and all of them share request.TimeIn and
                        // TimeOut.
                        foreach (HotelReservationGuest rg in reservationGuests)
                        {
                            ActiveVisitor newVisitor = new ActiveVisitor();
                            newVisitor.PresentStatus = true;
                            newVisitor.GuestGroupResevationId = reservationGroupId;
                            int visitorId = request.VisitorId;

                            // For an unknown person an existing Visitor is reused when
                            // request.VisitorId finds one; otherwise a new one is inserted from
                            // the request. Each guest in the loop gets the same Visitor when
                            // VisitorId is set, and a separate new Visitor otherwise.
                            if (request.VisitorType == ActiveVisitorType.UnknownPerson)
                            {
                                Visitor vis = null;
                                if (request.VisitorId > 0)
                                {
                                    vis = VisitorMap.Select(request.VisitorId);
                                }

                                if (vis == null)
                                {
                                    vis = new Visitor();
                                    vis.IsFrontDeskVisitor = true;
                                    vis.Firstname = request.Firstname;
                                    vis.Lastname = request.Lastname;
                                    vis.BirthDate = request.BirthDate;
                                    vis.Address = request.Address;
                                    vis.City = request.City;
                                    vis.PostCode = request.PostCode;
                                    vis.Country = request.Country;
                                    vis.Company = request.Company;
                                    vis.Comments = request.Comments;
                                    vis.Document = request.Document;
                                    vis.DocumentNumber = request.DocumentNumber;
                                    vis.visitoid = request.visitoid;
                                    vis.visitto = request.visitto;
                                    VisitorMap.Insert(vis);
                                }
                                visitorId = vis.Id;
                                rg.VisitorId = vis.Id;
                            }

                            newVisitor.VisitorId = visitorId;
                            newVisitor.VisitorType = request.VisitorType;
                            newVisitor.Firstname = rg.Firstname;
                            newVisitor.Lastname = rg.Lastname;
                            // Group members start on the default card "0" with no access group and
                            // no birth date. Their personal data comes from their guest record, so
                            // several members receive no card access.
                            newVisitor.BirthDate = DateTime.MinValue;
                            newVisitor.Address = rg.Address;
                            newVisitor.City = rg.City;
                            newVisitor.PostCode = rg.PostalCode;
                            newVisitor.Country = rg.Country;
                            newVisitor.Company = rg.Company;
                            newVisitor.Comments = rg.Comment;
                            newVisitor.Document = rg.Document;
                            newVisitor.DocumentNumber = rg.DocumentNumber;
                            newVisitor.visitoid = request.visitoid;
                            newVisitor.visitto = request.visitto;
                            newVisitor.TimeIn = request.TimeIn;
                            newVisitor.TimeOut = request.TimeOut;
                            newVisitor.Card = "0";
                            newVisitor.CardType = UserIDType.Kind9;
                            newVisitor.AccessGroup = 0;
                            newVisitor.LastChange = DateTime.Now;

                            // With exactly one guest, the request's personal data, card and access
                            // group override the guest's values and are copied back into the
                            // guest. A card can therefore be issued only when checking in a single
                            // person.
                            if (reservationGuests.Count == 1)
                            {
                                newVisitor.VisitorId = visitorId;
                                newVisitor.Firstname = request.Firstname;
                                newVisitor.Lastname = request.Lastname;
                                newVisitor.BirthDate = request.BirthDate;
                                newVisitor.Address = request.Address;
                                newVisitor.City = request.City;
                                newVisitor.PostCode = request.PostCode;
                                newVisitor.Country = request.Country;
                                newVisitor.Company = request.Company;
                                newVisitor.Comments = request.Comments;
                                newVisitor.Document = request.Document;
                                newVisitor.DocumentNumber = request.DocumentNumber;
                                newVisitor.Card = request.Card;
                                newVisitor.AccessGroup = request.AccessGroup;

                                rg.Firstname = request.Firstname;
                                rg.Lastname = request.Lastname;
                                rg.Address = request.Address;
                                rg.City = request.City;
                                rg.PostalCode = request.PostCode;
                                rg.Country = request.Country;
                                rg.Company = request.Company;
                                rg.Comment = request.Comments;
                                rg.Document = request.Document;
                                rg.DocumentNumber = request.DocumentNumber;
                            }

                            // Lunches are ordered only for a guest with meals, a Lunch licence and
                            // a VisitorId. A late order sets status 10 but the check-in goes on,
                            // and the active visitor takes the Id of the Visitor returned by the
                            // order.
                            if (CodeksConfigManager.haveLicense((int)SpecialItemsCodes.Lunch.Module, (int)SpecialItemsCodes.Lunch.DefaultCode) && rg.SelectedMeals != null && rg.SelectedMeals.Count > 0)
                            {
                                if (rg.VisitorId != 0)
                                {
                                    Visitor visitor = LunchGuestsRepository.GetVisitorById(rg.VisitorId);
                                    if (!LunchGuestsRepository.OrderLunchesForGuests(rg, request.visitoid, ref visitor))
                                    {
                                        r.Message = "One or more lunch orders are after ordering limit";
                                        r.Status = 10;
                                    }
                                    newVisitor.VisitorId = visitor.Id;
                                }
                            }

                            // After the insert newVisitor has its Id, which the guest stores as
                            // ActiveVisitorId before being marked CheckedIn.
                            ActiveVisitorMap.Insert(newVisitor);

                            // u is the card owner found at the start, so its last-changed time is
                            // set once for every guest, using the same lastUpdate.
                            if (u != null)
                            {
                                UsersRepository.SetLastChangedTime(u, lastUpdate);
                            }

                            rg.ActiveVisitorId = newVisitor.Id;
                            rg.Status = HotelReservationGuest.GuestStatus.CheckedIn;
                            rg.TimeIn = request.TimeIn;
                            rg.TimeOut = request.TimeOut;
                            HotelReservationRepository.SaveHotelReservationGuest(rg);

                            // The reservation goes from AnnounceApproved to AnnounceCheckedIn on
                            // the first check-in. It becomes AnnounceInProgress once each guest
                            // with UserId 0 is CheckedIn or NotArrived. For example, guests
                            // {CheckedIn, NotArrived} give InProgress, but {CheckedIn, New} keep
                            // it at CheckedIn.
                            if (rg.ReservationId > 0)
                            {
                                HotelReservation reservation = HotelReservationRepository.GetHotelReservationById(rg.ReservationId);
                                if (reservation.Status == ReservationStatus.AnnounceApproved)
                                {
                                    reservation.Status = ReservationStatus.AnnounceCheckedIn;
                                    HotelReservationMap.Update(reservation);
                                }
                                if (reservation.Status == ReservationStatus.AnnounceCheckedIn)
                                {
                                    bool changeToProgress = true;
                                    List<HotelReservationGuest> reservationGuestsNotTraveller = HotelReservationRepository.GetReservationGuests(reservation.Id);
                                    foreach (HotelReservationGuest rgNotTraveller in reservationGuestsNotTraveller.Where(g => g.UserId == 0))
                                    {
                                        if (rgNotTraveller.Status != HotelReservationGuest.GuestStatus.CheckedIn && rgNotTraveller.Status != HotelReservationGuest.GuestStatus.NotArrived)
                                        {
                                            changeToProgress = false;
                                            break;
                                        }
                                    }
                                    if (changeToProgress)
                                    {
                                        reservation.Status = ReservationStatus.AnnounceInProgress;
                                        HotelReservationMap.Update(reservation);
                                    }
                                }
                            }

                            SaveTraceMessage(ServiceIds.AddonFrontDeskAddVisitor, TraceAction.Update, typeof(Visitor), newVisitor.Id);

                            // Unlike AddVisitor, the hardware is updated only when both a real
                            // card and an access group are set, which happens only in the
                            // single-guest case.
                            if (newVisitor.Card != "0" && newVisitor.AccessGroup != 0)
                            {
                                HardwareManager.Instance.SetNewUserAccess(newVisitor, lastUpdate, sessionData.Owner);
                            }
                        }
                        SaveTraceMessage(ServiceIds.AddonFrontDeskCheckInGroup, TraceAction.New, typeof(ActiveVisitor));
                        // One commit covers the new reservation, the visitors, the active
                        // visitors, the guests, the lunches and the status changes.
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // After an exception the transaction is rolled back and r is returned with
                        // whatever status it held. If the rollback itself fails, that exception is
                        // logged and rethrown.
                        log.LogMessage(Message.Levels, "AddGroupVisitor transaction exception. Trying rollback.", e);
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception re)
                        {
                            log.LogMessage(Message.Levels, "AddGroupVisitor rollback exception", re);
                            throw;
                        }
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Marks listed reservation guests that are still New as NotArrived, then moves their
        /// reservation forward. Ids that are not found or not New are skipped without a message.
        /// </summary>
        public AddonFrontDeskAddVisitorResponse GroupVisitorNotArriving(AddonFrontDeskAddVisitorRequest request)
        {
            AddonFrontDeskAddVisitorResponse r = new AddonFrontDeskAddVisitorResponse();
            using (LockManager.Locker.WriteLock())
            {
                if (!CheckFDLicence(ref r))
                {
                    return r;
                }

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.menuNewVisitor.ToString()));
                if (!checkFrontDeskRights(rights))  //Check if user has rights to use front-desk module
                {
                    InsufficientFrontDeskRights(ref r, AdminRight.ObjectTypeEnum.FrontDesk, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.menuNewVisitor.ToString());
                    return r;
                }


                foreach (int rgId in request.ReservationGuestIds)
                {
                    HotelReservationGuest rg = HotelReservationRepository.GetHotelReservationGuestById(rgId);
                    if (rg != null)
                    {
                        if (rg.Status == HotelReservationGuest.GuestStatus.New)
                        {
                            rg.Status = HotelReservationGuest.GuestStatus.NotArrived;
                            HotelReservationRepository.SaveHotelReservationGuest(rg);

                            //visitor is from reservation - update reservation status
                            if (rg.ReservationId > 0)
                            {
                                HotelReservation reservation = HotelReservationRepository.GetHotelReservationById(rg.ReservationId);
                                // As in VisitorLeave, InProgress becomes Left, and Left becomes
                                // Processed when all guests are Left or NotArrived. Here every
                                // guest counts, including those with a UserId, while VisitorLeave
                                // counts only guests with UserId 0.
                                if (reservation.Status == ReservationStatus.AnnounceInProgress)
                                {
                                    reservation.Status = ReservationStatus.AnnounceLeft;
                                    HotelReservationMap.Update(reservation);
                                }
                                if (reservation.Status == ReservationStatus.AnnounceLeft)
                                {
                                    bool changeToProcessed = true;
                                    List<HotelReservationGuest> reservationGuests = HotelReservationRepository.GetReservationGuests(reservation.Id);
                                    foreach (HotelReservationGuest rgl in reservationGuests)
                                    {
                                        if (rgl.Status != HotelReservationGuest.GuestStatus.Left && rgl.Status != HotelReservationGuest.GuestStatus.NotArrived)
                                        {
                                            changeToProcessed = false;
                                            break;
                                        }
                                    }
                                    if (changeToProcessed)
                                    {
                                        reservation.Status = ReservationStatus.AnnounceProcessed;
                                        HotelReservationMap.Update(reservation);
                                    }
                                }
                            }
                        }
                    }
                }
                SaveTraceMessage(ServiceIds.AddonFrontDeskCheckInGroup, TraceAction.Update, typeof(ActiveVisitor));
            }
            return r;
        }

        /// <summary>
        /// Returns the list of group visit reasons without any session, licence or rights check and
        /// without taking the lock.
        /// </summary>
        public AddonFrontDeskVisitorAnnounceResponses GetFDGroupVisitReasons()
        {
            AddonFrontDeskVisitorAnnounceResponses r = new AddonFrontDeskVisitorAnnounceResponses();
            r.Reasons = AddonFrontDeskRepository.GetGroupVisitReasons();
            return r;
        }

        /// <summary>
        /// Server-side paging of the users a user session may pick as accompanying persons. The
        /// allowed departments are those of the users the caller manages under the
        /// FrontDeskAccompanyingPersons right. sEcho is echoed back, and both total fields get the
        /// same count.
        /// </summary>
        public AddonFrontDeskUsersJsonPagedResponse GetAccompanyingUsers(int iDisplayStart, int iDisplayLength, int iColumns, string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            AddonFrontDeskUsersJsonPagedResponse r = new AddonFrontDeskUsersJsonPagedResponse();
            if (CurrentSessionType != SessionTypes.User)
            {
                r.Status = -2;
                r.Message = "Invalid session";
                return r;
            }

            using (LockManager.Locker.UpgradableReadLock())
            {
                r.sEcho = sEcho;

                List<int> allowedDepartmentIds = new List<int>();
                List<User> fdDepartmentManagersFromUsers = UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, AdminRight.ObjectTypeEnum.FrontDeskAccompanyingPersons);
                // The departments come from the managed users themselves. For example, users in
                // departments 3, 3 and 8 give [3, 8], and a caller who manages nobody passes an
                // empty list.
                allowedDepartmentIds = fdDepartmentManagersFromUsers.Select(au => au.DepartmentId).Distinct().ToList();

                Dictionary<string, string> parametersDict = JUtils.SplitStringParameter(parameters);
                parametersDict.Add("iColumns", iColumns.ToString());
                int out_records = 0;
                MinimalUser[] out_list;

                AddonFrontDeskRepository.GetAccompanyingUsers(iDisplayStart, iDisplayLength, iSortingCols, sSearch, bRegex, allowedDepartmentIds,
                    parametersDict,
                    out out_list, ref out_records);

                r.aaData = out_list;
                r.iTotalDisplayRecords = out_records;
                r.iTotalRecords = out_records;
                return r;
            }
        }

        /// <summary>
        /// True when the FrontDesk module licence with its default code is present.
        /// </summary>
        private bool CheckFDLicence()
        {
            if (!CodeksConfigManager.haveLicense((int)SpecialItemsCodes.FrontDesk.Module, (int)SpecialItemsCodes.FrontDesk.DefaultCode))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Licence check for the add-visitor response type. On failure it sets
        /// NoLicenseForModuleOrSaas and the untranslated licence message on fdr and returns false,
        /// and the callers return fdr as it is.
        /// </summary>
        private bool CheckFDLicence(ref AddonFrontDeskAddVisitorResponse fdr)
        {
            if (!CheckFDLicence())
            {
                fdr.Status = (int)StatusCodes.NoLicenseForModuleOrSaas;
                fdr.Message = Messages.CsmYouDoNotHaveLicenseForThisProduct;
                fdr.Translated = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validation shared by AddVisitor and UpdateVisitor. Every check runs even after one
        /// fails, so the client gets all errors together. Parts are separated by a "\n" part,
        /// r.Status keeps the status of the last failing check, and the result is false if any
        /// check failed.
        /// </summary>
        private bool checkFrontDeskDataBasic(AddonFrontDeskAddVisitorRequest request, ref AddonFrontDeskAddVisitorResponse fdr)
        {
            bool ret = true;
            // Status starts at Success, so a request that passes every check leaves the response
            // successful.
            fdr.Status = (int)StatusCodes.Success;

            // A non-admin session is recorded as an error but does not stop the checks below.
            if (CurrentSessionType != SessionTypes.Admin)
            {
                newClientMessageLine(ref fdr);
                fdr.Status = (int)StatusCodes.InvalidSession;
                fdr.AddMessagePart(new MessageToTranslate("am_fd_invalid_session", false));
                fdr.Message = "Error";
                ret = false;
            }

            // Creates the message list, or adds a separator after the session error, so the checks
            // below can add parts. For example, missing first and last names give
            // "mm_required_name", "am_is_required_field", "\n", "mm_required_last_name",
            // "am_is_required_field".
            newClientMessageLine(ref fdr);
            // Only unknown persons need a first name, last name and visitto. Employees take their
            // names from the user record in AddVisitor.
            if (request.VisitorType == ActiveVisitorType.UnknownPerson)
            {
                if (request.Firstname == null || request.Firstname == string.Empty)
                {
                    newClientMessageLine(ref fdr);
                    fdr.Status = (int)StatusCodes.MissingParameters;
                    fdr.AddMessagePart(new MessageToTranslate("mm_required_name", false));
                    fdr.AddMessagePart(new MessageToTranslate("am_is_required_field", false));
                    fdr.Message = "Error";
                    ret = false;
                }
                if (request.Lastname == null || request.Lastname == string.Empty)
                {
                    newClientMessageLine(ref fdr);
                    fdr.Status = (int)StatusCodes.MissingParameters;
                    fdr.AddMessagePart(new MessageToTranslate("mm_required_last_name", false));
                    fdr.AddMessagePart(new MessageToTranslate("am_is_required_field", false));
                    fdr.Message = "Error";
                    ret = false;
                }
                if (request.visitto == null || request.visitto == string.Empty)
                {
                    newClientMessageLine(ref fdr);
                    fdr.Status = (int)StatusCodes.MissingParameters;
                    fdr.AddMessagePart(new MessageToTranslate("am_fd_visit_to_person_required", false));
                    fdr.AddMessagePart(new MessageToTranslate("am_is_required_field", false));
                    fdr.Message = "Error";
                    ret = false;
                }
            }
            else if (request.VisitorType == ActiveVisitorType.Employee)
            {
            }
            // An empty list created above is set back to null, so a valid request returns no
            // ClientMessage at all.
            if (fdr.ClientMessage != null && fdr.ClientMessage.Count == 0) fdr.ClientMessage = null;
            return ret;
        }

        /// <summary>
        /// Stricter validation for a new check-in. It runs only when checkFrontDeskDataBasic
        /// passes, and adds the arrival time, leave date, card and access group rules for unknown
        /// persons, and the user and card rules for employees.
        /// </summary>
        private bool checkFrontDeskData(AddonFrontDeskAddVisitorRequest request, ref AddonFrontDeskAddVisitorResponse fdr)
        {
            bool ret = checkFrontDeskDataBasic(request, ref fdr);
            if (ret)
            {
                if (request.VisitorType == ActiveVisitorType.UnknownPerson)
                {
                    // Arrival must lie within the last hour and not in the future. At 10:00, a
                    // TimeIn of 09:15 passes, while 08:30 or 10:05 gives InvalidDate.
                    if (request.TimeIn < DateTime.Now.AddHours(-1) || request.TimeIn > DateTime.Now)
                    {
                        newClientMessageLine(ref fdr);
                        fdr.Status = (int)StatusCodes.InvalidDate;
                        fdr.AddMessagePart(new MessageToTranslate("am_fd_arrival_required", false));
                        fdr.AddMessagePart(new MessageToTranslate(Messages.CsmIsMissingOrInvalid, false));
                        fdr.Message = "Error";
                        ret = false;
                    }

                    // Only dates are compared, so a leave earlier on the arrival day passes, while
                    // a leave on the day before arrival fails.
                    if (request.TimeOut.Date < request.TimeIn.Date)
                    {
                        newClientMessageLine(ref fdr);
                        fdr.Status = (int)StatusCodes.InvalidDate;
                        fdr.AddMessagePart(new MessageToTranslate("am_fd_leave_required", false));
                        fdr.AddMessagePart(new MessageToTranslate(Messages.CsmIsMissingOrInvalid, false));
                        fdr.Message = "Error";
                        ret = false;
                    }

                    // An empty card is refused, but "0" is valid and means the default card.
                    if (request.Card == string.Empty)
                    {
                        newClientMessageLine(ref fdr);
                        fdr.Status = (int)StatusCodes.MissingParameters;
                        fdr.AddMessagePart(new MessageToTranslate("mm_card_required", false));
                        fdr.AddMessagePart(new MessageToTranslate("am_is_required_field", false));
                        fdr.Message = "Error";
                        ret = false;
                    }
                    // A real card needs an access group of at least 1. The default card "0" may
                    // have none.
                    if (request.Card != "0" && request.AccessGroup < 1)
                    {
                        newClientMessageLine(ref fdr);
                        fdr.Status = (int)StatusCodes.MissingParameters;
                        fdr.AddMessagePart(new MessageToTranslate("mm_access_group_required", false));
                        fdr.AddMessagePart(new MessageToTranslate("am_is_required_field", false));
                        fdr.Message = "Error";
                        ret = false;
                    }
                }
                else if (request.VisitorType == ActiveVisitorType.Employee)
                {
                    // An employee without an arrival time is given the current time. This changes
                    // the request, which AddVisitor then stores as TimeIn.
                    if (request.TimeIn == DateTime.MinValue)
                    {
                        request.TimeIn = DateTime.Now;
                    }
                    if (!(request.VisitorId > 0))
                    {
                        fdr.Status = (int)StatusCodes.MissingParameters;
                        fdr.AddMessagePart(new MessageToTranslate("csm_you_must_select_user", false));
                        fdr.Message = "Error";
                        ret = false;
                    }
                    if (request.Card == string.Empty)
                    {
                        fdr.Status = (int)StatusCodes.MissingParameters;
                        fdr.AddMessagePart(new MessageToTranslate("mm_card", false));
                        fdr.AddMessagePart(new MessageToTranslate("am_is_required_field", false));
                        fdr.Message = "Error";
                        ret = false;
                    }
                }
                if (fdr.ClientMessage != null && fdr.ClientMessage.Count == 0) fdr.ClientMessage = null;
            }
            return ret;
        }

        /// <summary>
        /// Prepares fdr for another message line: it creates the list when it is null, and adds a
        /// "\n" separator part only when parts already exist. The first line therefore has no
        /// leading separator.
        /// </summary>
        private void newClientMessageLine(ref AddonFrontDeskAddVisitorResponse fdr)
        {
            if (fdr.ClientMessage == null) fdr.ClientMessage = new List<MessageToTranslate>();
            else if (fdr.ClientMessage.Count > 0) fdr.AddMessagePart(new MessageToTranslate("\n", true, 0));
        }

        private bool checkTimeOutForVisitor(AddonFrontDeskVisitorLeaveRequest request, ref AddonFrontDeskActiveVisitorsResponse r)
        {
            DateTime timeout = request.TimeOut;
            int id = request.ActiveVisitorId;
            return true;
        }

        /// <summary>
        /// True when no active visitor holds the card. On a clash, name is set to the first
        /// holder's "Lastname Firstname", and it stays empty when the card is free.
        /// </summary>
        private bool isCardAvailable(string card, out string name)
        {
            using (LockManager.Locker.ReadLock())
            {
                bool ret = true;
                name = "";

                // The full active-visitor list is loaded on every call and scanned in order until
                // the first match.
                List<ActiveVisitor> activeVisitors = AddonFrontDeskRepository.GetActiveVisitors();

                foreach (ActiveVisitor act in activeVisitors)
                {
                    if (act.Card == card)
                    {
                        name = act.Lastname + " " + act.Firstname;
                        ret = false;
                        break;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Keeps the users whose card no active visitor holds, in their original order. Each card
        /// calls isCardAvailable, which reloads the active visitors, so n cards cause n loads.
        /// </summary>
        private List<User> UseOnlyAvailibleCards(List<User> cards)
        {
            List<User> ret = new List<User>();

            foreach (User card in cards)
            {
                string name = "";
                if (isCardAvailable(card.Card, out name))
                {
                    ret.Add(card);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns true as soon as the session's ACL has any one of the given rights, checked in
        /// list order, and false for an empty list or when none match.
        /// </summary>
        private bool checkFrontDeskRights(List<AdminRight> rights)
        {
            foreach (AdminRight right in rights)
            {
                if (sessionData.ACL.HasRight(right.ObjectType, right.Action, right.ObjectId))
                {
                    return true; //User has basic rights to use module
                }
            }
            return false;
        }

        /// <summary>
        /// Sets WrongRight and a plain-text message naming the action, object type and menu Id, for
        /// example "User does not have required right View on object FrontDesk
        /// [menuActiveVisitors]". Translated is true so the client shows the text as it is.
        /// </summary>
        public void InsufficientFrontDeskRights(ref AddonFrontDeskActiveVisitorsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)StatusCodes.WrongRight;
            string s = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = s;
            r.Translated = true;
        }

        public void InsufficientFrontDeskRights(ref AddonFrontDeskCardsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)StatusCodes.WrongRight;
            string s = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = s;
            r.Translated = true;
        }

        /// <summary>
        /// Same message as the other overloads, but the add-visitor response gets UserDontHaveRight
        /// instead of WrongRight.
        /// </summary>
        public void InsufficientFrontDeskRights(ref AddonFrontDeskAddVisitorResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)StatusCodes.UserDontHaveRight;
            string s = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = s;
            r.Translated = true;
        }

        public void InsufficientFrontDeskRights(ref AddonFrontDeskFrequentVisitorsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)StatusCodes.WrongRight;
            string s = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = s;
            r.Translated = true;
        }

        public void InsufficientFrontDeskRights(ref AddonFrontDeskEventsResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)StatusCodes.WrongRight;
            string s = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = s;
            r.Translated = true;
        }
    }
}
