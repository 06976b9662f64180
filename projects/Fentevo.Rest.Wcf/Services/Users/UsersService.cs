/*
 * Validates and changes users, their cards and their access data, using shared repositories under
 * the global lock manager. SetCard holds the write lock, a connection and a transaction, checks
 * two admin rights (the switch-card event binding, then the user's department) and rejects a card
 * held by someone else before it updates, traces and commits. checkUser chains validation rules
 * over a user request, stops at the first failing rule and fills the response's status, message
 * and translatable parts. checkFrontDeskVisitorGroups blocks removing the last visitor of a
 * front-desk group, and CheckForShortDriveRoutes reports routes under the minimal distance.
 * GetUserAccesses validates the session first, then reads current accesses under an upgradable
 * read lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Models;
using Fentevo.DAL;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Utils;
using PelmeRia;

namespace Fentevo.Rest.Services.Users
{
    public partial class UsersService : ServiceBase, IUsersService
    {
        /// <summary>
        /// Checks if the vehicle driving routes are at least the minimal drive route distance
        /// </summary>
        private bool CheckForShortDriveRoutes(UsersServiceResponse response, UsersServiceRequest request)
        {
            // A true result means short routes were found and the response now carries WrongFormat
            // with the place list; otherwise the result is whatever SetMessageSuccess returns.
            bool status;
            if (request.DriveRouteData.Any(drd => drd.Distance < TASettings.minDriveRouteDistance))
            {
                // The message starts with the translated heading in the session language; each
                // offending place is then appended on its own line.
                string msg = TranslationManager.Translate("usr_too_short_routes", sessionData.Language) + Environment.NewLine;

                // Each short route is reduced to the larger of its two passage ids, which is read
                // as a place id; Distinct lists a place once, e.g. short routes (3,7) and (7,3)
                // both give 7 and produce a single line.
                foreach (int placeId in request.DriveRouteData
                    .Where(drd => drd.Distance < TASettings.minDriveRouteDistance)
                    .Select(d => Math.Max(d.FromPassageId, d.DestinationPassageId)).Distinct())
                    msg += Environment.NewLine + PlacesRepository.GetPlace(placeId).GetFullName();

                // Only the first pass over DriveRouteData decides the status; the place names only
                // shape the message text.
                response.SetMessage(ServiceStatus.WrongFormat, msg);
                status = true;
            }
            else
                status = response.SetMessageSuccess();
            return status;
        }

        /// <summary>
        /// Set user's card
        /// </summary>
        /// <param name="request">request with card number and user id</param>

        public UsersServiceResponse SetCard(UsersServiceRequest request)
        {
            // The matching OUT entry is written only on the successful path; the early returns
            // below log nothing.
            log.LogMessage(Message.PublicMethodEntry, "IN", "", "SetCard", null, 10);

            // The write lock is held for the whole operation, so rights checks, the card lookup
            // and the update see one consistent state; early returns leave without calling Commit.
            using (LockManager.Locker.WriteLock())
                using (var dbConn = DBManager.dbHelper.GetConnection())
                    using (var tran = DBManager.dbHelper.BeginTransaction())
                    {
                        var r = new UsersServiceResponse();
                        List<AdminRight> rights = new List<AdminRight>();
                        // First rule: the caller needs DELETE on event bindings for the SwitchCard
                        // menu action.
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.EVENT_BINDINGS, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.SwitchCard.ToString()));
                        if (!checkAdminAnyRights(rights))
                        {
                            InsufficientUserRights(ref r,  AdminRight.ObjectTypeEnum.EVENT_BINDINGS, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.SwitchCard.ToString());
                            return r;
                        }

                        // The department rule below uses this user's DepartmentId, so the user
                        // must be loaded before the second rights check.
                        User user = FentevoObjectCollection<User>.Get(request.UserId);

                        rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.DELETE, user.DepartmentId.ToString()));
                        if (!checkAdminAnyRights(rights))
                        {
                            InsufficientUserRights(ref r, AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.DELETE, user.DepartmentId.ToString());
                            return r;
                        }


                        // Looks up who already owns the requested card number.
                        var u = UsersRepository.FindByCardNumber(request.Card);

                        // A found holder blocks the change unless it is this same user with its
                        // stored card unchanged; the response then names the holder's Id, and its
                        // Status is left as constructed.
                        if (u != null && (u.Id != user.Id || u.Card != user.Card))
                        {
                            r.Message = "CardExists";
                            r.Id = u.Id;
                            return r;
                        }

                        user.Card = request.Card;
                        // Only the user object is passed; the four other arguments are null.
                        UsersRepository.Update(user, null, null, null, null);

                        // The trace is recorded before Commit, inside the same transaction scope.
                        SaveTraceMessage(ServiceIds.SetUserCard, TraceAction.Edit, typeof(Fentevo.Domain.User), request.UserId);

                        tran.Commit();
                        log.LogMessage(Message.PublicMethodEntry, "OUT", "", "SetCard", null, 10);
                        return r;
                    }
        }

        /// <summary>
        /// Deprecated
        /// </summary>
        /// <exception cref="FentevoException"></exception>
        public UsersServiceResponse AddAccess(UsersServiceRequest request)
        {
            // Always throws; callers get no response object.
            throw new FentevoException("Depreceated function");
        }

        /// <summary>
        /// Returns false at the first failing rule with r filled in, true when every rule passes;
        /// Firstname and Card are trimmed without null checks, so the request must supply them.
        /// </summary>
        private bool checkUser(UsersServiceRequest request, ref UsersServiceResponse r)
        {
            var firstName = request.User.Firstname.Trim();

            // Existing users get their Id on the response early, so failure responses identify
            // them.
            if (request.User.Id != 0) r.Id = request.User.Id;

            if (firstName == "")
            {
                r.Message = "First name is empty";
                r.Status = ServiceStatus.NameEmpty;
                r.ClientMessage = new List<MessageToTranslate>();
                r.AddMessagePart(new MessageToTranslate("mm_name_is_required", false));
                return false;
            }
            else
            {
                ulong ulCard = 0;

                List<string> allCards = new List<string>();

                string userCard = request.User.Card.Trim();

                // The main card is optional; when present it must parse as UInt64, e.g. "00123"
                // passes and "12A" fails with FCardWrongFormat.
                if (!string.IsNullOrEmpty(userCard))
                {
                    if (!UInt64.TryParse(userCard, out ulCard))
                    {
                        r.Message = "Wrong user card, can't transform to number: " + userCard;
                        r.Status = ServiceStatus.FCardWrongFormat;
                        r.ClientMessage = new List<MessageToTranslate>();
                        r.AddMessagePart(new MessageToTranslate("card_not_number"));
                        r.AddMessagePart(new MessageToTranslate(userCard, true));
                        return false;
                    }

                    allCards.Add(userCard);
                }

                // Every extra card entry is added trimmed, whatever its media type, so duplicates
                // within one request are caught, e.g. main "500" and an extra "500" report "500".
                allCards.AddRange(request.UserCard.Select(uc=>uc.Card.Trim()));

                // Check duplicates
                List<string> cardDuplicates = allCards.GroupBy(uc => uc).Where(g => g.Count() > 1).Select(g => g.Key).ToList();

                // A match on this same user whose stored Card differs from the requested main card
                // is also counted as a duplicate.
                User userSameCard = UsersRepository.FindByCardNumber(userCard);
                if (userSameCard != null && userSameCard.Id == request.User.Id && userSameCard.Card != userCard)
                {
                    cardDuplicates.Add(userCard);
                }

                foreach (UserCard card in request.UserCard)
                {
                    if (card.CardMediaType == UserIDType.VehicleRegistrationPlate)
                    {
                        // Another user's plate is a duplicate; for this same user, a plate already
                        // held as its main Vehicle plate is a duplicate too.
                        User userSameVRPlate = UsersRepository.FindByVehicleRegistrationPlate(card.VehicleRegistrationPlate);
                        if (userSameVRPlate != null && userSameVRPlate.Id != request.User.Id)
                            cardDuplicates.Add(card.VehicleRegistrationPlate);
                        else if (userSameVRPlate != null && userSameVRPlate.Id == request.User.Id)
                        {
                            if (userSameVRPlate.CardType == UserCardType.Vehicle
                                && userSameVRPlate.VehicleRegistrationPlate == card.VehicleRegistrationPlate)
                            {
                                cardDuplicates.Add(card.VehicleRegistrationPlate);
                            }
                        }
                    }
                    else
                    {
                        ulong ulUserCardCard;
                        // Non-plate entries must parse as UInt64, like the main card.
                        if (!UInt64.TryParse(card.Card.Trim(), out ulUserCardCard))
                        {
                            r.Message = "Wrong user card, can't transform to number: " + card.Card;
                            r.Status = ServiceStatus.FCardWrongFormat;
                            r.ClientMessage = new List<MessageToTranslate>();
                            r.AddMessagePart(new MessageToTranslate("card_not_number"));
                            r.AddMessagePart(new MessageToTranslate(card.Card, true));
                            return false;
                        }
                    }
                }

                // The main vehicle plate is checked only for Vehicle card type and only against
                // other users.
                if (request.User.CardType == UserCardType.Vehicle && !string.IsNullOrWhiteSpace(request.User.VehicleRegistrationPlate))
                {
                    User userSameVRPlate = UsersRepository.FindByVehicleRegistrationPlate(request.User.VehicleRegistrationPlate);
                    if (userSameVRPlate != null && userSameVRPlate.Id != request.User.Id)
                        cardDuplicates.Add(request.User.VehicleRegistrationPlate);
                }
               
                // Check if some of card numbers is from reserved list
                foreach (var card in allCards)
                {
                    uint cardUIntValue;
                    // Only numbers that fit UInt32 are tested against ReservedUserCardNumbers; a
                    // reserved match fails at once, before any duplicate report.
                    if (UInt32.TryParse(card, out cardUIntValue))
                    {
                        if (Enum.IsDefined(typeof(ReservedUserCardNumbers), cardUIntValue))
                        {
                            r.Message = "Requested card is from reserved list.";
                            r.Id = request.User.Id;
                            r.Status = ServiceStatus.RequestedCardIsFromReservedList;
                            return false;
                        }
                    }

                    User userUserCard = UsersRepository.FindByCardNumber(card);
                    // Empty card strings are never counted as duplicates even if the lookup finds
                    // someone.
                    if ((userUserCard != null && userUserCard.Id != request.User.Id) && !string.IsNullOrEmpty(card))
                    {
                        cardDuplicates.Add(card);
                    }
                }

                // If Duplicated cards, notify client
                if (cardDuplicates.Count > 0)
                {
                    r.Message = "CardExists";
                    r.Id = request.User.Id;
                    r.Status = ServiceStatus.Error;

                    r.ClientMessage = new List<MessageToTranslate>();
                    r.AddMessagePart(new MessageToTranslate("mm_user_card"));
                    r.AddMessagePart(new MessageToTranslate(String.Join(", ", cardDuplicates.Distinct()), true));
                    r.AddMessagePart(new MessageToTranslate("csm_already_exist"));
                    return false;
                }
                //checking personal ID

                User userPersonalId = UsersRepository.FindByPersonalId(request.User.PersonalId == null ? string.Empty : request.User.PersonalId.Trim());
                if (userPersonalId != null)
                {
                    if (request.User.Id != userPersonalId.Id)
                    {
                        r.Message = "PersonalIdExists";
                        r.Id = userPersonalId.Id;
                        r.Status = ServiceStatus.PersonalIdExists;
                        r.ClientMessage = new List<MessageToTranslate>();
                        r.AddMessagePart(new MessageToTranslate("mm_personal_ID"));
                        r.AddMessagePart(new MessageToTranslate(userPersonalId.PersonalId.ToString(), true));
                        r.AddMessagePart(new MessageToTranslate("csm_already_exist"));
                        return false;
                    }
                }

                // PIN validation 
                request.User.Pin = request.User.Pin == null ? String.Empty : request.User.Pin.Trim();
                if (!string.IsNullOrWhiteSpace(request.User.Pin))
                {
                    int pin = 0;
                    // The PIN must parse as int and be at most 0xffffff (16777215); "16777216"
                    // fails.
                    if (!int.TryParse(request.User.Pin, out pin) || pin > 0xffffff) // pin is represented with 24 bits
                    {
                        r.Message = "mm_InvalidPIN";
                        r.Status = ServiceStatus.InvalidPinNumber;
                        r.Translated = false;
                        return false;
                    }
                }

                // Username and email rules apply only when login is allowed.
                if (request.User.IsLoginAllowed)
                {
                    if (!string.IsNullOrWhiteSpace(request.User.Username))
                    {
                        // firstName is reused to hold the trimmed username for the message; the
                        // lookup itself uses the untrimmed value.
                        firstName = request.User.Username.Trim();
                        User userUsername = UsersRepository.FindByUsername(request.User.Username);
                        if (userUsername != null)
                        {
                            if (request.User.Id != userUsername.Id)
                            {
                                r.Message = "UsernameExists";
                                r.Id = userUsername.Id;
                                r.Status = ServiceStatus.UsernameExists;
                                // Unlike the other branches, an existing ClientMessage list is
                                // kept.
                                if (r.ClientMessage == null) r.ClientMessage = new List<MessageToTranslate>();
                                r.AddMessagePart(new MessageToTranslate("trace_username"));
                                r.AddMessagePart(new MessageToTranslate(firstName, true));
                                r.AddMessagePart(new MessageToTranslate("csm_already_exist"));
                                r.AddMessagePart(new MessageToTranslate(" [" + userUsername.LastAndFirstName + "] ", true));
                                return false;
                            }
                        }
                    }
                    // The trimmed email, or empty for null, is written back; an empty email is
                    // accepted.
                    request.User.Email = request.User.Email?.Trim() ?? "";
                    if (request.User.Email != "")
                    {
                        if (!Validators.IsValidMailAddress(request.User.Email))
                        {
                            r.Message = "mm_invalid_email";
                            r.Translated = false;
                            r.Status = ServiceStatus.FEmailWrongFormat;
                            return false;
                        }
                    }
                }

                // default(DateTime) counts as a missing start date for time-attendance users.
                if (request.User.IsTimeAttendance && request.User.TAStartDate == default(DateTime))
                {
                    r.Message = "mm_tastartdate_missing";
                    r.Translated = false;
                    r.Status = ServiceStatus.TaStartDateMissing;
                    return false;
                }

                if (request.User.CardType == UserCardType.NoAccess)
                {
                    // Across all loaded users, at most one may have the NoAccess card type; the
                    // user being edited is excluded.
                    if (FentevoObjectCollection<User>.GetAll().Exists(usr => usr.CardType == UserCardType.NoAccess && usr.Id != request.User.Id))
                    {
                        r.Message = "mm_only_one_noaccess";
                        r.Translated = false;
                        r.Status = ServiceStatus.OnlyOneNoAccess;
                        return false;
                    }
                }
                return true;
            }
        }         

        /// <summary>
        /// Non-visitors always pass; a visitor fails on the first front-desk group, active at now,
        /// that has no other visitor.
        /// </summary>
        private bool checkFrontDeskVisitorGroups(User user, DateTime now, ref UsersServiceResponse r)
        {
            if (user.CardType == UserCardType.Visitor)
            {
                foreach (AccessesCollection collection in AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, now))
                {
                    if (collection.Type != AccessCollectionType.FrontDeskGroup)
                        continue;

                    // Group membership is evaluated at the same moment as the user's collections.
                    List<User> usersInGroup = UsersRepository.GetUsersForGroup(collection.Id, now);
                    if (usersInGroup.Any(u=>u.CardType == UserCardType.Visitor && u.Id != user.Id))
                        continue;

                    r.Status = ServiceStatus.UserIsTheLastInGroup;
                    r.Message = "csm_last_access_card";
                    r.Translated = false;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets accesses for user
        /// </summary>
        public UsersServiceResponse GetUserAccesses(UsersServiceRequest request)
        {
            log.LogMessage(Message.PublicMethodEntry, "IN", "", "GetUserAccesses", null, 10);

            // The response starts as success; ValidateSession may overwrite it and end the call.
            var r = new UsersServiceResponse();
            r.Status = ServiceStatus.SUCCESS;
            r.Message = "Success";

            if (!ValidateSession(r)) return r;

            try
            {
                // An upgradable read lock is enough here because this path only reads and traces.
                using (LockManager.Locker.UpgradableReadLock())
                {
                    // Accesses are taken as of the current time, with null for the second
                    // argument.
                    r.Accesses = AccessGroupsRepository.GetAccessesForUser(request.UserId, null, System.DateTime.Now);
                    SaveTraceMessage(ServiceIds.GetUserAccesses, TraceAction.View, typeof(User), request.UserId);

                    log.LogMessage(Message.PublicMethodEntry, "OUT", "", "GetUserAccesses", null, 10);
                    return r;
                }
            }
            catch (Exception e)
            {
                // Any exception becomes status App with a generic message; the exception is logged
                // with the OUT entry.
                r.Status = ServiceStatus.App;
                r.Message = "Unexpected error retrieving users accesses";
                log.LogMessage(Message.PublicMethodEntry, "OUT", "", "GetUserAccesses", e, 10);
                return r;
            }
        }
    }
}
