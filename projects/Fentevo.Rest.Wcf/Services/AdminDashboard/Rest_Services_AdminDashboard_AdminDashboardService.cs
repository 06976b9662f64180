/*
 * Serves the admin dashboard calls. RecoverProtocolCard lets a super admin recover a protocol card
 * through the controller behind a place's reader, then marks the matching user and user card keys
 * as valid. The other public calls return dashboard items, license data or an upgrade request,
 * each gated by an administrator session and the PREVIEW right on the START_PAGE menu.
 * sessionData, IsSuperAdmin and SaveTraceMessage come from ServiceBase, and LockManager.Locker
 * guards the repositories. RecoverProtocolCard reads configuration under a read lock, releases it
 * for the hardware call, then takes a write lock to update users.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.DataTypes;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using System.Threading.Tasks;
using System.IO;

namespace Fentevo.Rest.Services.AdminDashboard
{

    /// <summary>
    /// Each public call builds its own response and returns early on the first failed check, with
    /// Status and Message filled in.
    /// </summary>
    class AdminDashboardService : ServiceBase, IAdminDashboardService
    {
        /// <summary>
        /// Created once in the constructor; RecoverProtocolCard and InsufficientUserRights both log
        /// through it.
        /// </summary>
        private IMessageLog logger = null;

        public AdminDashboardService()
            : base()
        {
            logger = MessageLogFactory.GetMessageLogger();
        }

        /// <summary>
        /// request.Id is treated as a place id. On success the response goes back as it was
        /// created, with no status or message set by this method; each failure path sets Status and
        /// an untranslated Message.
        /// </summary>
        public async Task<AdminDashboardResponse> RecoverProtocolCard(AdminDashboardRequest request)
        {
            var response = new AdminDashboardResponse();
            // The super admin check runs before any lock is taken, so a rejected caller never
            // touches the repositories.
            if (!IsSuperAdmin())
            {
                response.Status = AdminDashboardResponse.StatusInsufficientRights;
                response.Message = "csm_insufficient_rights";
                response.Translated = false;
                return response;
            }

            // Only the id leaves the read lock, so that lock is released before the asynchronous
            // hardware call.
            int controllerId;

            using (LockManager.Locker.ReadLock())
            {
                // Walks place, then its connected reader, then the reader's parent controller; a
                // missing link ends with StatusInvalidConfiguration naming the id that was not
                // found.
                var place = PlacesRepository.GetPlace(request.Id);
                if (place == null)
                {
                    response.Status = AdminDashboardResponse.StatusInvalidConfiguration;
                    response.Message = "Unknown place Id=" + request.Id + ".";
                    response.Translated = false;
                    return response;
                }

                // The place must have recovery switched on, even when its reader and controller
                // exist.
                if (!place.ProtocolCardRecovery)
                {
                    response.Status = AdminDashboardResponse.StatusInvalidConfiguration;
                    response.Message = "Protocol card recovery not enabled on place Id=" + place.Id + ".";
                    response.Translated = false;
                    return response;
                }

                var reader = HardwareRepository.GetReader(place.ConnectedReader);
                if (reader == null)
                {
                    response.Status = AdminDashboardResponse.StatusInvalidConfiguration;
                    response.Message = "Unknown reader Id=" + place.ConnectedReader + ".";
                    response.Translated = false;
                    return response;
                }

                var controller = HardwareRepository.GetController(reader.Parent);
                if (controller == null)
                {
                    response.Status = AdminDashboardResponse.StatusInvalidConfiguration;
                    response.Message = "Unknown controller Id=" + reader.Parent + ".";
                    response.Translated = false;
                    return response;
                }
                controllerId = controller.Id;
            }

            // Awaited outside every lock, so other callers are not blocked while the hardware
            // answers.
            var cardNumber = await Fentevo.Application.Managers.HardwareManager.Instance.RecoverProtocolCard(controllerId);

            // A negative value means failure; zero and positive values are used as card numbers.
            if (cardNumber < 0)
            {
                response.Status = AdminDashboardResponse.StatusOperationFailed;
                response.Message = "ac_failed_to_recover_protocol_card";
                response.Translated = false;
                return response;
            }

            string message;
            // A write lock is needed because both the users and the user cards repositories are
            // changed below.
            using (LockManager.Locker.WriteLock())
            {
                // One timestamp is shared by both updates, so the user and the user card record
                // the same change time.
                var now = DateTime.Now;

                // The number becomes the lookup key for both repositories, for example 12345
                // becomes "12345".
                var card = cardNumber.ToString();
                var user = UsersRepository.FindByCardNumber(card);
                // The user is updated only when its Card equals the recovered number exactly, but
                // the message below still names any user that was returned.
                if (user != null && user.Card == card)
                {
                    user.Card3ProKeyStatus = UserCardKeyStatus.VALID;
                    user.Card3ProKeyStatusChangedAt = now;
                    UsersRepository.Update(user);
                }

                // Also check user cards
                var userCard = UserCardsRepository.GetFirstByCard(card);
                // Independent of the user branch, so a user and a user card can both be updated
                // for the same card.
                if (userCard != null)
                {
                    userCard.Card3ProKeyStatus = UserCardKeyStatus.VALID;
                    userCard.Card3ProKeyStatusChangedAt = now;
                    UserCardsRepository.Save(userCard);
                }

                // Builds text such as "Recovered protocol card 12345 for user X.", where X is the
                // user's string form.
                message = "Recovered protocol card " + card;
                if (user != null)
                {
                    message += " for user " + user;
                }
                message += ".";
            }

            // Tracing and logging happen after the write lock is released; the trace is keyed to
            // the place id from the request.
            SaveTraceMessage(ServiceIds.AdminDashboard, TraceAction.Recover, typeof(Place), request.Id, message);
            logger.LogMessage(Message.A2006, message, "", "RecoverProtocolCard");

            return response;
        }

        /// <summary>
        /// Return all items to be displayed on Admin Dashboard UI
        /// </summary>
        /// <returns></returns>
        public AdminDashboardResponse GetAdminDashboardItems()
        {
            // The upgradable read lock covers the session and rights checks as well as the
            // repository read.
            using (LockManager.Locker.UpgradableReadLock())
            {
                var result = new AdminDashboardResponse();

                // Passing false accepts any administrator session; super admin status only changes
                // which items the repository returns.
                if (!isAdminSession(false, ref result))
                {
                    return result;
                }
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.PREVIEW, AdminRight.MenuActions.START_PAGE.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientUserRights(ref result, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.PREVIEW, AdminRight.MenuActions.START_PAGE.ToString());
                    return result;
                }
                result.DashboardItems = AdminDashboardRepository.GetAdminDashboardItems(
                    sessionData.IsSuperAdmin);
                return result;
            }
        }

        public AdminDashboardResponse GetCodeksLicenseData()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var result = new AdminDashboardResponse();

                // Passing true requires a super admin; a plain admin gets false back with the
                // result's Status and Message left as they were created.
                if (!isAdminSession(true, ref result))
                {
                    return result;
                }
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.PREVIEW, AdminRight.MenuActions.START_PAGE.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientUserRights(ref result, AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.PREVIEW, AdminRight.MenuActions.START_PAGE.ToString());
                    return result;
                }
                // License data is built in the administrator's language.
                result.LicenseData = AdminDashboardRepository.GetCodeksLicenseData(sessionData.Admin.Language);
                return result;
            }
        }

        /// <summary>
        /// Returns a raw stream, so failures are reported as a fault stream rather than through a
        /// response object.
        /// </summary>
        public Stream GetCodeksUpgradeRequest()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {

                Stream result = null;

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, AdminRight.ActionsEnum.PREVIEW, AdminRight.MenuActions.START_PAGE.ToString()));
                // The session check runs first, so IsSuperAdmin and the rights check are reached
                // only for administrator sessions; all three failures share one fault message.
                if (!isAdminSession() || !IsSuperAdmin() || !checkAdminAnyRights(rights))
                {
                    return CreateStreamFault(AdminDashboardResponse.StatusInsufficientRights, "User does not have required right " + AdminRight.ActionsEnum.PREVIEW + " on object " + AdminRight.MenuActions.START_PAGE);
                }

                // Stops at the first license that is not activated and names its serial, in a
                // message translated to the user's language with the given fallback text.
                foreach (LicenseData l in CodeksConfigManager.allLicenses)
                {
                    if (!l.isActivated)
                    {
                        return CreateStreamFault(AdminDashboardResponse.StatusLicenseNotActivated, TranslationManager.Translate("csm_plase_Activate", "Please activate license: ", GetUsersLanguage()) + l.serial);
                    }
                }

                // Reached only when every license is activated, or when there are none.
                result = AdminDashboardRepository.GetUpgradeRequest(sessionData.Admin.Language);
                return result;
            }
        }

        /// <summary>
        /// Used by GetCodeksUpgradeRequest, which reports failures through a stream and has no
        /// response to fill.
        /// </summary>
        private bool isAdminSession()
        {
            if (sessionData == null || sessionData.SessionType != SessionTypes.ADMINISTRATOR)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets StatusInvalidSession only for a missing or non-administrator session.
        /// </summary>
        private bool isAdminSession(bool superAdminRequired, ref AdminDashboardResponse response)
        {
            if (sessionData == null || sessionData.SessionType != SessionTypes.ADMINISTRATOR)
            {
                response.Status = AdminDashboardResponse.StatusInvalidSession;
                response.Message = "Administrator rights required for this call";
                return false;
            }

            // A super admin failure leaves the response untouched.
            if (superAdminRequired && !sessionData.IsSuperAdmin)
                return false;

            return true;
        }

        /// <summary>
        /// Writes a small XML fault with the status and message inserted as given.
        /// </summary>
        private Stream CreateStreamFault(int status, string message)
        {
            // Create the output stream
            System.IO.MemoryStream destination = new System.IO.MemoryStream();
            System.IO.StreamWriter writer = new System.IO.StreamWriter(destination);

            // Fill output stream with the fault:
            writer.Write("<Fault>");
            writer.Write("  <Status>" + status.ToString() + "</Status>");
            writer.Write("  <Message>" + message + "</Message>");
            writer.Write("</Fault>");

            // Flush the writer and return the stream:
            writer.Flush();
            // Rewinds to the start so the caller reads the fault from the beginning; the writer is
            // not disposed, since disposing it would close the stream.
            destination.Position = 0;
            return destination;
        }

        /// <summary>
        /// Builds text such as "User does not have required right PREVIEW on object MENU
        /// [START_PAGE]", logs it, and marks it as already translated.
        /// </summary>
        public void InsufficientUserRights(ref AdminDashboardResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = AdminDashboardResponse.StatusInsufficientRights;
            string s = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            logger.LogMessage(Message.S1004, s, "", "", null, 3);
            r.Message = s;
            r.Translated = true;
        }
    }
}
