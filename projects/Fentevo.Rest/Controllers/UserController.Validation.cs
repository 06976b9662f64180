/*
 * Validation for user create/update requests in the users controller. checkUser reads two length
 * settings, derives a maximum numeric value, and fills the caller's response through `ref r` as
 * each check runs. The checks run in a fixed order: first name, main card, additional cards and
 * plates, reserved numbers, card and plate owners, personal ID, PIN, login fields, time-attendance
 * start date and the single NoAccess user. Three helpers perform the shared length, value and
 * leading-zero checks, and each writes its own failure message. checkFrontDeskVisitorGroups
 * separately checks whether a front-desk visitor is the only one left in a lift group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Controllers
{
    public partial class UserController : FentevoWebApiControllerBase
    {


        /// <summary>
        /// This endpoint always throws, so no request sent to this route reaches the validation
        /// below.
        /// </summary>
        [HttpPost]
        [Route("access/users/addaccess")]
        public Fentevo.Rest.Services.Users.UsersServiceResponse AddAccess(Fentevo.Rest.Shared.Requests.UsersServiceRequest request)
        {
            // DEPRECEATED
            throw new PelmeRia.FentevoException("Depreceated function");
        }

        /// <summary>
        /// Returns true only when every check passes; on the first failure it fills r with a
        /// message, status and client message parts, and usually returns at once.
        /// </summary>
        private bool checkUser(Fentevo.Rest.Shared.Requests.UsersServiceRequest request, ref Fentevo.Rest.Services.Users.UsersServiceResponse r)
        {
            // x is the minimum length for card numbers and PINs; it falls back to 4 when the
            // setting value is not an integer.
            int x;
            if (!int.TryParse(Fentevo.Application.Repositories.SettingsRepository.GetSetting("MinimumPinAndCodeLength", "4").Value, out x))
            {
                x = 4;
            }
            // y is a byte count taken from the CardNumberLength setting; when that value cannot be
            // parsed, y becomes 4.
            int y;
            if (!int.TryParse(Fentevo.Application.Repositories.SettingsRepository.GetSetting("CardNumberLength", "3").Value, out y))
            {
                y = 4;
            }
            // Largest value that fits in y bytes: for y = 3 this is 2^24 - 1 = 16777215.
            // ValidateMaximumValue rejects values at or above this number, so 16777214 is the
            // highest value it accepts.
            ulong maxCardNumberValue = (ulong)Math.Pow(2.0, y * 8) - 1;

            bool ret = false;
            // un holds the trimmed first name here and is later reused for the trimmed username in
            // the message.
            string un = request.User.Firstname.Trim();


            // The caller's id is copied into the response so later failure responses still refer
            // to this user.
            if (request.User.Id != 0)
                r.Id = request.User.Id;


            // An empty first name is the only failure in this outer branch; nothing else is
            // validated, and ret stays false.
            if (un == "")
            {
                r.Message = "First name is empty";
                r.Status = (int)UsersServiceResponseStatus.FirstNameIsEmpty;
                r.ClientMessage = new List<MessageToTranslate>();
                r.AddMessagePart(new MessageToTranslate("mm_name_is_required", false));
            }
            else
            {
                // cardNumber is reused as the parse target for each additional card in the loop
                // below.
                ulong cardNumber = 0;
                List<string> uc3 = new List<string>();
                string card = request.User.Card.Trim();
                // The main card is optional; when it is empty it is not added to uc3, so the
                // reserved-number and owner checks skip it.
                if (!string.IsNullOrEmpty(card))
                {
                    if (!ulong.TryParse(card, out cardNumber))
                    {
                        r.Message = "Wrong user card, can't transform to number: " + card;
                        r.Status = (int)UsersServiceResponseStatus.CardNotNumber;
                        r.ClientMessage = new List<MessageToTranslate>();
                        r.AddMessagePart(new MessageToTranslate("card_not_number", false));
                        r.AddMessagePart(new MessageToTranslate(card, true));
                        return false;
                    }

                    // uc3 collects every card string (the main card and all additional cards) for
                    // the duplicate, reserved-number and owner checks below.
                    uc3.Add(card);
                    // Length and value limits apply only to keypad-enabled cards, because keypad
                    // entry is limited by the controller's digit length and value range.
                    if (request.User.UseKeypad)
                    {
                        if (!ValidateMinimumLength(ref r, card, x, UsersServiceResponseStatus.CardMinimumLengthViolation, "The minimum allowed card number length is: ", "mm_the_minimum_allowed_card_number_length_is"))
                            return false;

                        if (!ValidateMaximumValue(ref r, cardNumber, maxCardNumberValue, UsersServiceResponseStatus.CardMaximumValueViolation, "The maximum allowed card number value is: ", "mm_the_card_number_value_exceeds_the_allowed_value_on_the_controller"))
                            return false;
                    }
                }
                // The Card text of plate entries is also added here, so plate entries take part in
                // the duplicate check too.
                uc3.AddRange(request.UserCard.Select(uc => uc.Card.Trim()));


                // Check if one or more cards are duplicated
                List<string> exists3 = (from uc in uc3.GroupBy(uc => uc)
                                        where uc.Count() > 1
                                        select uc.Key).ToList();
                // exists3 starts with the values that appear more than once in uc3. Here the main
                // card is also flagged when the lookup returns this same user but that user's
                // stored main card differs from the submitted one.
                Fentevo.Domain.User userWithCard = Fentevo.Application.Repositories.UsersRepository.FindByCardNumber(card);
                if (userWithCard != null && userWithCard.Id == request.User.Id && userWithCard.Card != card)
                    exists3.Add(card);



                foreach (var uc in request.UserCard)
                {
                    // Plate entries are checked by plate text instead of by number.
                    if (uc.CardMediaType == PelmeRia.UserIDType.RegistrationPlate) // If the card is a plate set for each controller a value 0 (not allowed but needed for access)
                    {
                        Fentevo.Domain.User? usrV = Fentevo.Application.Repositories.UsersRepository.FindByVehicleRegistrationPlate(uc.VehicleRegistrationPlate);
                        // A plate conflicts when another user holds it, or when this user already
                        // holds it as their main registration plate.
                        if (usrV != null && usrV.Id != request.User.Id)
                            exists3.Add(uc.VehicleRegistrationPlate);
                        else
                            if (usrV != null && usrV.Id == request.User.Id && usrV.CardType == Fentevo.Domain.UserCardType.Vehicle_registration_plate && usrV.VehicleRegistrationPlate == uc.VehicleRegistrationPlate)
                            exists3.Add(uc.VehicleRegistrationPlate);
                    }
                    else
                    {
                        // Any card that is not a plate must be numeric; the first one that fails
                        // to parse ends validation.
                        if (!ulong.TryParse(uc.Card.Trim(), out cardNumber))
                        {
                            r.Message = "Wrong user card, can't transform to number: " + uc.Card;
                            r.Status = (int)UsersServiceResponseStatus.CardNotNumber;
                            r.ClientMessage = new List<MessageToTranslate>();
                            r.AddMessagePart(new MessageToTranslate("card_not_number", false));
                            r.AddMessagePart(new MessageToTranslate(uc.Card, true));
                            return false;
                        }

                        if (uc.UseKeypad)
                        {
                            if (!ValidateMinimumLength(ref r, uc.Card, x, UsersServiceResponseStatus.CardMinimumLengthViolation, "At least one card from additional cards does not meet the minimum allowed card number length, which is: ", "mm_at_least_one_card_number_from_additional_cards_does_not_meet_the_minimum_length_requirement_which_is"))
                                return false;
                            if (!ValidateMaximumValue(ref r, cardNumber, maxCardNumberValue, UsersServiceResponseStatus.CardMaximumValueViolation, "At least one card number from additional cards exceeds the maximum value: ", "mm_at_least_one_card_number_from_additional_cards_exceeds_the_maximum_value"))
                                return false;
                        }

                        // A PIN on an additional card must meet the minimum length, must not start
                        // with zero and, when numeric, must stay below the maximum value. A
                        // non-numeric PIN skips only the value check.
                        if (!string.IsNullOrWhiteSpace(uc.Pin))
                        {
                            if (!ValidateMinimumLength(ref r, uc.Pin, x, UsersServiceResponseStatus.PinMinimumLengthViolation, "At least one pin from additional cards does not meet the minimum length requirement, which is: ", "mm_at_least_one_pin_from_additional_cards_does_not_meet_the_minimum_length_requirement_which_is"))
                                return false;
                            if (ulong.TryParse(uc.Pin, out ulong pinNumberValue))
                                if (!ValidateMaximumValue(ref r, pinNumberValue, maxCardNumberValue, UsersServiceResponseStatus.CardMaximumValueViolation, "The maximum allowed pin value is: ", "mm_at_least_one_pin_from_additional_cards_exceeds_the_maximum_value"))
                                    return false;
                            if (!ValidateLeadingZeroes(ref r, uc.Pin, UsersServiceResponseStatus.PinLeadingZeroesViolation, "The pins from additional cards are not allowed to have leading zeroes", "mm_pins_from_additional_cards_are_not_allowed_to_have_leading_zeroes"))
                                return false;
                        }

                    }
                }// foreach



                // The main plate counts as a conflict only when a different user owns it.
                if (request.User.CardType == UserCardType.Vehicle_registration_plate && !string.IsNullOrWhiteSpace(request.User.VehicleRegistrationPlate)) // If the card is a plate set for each controller a value 0 (not allowed but needed for access)
                {
                    Fentevo.Domain.User? usrV = Fentevo.Application.Repositories.UsersRepository.FindByVehicleRegistrationPlate(request.User.VehicleRegistrationPlate);
                    if (usrV != null && usrV.Id != request.User.Id)
                        exists3.Add(request.User.VehicleRegistrationPlate);
                }



                // Every collected card is checked against the reserved numbers and against the
                // cards of other users.
                foreach (string c in uc3)
                {
                    uint iV;
                    // Only values that parse as uint can match the reserved list; larger numbers
                    // skip this check.
                    if (UInt32.TryParse(c, out iV))
                    {
                        // A reserved number fails at once without setting ClientMessage, unlike
                        // the other failures.
                        if (Enum.IsDefined(typeof(Fentevo.FentevoLib.Definitions.ReservedUserCardNumbers), iV))
                        {
                            r.Message = "Requested card is from reserved list.";
                            r.Id = request.User.Id;
                            r.Status = (int)UsersServiceResponseStatus.ReservedCard;
                            return false;
                        }
                    }


                    // Lookup by each card; a card owned by this same user is allowed, and empty
                    // strings never count as a conflict.
                    Fentevo.Domain.User? usr = Fentevo.Application.Repositories.UsersRepository.FindByCardNumber(c);
                    if (usr != null && usr.Id != request.User.Id && !string.IsNullOrEmpty(c))
                    {
                        exists3.Add(c);
                    }
                }

                // All conflicts are reported together, with distinct values joined by a comma,
                // e.g. "1234, AB123".
                if (exists3.Count > 0)
                {
                    r.Message = "CardExists";
                    r.Id = request.User.Id;
                    r.Status = (int)UsersServiceResponseStatus.CardExist;
                    r.ClientMessage = new List<MessageToTranslate>();
                    r.AddMessagePart(new MessageToTranslate("mm_user_card", false));
                    r.AddMessagePart(new MessageToTranslate(string.Join(", ", exists3.Distinct()), true, 2));
                    r.AddMessagePart(new MessageToTranslate("csm_already_exist", false));

                }
                else
                {
                    //Check if one or more users have the same personal ID
                    Fentevo.Domain.User? usr = Fentevo.Application.Repositories.UsersRepository.FindByPersonalId(request.User.PersonalId?.Trim() ?? "");
                    // A missing personal ID is looked up as an empty string; a match counts only
                    // if it belongs to another user, and the response then takes that user's id.
                    if (usr != null && request.User.Id != usr.Id)
                    {
                        r.Message = "PersonalIdExists";
                        r.Id = usr.Id;
                        r.Status = (int)UsersServiceResponseStatus.PersonalIdExists;
                        r.ClientMessage = new List<MessageToTranslate>();
                        r.AddMessagePart(new MessageToTranslate("mm_personal_ID", false));
                        r.AddMessagePart(new MessageToTranslate(usr.PersonalId.ToString(), true, 2));
                        r.AddMessagePart(new MessageToTranslate("csm_already_exist", false));

                    }
                    else
                    {
                        // The trimmed PIN is written back into the request, so the caller
                        // continues with the normalized value.
                        request.User.Pin = request.User.Pin?.Trim() ?? "";
                        if (!string.IsNullOrWhiteSpace(request.User.Pin))
                        {
                            ulong pinNumberValue = 0;
                            // The main PIN must be fully numeric, unlike additional-card PINs,
                            // where a non-numeric value only skips the value check.
                            if (!ulong.TryParse(request.User.Pin, out pinNumberValue))
                            {
                                r.Message = "mm_InvalidPIN";
                                r.Status = (int)UsersServiceResponseStatus.InvalidPIN;
                                r.Translated = false;
                                return false;
                            }

                            // The checks run in order: length, then value, then leading zero. With
                            // x = 4, "123" fails on length, while "0123" passes length and value
                            // but fails on the leading zero.
                            if (!ValidateMinimumLength(ref r, request.User.Pin, x, UsersServiceResponseStatus.PinMinimumLengthViolation, "The minimum allowed pin length is: ", "mm_the_minimum_allowed_pin_length_is"))
                                return false;

                            if (!ValidateMaximumValue(ref r, pinNumberValue, maxCardNumberValue, UsersServiceResponseStatus.PinMaximumValueViolation, "The maximum allowed pin value is: ", "mm_the_pin_value_exceeds_the_allowed_value_on_the_controller"))
                                return false;

                            if (!ValidateLeadingZeroes(ref r, request.User.Pin, UsersServiceResponseStatus.PinLeadingZeroesViolation, "The pin is not allowed to have leading zeroes", "mm_the_pin_is_not_allowed_to_have_leading_zeroes"))
                                return false;
                        }

                        // Username and email are checked only for users who can log in.
                        if (request.User.IsLoginAllowed)
                        {

                            if (!string.IsNullOrWhiteSpace(request.User.Username))
                            {
                                // The lookup uses the untrimmed username, while the message shows
                                // the trimmed one.
                                un = request.User.Username.Trim();
                                usr = Fentevo.Application.Repositories.UsersRepository.FindByUsername(request.User.Username);
                                if (usr != null && request.User.Id != usr.Id)
                                {
                                    r.Message = "UsernameExists";
                                    r.Id = usr.Id;
                                    r.Status = (int)UsersServiceResponseStatus.UsernameExists;

                                    // An existing client message list is appended to instead of
                                    // replaced.
                                    if (r.ClientMessage == null)
                                        r.ClientMessage = new List<MessageToTranslate>();

                                    r.AddMessagePart(new MessageToTranslate("trace_username", false));
                                    r.AddMessagePart(new MessageToTranslate(un, true, 2));
                                    r.AddMessagePart(new MessageToTranslate("csm_already_exist", false));
                                    r.AddMessagePart(new MessageToTranslate(" [" + usr.LastAndFirstName + "] ", true, 4));

                                    return false;
                                }
                            }

                            // Email is trimmed and checked only when login is allowed; a missing
                            // email counts as empty.
                            request.User.Email = request.User.Email?.Trim() ?? "";
                            // A non-empty email must pass the mail address validator; an empty
                            // email is accepted.
                            if (request.User.Email != "")//email is not required
                            {
                                if (!Fentevo.FentevoLib.Utils.Validators.IsValidMailAddress(request.User.Email))
                                {
                                    r.Message = "mm_invalid_email";
                                    r.Translated = false;
                                    r.Status = (int)UsersServiceResponseStatus.InvalidEmail;
                                    return false;
                                }
                            }
                        }

                        // A time-attendance user must have a start date; the default DateTime
                        // value counts as missing.
                        if (request.User.IsTimeAttendance && request.User.TAStartDate == default)
                        {
                            r.Message = "mm_tastartdate_missing";
                            r.Translated = false;
                            r.Status = (int)UsersServiceResponseStatus.StartDateMising;
                        }
                        else
                        {
                            // At most one user may have the NoAccess card type. The check loads
                            // every user and ignores this user's own record, so updating the
                            // existing NoAccess user still passes.
                            if (request.User.CardType == UserCardType.NoAccess && Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.User>.GetAll().Exists(usr => usr.CardType == UserCardType.NoAccess && usr.Id != request.User.Id))
                            {
                                r.Message = "mm_only_one_noaccess";
                                r.Translated = false;
                                r.Status = (int)UsersServiceResponseStatus.MultipleNoAccessCards;
                            }
                            else
                            {
                                // This is the only place ret becomes true.
                                ret = true;
                            }
                        }

                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Trims the value before measuring it, so surrounding spaces do not count toward the
        /// minimum.
        /// </summary>
        private bool ValidateMinimumLength(ref UsersServiceResponse r, string valueToCheck, int minimumAllowedValueLength, UsersServiceResponseStatus status, string message, string messageToTranslate)
        {
            if (valueToCheck.Trim().Length < minimumAllowedValueLength)
            {
                // The plain message gets the limit appended, and the client message carries the
                // translation key plus the limit as a literal part.
                r.Message = message + minimumAllowedValueLength.ToString();
                r.Status = (int)status;
                r.ClientMessage = new List<MessageToTranslate>();
                r.AddMessagePart(new MessageToTranslate(messageToTranslate, false));
                r.AddMessagePart(new MessageToTranslate(minimumAllowedValueLength.ToString(), true));
                r.Translated = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The comparison is inclusive: a value equal to maximumAllowedValue is rejected as well.
        /// </summary>
        private bool ValidateMaximumValue(ref UsersServiceResponse r, ulong valueToCheck, ulong maximumAllowedValue, UsersServiceResponseStatus status, string message, string messageToTranslate)
        {
            if (valueToCheck >= maximumAllowedValue)
            {
                r.Message = message + maximumAllowedValue.ToString();
                r.Status = (int)status;
                r.ClientMessage = new List<MessageToTranslate>();
                r.AddMessagePart(new MessageToTranslate(messageToTranslate, false));
                r.AddMessagePart(new MessageToTranslate(maximumAllowedValue.ToString(), true));
                r.Translated = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// A single "0" is also rejected, because it starts with zero.
        /// </summary>
        private bool ValidateLeadingZeroes(ref UsersServiceResponse r, string valueToCheck, UsersServiceResponseStatus status, string message, string messageToTranslate)
        {
            if (valueToCheck.Trim().StartsWith("0"))
            {
                r.Message = message;
                r.Status = (int)status;
                r.ClientMessage = new List<MessageToTranslate>();
                r.AddMessagePart(new MessageToTranslate(messageToTranslate, false));
                r.Translated = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fails when the visitor is the last front-desk visitor in any lift group they belong to
        /// at `now`. Other card types, and visitors with no lift groups, pass.
        /// </summary>
        private bool checkFrontDeskVisitorGroups(Fentevo.Domain.User user, DateTime now, ref UsersServiceResponse r)
        {
            if (user.CardType == UserCardType.FrontDeskVisitor)
            {

                // Groups are looked up by user id and card at `now`; only lift-type collections
                // are checked further.
                foreach (var accessCol in Fentevo.Application.Repositories.AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, now))
                {

                    if (accessCol.Type == Fentevo.Domain.AccessCollectionType.lift)
                    {


                        var users = Fentevo.Application.Repositories.UsersRepository.GetUsersForGroup(accessCol.Id, now);
                        // If another front-desk visitor is in the same lift group, this group is
                        // fine and the loop moves to the next collection.
                        if (users.Any(u => u.CardType == UserCardType.FrontDeskVisitor && u.Id != user.Id))
                            continue;

                        // The first lift group without another front-desk visitor ends the check
                        // with the LastAccessCard status.
                        r.Status = (int)UsersServiceResponseStatus.LastAccessCard;
                        r.Message = "csm_last_access_card";
                        r.Translated = false;
                        return false;

                    }
                }

            }
            return true;
        }

    }
}
