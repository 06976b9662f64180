/*
 * Handles saldo transfer requests: a user files or withdraws a request for a month, a manager
 * lists and processes the requests of the users they manage, and an approval writes the granted
 * amount into the user's monthly saldo. Each of the six operations first calls
 * hasLicenceAndSession. Add, cancel and process then work under a write lock on
 * LockManager.Locker, and the queries use a read or upgradable read lock. Failures come back as a
 * response carrying a status and a message, not as exceptions. Process also holds the target
 * user's own lock and a database transaction, and reaches Commit only when every check has passed.
 */
namespace Fentevo.Rest.Services.SaldoTransferRequests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fentevo.Application.Managers;
    using Fentevo.Application.Repositories;
    using Fentevo.Application.Repositories.TA;
    using Fentevo.Application.TA;
    using static Fentevo.Domain.AdminRight;
    using Fentevo.Domain.TA;
    using Fentevo.FentevoLib.Definitions;

    /// <summary>
    /// Service class that implements the service functionality.
    /// </summary>
    internal class SaldoTransferRequestService : ServiceBase, ISaldoTransferRequestService
    {
        /// <summary>
        /// Call to Add a new saldo transfer request.
        /// </summary>
        /// <param name="request">request object.</param>
        /// <returns>Response object.</returns>
        public SaldoTransferRequestResponse AddSaldoTransferRequest(SaldoTransferRequestRequest request)
        {
            SaldoTransferRequestResponse response = new SaldoTransferRequestResponse();

            // The session and licence check comes first, so an invalid session never reaches date
            // checks or repositories.
            if (!this.hasLicenceAndSession())
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidSession;
                response.Message = "Invalid session";
                return response;
            }

            // Validate request date.
            if (request.Month < 1 || request.Month > 12 || request.Year < DateTime.MinValue.Year || request.Year > DateTime.MaxValue.Year)
            {
                // Rejecting here keeps the new DateTime(request.Year, request.Month, 1) below from
                // throwing, because the checks hold the month to 1–12 and the year to 1–9999.
                response.Status = SaldoTransferRequestResponse.StatusInvalidPeriod;
                response.Message = "Request date is not valid";
                return response;
            }

            DateTime now = DateTime.Today;
            // AddMonths handles the year rollover: in December, now1m falls in January of the
            // following year, which is why the year is compared as well as the month.
            DateTime now1m = now.AddMonths(1);
            if (request.Year != now1m.Year || request.Month != now1m.Month)
            {
                // The cutoff day comes from settings, and the call passes 4 with the key. With 4,
                // a request for the current month passes on day 3 or 4 and is refused from day 5
                // on.
                int lastProcDay = SettingsRepository.GetValue("taLastStrProcessDay", 4);

                // and the request is not for current month or date has already passed for current month...
                if (request.Year != now.Year || request.Month != now.Month || now.Day > lastProcDay)
                {
                    response.Status = SaldoTransferRequestResponse.StatusInvalidPeriod;
                    response.Message = "Requests only possible for next month or current month before day " + lastProcDay.ToString();
                    return response;
                }
            }

            // A month whose editing is locked refuses new requests. The message is a key rather
            // than text, and Translated is cleared to mark that.
            if (TAUtils.IsEditingLocked(this.sessionData.User.Id, new DateTime(request.Year, request.Month, 1)))
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidPeriod;
                response.Message = "csm_editing_already_locked";
                response.Translated = false;
                return response;
            }

            // Creating the record, sending the mail and writing the trace all run under the shared
            // write lock.
            using (RWLSExtension.WriteLock(LockManager.Locker))
            {
                // Nothing here looks for an earlier request in the same month. Cancel and status
                // read only the request with the highest Id for a month, so the newest add is the
                // one they see.
                SaldoTransferRequest str = Application.Repositories.TA.SaldoTransferRequestRepository.AddSaldoTransferRequestRequest(
                    this.sessionData.User.Id, request.Year, request.Month, request.RequestedTransfer, request.RequestComment);
                // The last argument is false here and true on cancel and process.
                Fentevo.Application.Repositories.TA.SaldoTransferRequestRepository.sendUserNotificationMail(str, this.sessionData.User.Id, false);

                // The created record is returned so the client gets its stored values, including
                // the new Id.
                response.SaldoTransferRequest = new List<SaldoTransferRequest>() { str };

                this.SaveTraceMessage(
                    ServiceIds.SaldoTransferRequestServiceAddSaldoTransferRequest,
                    TraceAction.Added,
                    typeof(SaldoTransferRequest),
                    str.Id);
            }

            // Reaching the end leaves the response's own default status and message in place.
            return response;
        }

        /// <summary>
        /// Call to cancel a saldo transfer request.
        /// </summary>
        /// <param name="request">request object.</param>
        /// <returns>Response object.</returns>
        public SaldoTransferRequestResponse CancelSaldoTransferRequest(SaldoTransferRequestRequest request)
        {
            SaldoTransferRequestResponse response = new SaldoTransferRequestResponse();

            if (!this.hasLicenceAndSession())
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidSession;
                response.Message = "Invalid session";
                return response;
            }

            // Validate request date.
            if (request.Month < 1 || request.Month > 12 || request.Year < DateTime.MinValue.Year || request.Year > DateTime.MaxValue.Year)
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidPeriod;
                response.Message = "Request date is not valid";
                return response;
            }

            DateTime now = DateTime.Today;
            // Unlike add, cancel allows only next month, with no current-month window before the
            // cutoff day.
            now = now.AddMonths(1);
            if (request.Year != now.Year || request.Month != now.Month)
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidPeriod;
                response.Message = "Requests only possible for next month";
                return response;
            }

            using (RWLSExtension.WriteLock(LockManager.Locker))
            {
                // Only the newest request of the caller for that month is considered. Older ones
                // for the same month are ignored.
                SaldoTransferRequest str = SaldoTransferRequestRepository.GetByUserIdYearMonth(
                    this.sessionData.User.Id, request.Year, request.Month).OrderByDescending(s => s.Id).FirstOrDefault();
                // A missing request and one that is no longer Requested both return the untouched
                // response, so the caller cannot tell that nothing was cancelled.
                if (str == null)
                    return response;

                if (str.Status != SaldoTransferRequestStatus.Requested)
                    return response;

                // Requested is the only state that moves to CanceledByUser here. Approved,
                // rejected or expired requests stay as they are.
                str.Status = SaldoTransferRequestStatus.CanceledByUser;
                SaldoTransferRequestRepository.Save(str);
                Fentevo.Application.Repositories.TA.SaldoTransferRequestRepository.sendUserNotificationMail(str, this.sessionData.User.Id, true);

                this.SaveTraceMessage(
                    ServiceIds.SaldoTransferRequestServiceCancelSaldoTransferRequest,
                    TraceAction.Modified,
                    typeof(SaldoTransferRequest),
                    str.Id);
            }

            return response;
        }

        /// <summary>
        /// Call to get all saldo transfer request.
        /// </summary>
        /// <param name="request">request object.</param>
        /// <returns>Response object.</returns>
        public SaldoTransferRequestResponse GetAllSaldoTransferRequest(SaldoTransferRequestRequest request)
        {
            SaldoTransferRequestResponse response = new SaldoTransferRequestResponse();

            if (!this.hasLicenceAndSession())
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidSession;
                response.Message = "Invalid session";
                return response;
            }

            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                // The caller sees only requests of the users returned for them as department
                // manager. A caller who manages nobody gets an empty list.
                List<int> userIds =
                    Application.Repositories.UsersRepository.GetUsersForDepartmentManager(
                        this.sessionData.User.Id, false, ObjectTypeEnum.USER).Select(u => u.Id).ToList();

                // Every request is loaded and then filtered in memory by the managed user ids. The
                // request argument plays no part in the result.
                response.SaldoTransferRequest = Application.Repositories.TA.SaldoTransferRequestRepository.GetAll()
                    .Where(str => userIds.Contains(str.UserId)).ToList();

                // A list view is traced with id 0, since no single record is involved.
                this.SaveTraceMessage(
                    ServiceIds.SaldoTransferRequestServiceGetAllSaldoTransferRequest,
                    TraceAction.Viewed,
                    typeof(SaldoTransferRequest),
                    0);
            }

            return response;
        }

        /// <summary>
        /// Call to get saldo transfer requests.
        /// </summary>
        /// <param name="request">request object.</param>
        /// <returns>Response object.</returns>
        public SaldoTransferRequestResponse GetSaldoTransferRequests(SaldoTransferRequestRequest request)
        {
            SaldoTransferRequestResponse response = new SaldoTransferRequestResponse();

            if (!this.hasLicenceAndSession())
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidSession;
                response.Message = "Invalid session";
                return response;
            }

            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                List<int> userIds =
                    Application.Repositories.UsersRepository.GetUsersForDepartmentManager(
                        this.sessionData.User.Id, false, ObjectTypeEnum.USER).Select(u => u.Id).ToList();

                // The repository applies the caller's filters first, and the managed-user
                // restriction is applied afterwards in memory, so no filter can reach requests of
                // users outside that set.
                List<SaldoTransferRequest> saldoTransferRequests =
                                    Application.Repositories.TA.SaldoTransferRequestRepository.GetSaldoTransferRequests(
                                    request.FilterId,
                                    request.FilterUser,
                                    request.FilterMonth,
                                    request.FilterYear,
                                    request.FilterStatus,
                                    request.FilterRequestComment,
                                    request.FilterProcessComment,
                                    request.FilterPUser).Where(str => userIds.Contains(str.UserId)).ToList();

                response.SaldoTransferRequest = saldoTransferRequests;

                this.SaveTraceMessage(
                    ServiceIds.SaldoTransferRequestServiceGetSaldoTransferRequests,
                    TraceAction.Viewed,
                    typeof(SaldoTransferRequest),
                    0);
            }

            return response;
        }

        /// <summary>
        /// Call to get the status of saldo transfer.
        /// </summary>
        /// <param name="request">request object.</param>
        /// <returns>Response object.</returns>
        public SaldoTransferRequestResponse GetSaldoTransferRequestStatus(SaldoTransferRequestRequest request)
        {
            SaldoTransferRequestResponse response = new SaldoTransferRequestResponse();

            if (!this.hasLicenceAndSession())
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidSession;
                response.Message = "Invalid session";
                return response;
            }

            // Status reads only the caller's own request, and runs no period checks like those of
            // add and cancel.
            SaldoTransferRequest requestDetails;

            using (RWLSExtension.ReadLock(LockManager.Locker))
            {
                 requestDetails = SaldoTransferRequestRepository.GetByUserIdYearMonth(
                    this.sessionData.User.Id, request.Year, request.Month).OrderByDescending(s => s.Id).FirstOrDefault();
                // With no request for that month, the response carries no list and keeps its
                // default status.
                if (requestDetails == null)
                    return response;
            }

            // A new object is filled with a few fields only: the status, one of the two amounts
            // and the process comment. Id is never copied, so the trace below logs whatever the
            // new object holds instead of the stored record's id.
            SaldoTransferRequest requestStatus = new SaldoTransferRequest();

            requestStatus.Status = requestDetails.Status;
            // An approved request reports the approved amount. Any other status reports the
            // requested amount.
            if (requestDetails.Status == SaldoTransferRequestStatus.Approved)
                requestStatus.ApprovedTransfer = requestDetails.ApprovedTransfer;
            else
                requestStatus.RequestedTransfer = requestDetails.RequestedTransfer;
            requestStatus.ProcessComment = requestDetails.ProcessComment;

            response.SaldoTransferRequest = new List<SaldoTransferRequest>() { requestStatus };

            // The trace is written after the read lock has been released.
            this.SaveTraceMessage(
                ServiceIds.SaldoTransferRequestServiceGetSaldoTransferRequestStatus,
                TraceAction.Viewed,
                typeof(SaldoTransferRequest),
                requestStatus.Id);

            return response;
        }

        /// <summary>
        /// Call to process a saldo transfer request.
        /// </summary>
        /// <param name="request">request object.</param>
        /// <returns>Response object.</returns>
        public SaldoTransferRequestResponse ProcessSaldoTransferRequest(SaldoTransferRequestRequest request)
        {
            SaldoTransferRequestResponse response = new SaldoTransferRequestResponse();

            if (!this.hasLicenceAndSession())
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidSession;
                response.Message = "Invalid session";
                return response;
            }

            // Any named member of the status enum passes, and the value sent becomes the request's
            // new status. Only Approved causes the saldo write below.
            if (!Enum.IsDefined(typeof(SaldoTransferRequestStatus), request.Status))
            {
                response.Status = SaldoTransferRequestResponse.StatusInvalidProcessingAction;
                response.Message = "Invalid processing action";
                return response;
            }

            using (RWLSExtension.WriteLock(LockManager.Locker))
            {
                // This first read only finds whose lock to take. If the request or its user is
                // missing, a new User stands in so the lock statement still gets an object; a
                // missing request is reported after the read inside the transaction.
                var saldoTransferRequest = SaldoTransferRequestRepository.Get(request.Id);
                var user = UsersRepository.GetUser(saldoTransferRequest?.UserId ?? 0) ?? new Domain.User();
                // Locks are taken in this order: the global write lock, then the user's object
                // lock, then the connection and the transaction.
                using (user.Locker.ObjectWriteLock())
                {
                    using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                    {
                        using (var transaction = Fentevo.DAL.DBManager.dbHelper.BeginTransaction())
                        {
                            // The request is read again inside the transaction, and all checks and
                            // writes below use this copy.
                            SaldoTransferRequest str = SaldoTransferRequestRepository.Get(request.Id);

                            if (str == null)
                            {
                                response.Status = SaldoTransferRequestResponse.StatusInvalidSaldoTransferRequestId;
                                response.Message = "Invalid saldo transfer request ID";
                                return response;
                            }

                            // The month lock is checked only when the session asks for it, and
                            // against the request's own year and month, not the caller's.
                            if (this.sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(str.UserId, new DateTime(str.Year, str.Month, 1)))
                            {
                                response.Status = SaldoTransferRequestResponse.StatusInvalidPeriod;
                                response.Message = "csm_editing_already_locked";
                                response.Translated = false;
                                return response;
                            }

                            // The manager check runs after the month check, so a non-manager
                            // asking about a locked month gets the period status.
                            List<int> userIds =
                                Application.Repositories.UsersRepository.GetUsersForDepartmentManager(
                                    this.sessionData.User.Id, false, ObjectTypeEnum.USER).Select(u => u.Id).ToList();

                            if (!userIds.Contains(str.UserId))
                            {
                                response.Status = SaldoTransferRequestResponse.StatusUserNotManager;
                                response.Message = "No right to process this request";
                                return response;
                            }

                            // Expired has its own status. Every other state that is not Requested
                            // is reported as already processed.
                            if (str.Status == SaldoTransferRequestStatus.Expired)
                            {
                                response.Status = SaldoTransferRequestResponse.StatusAlreadyEpired;
                                response.Message = "Request has already expired";
                                return response;
                            }

                            if (str.Status != SaldoTransferRequestStatus.Requested)
                            {
                                response.Status = SaldoTransferRequestResponse.StatusAlreadyProcessed;
                                response.Message = "Request has already been processed";
                                return response;
                            }

                            // The fields are overwritten before the branch, so ApprovedTransfer is
                            // stored even when the new status is not Approved.
                            str.ProcessComment = request.ProcessComment;
                            str.ApprovedTransfer = request.ApprovedTransfer;
                            str.Status = request.Status;
                            str.ProcessedBy = this.sessionData.User.Id;

                            if (str.Status == SaldoTransferRequestStatus.Approved)
                            {
                                // On approval, a saldo entry for the request's user, year and
                                // month is saved as a manual plus equal to the approved amount,
                                // passing the session's month-locking flag on.
                                UserSaldo usrUsersOvertimePlus = new UserSaldo();

                                usrUsersOvertimePlus.UserId = str.UserId;
                                usrUsersOvertimePlus.ForYear = str.Year;
                                usrUsersOvertimePlus.Month = str.Month;
                                usrUsersOvertimePlus.isHandPlus = true;
                                usrUsersOvertimePlus.HandPlus = str.ApprovedTransfer;
                                UserSaldoRepository.SaveUsersOvertimePlus(usrUsersOvertimePlus, this.sessionData.CheckMonthLocking);
                            }

                            // The saldo entry, the saved request, the mail and the trace all come
                            // before Commit. The trace text carries the new status name, for
                            // example "Request Approved".
                            SaldoTransferRequestRepository.Save(str);
                            Fentevo.Application.Repositories.TA.SaldoTransferRequestRepository.sendUserNotificationMail(str, this.sessionData.User.Id, true);
                            this.SaveTraceMessage(
                                ServiceIds.SaldoTransferRequestServiceProcessSaldoTransferRequest,
                                TraceAction.Modified,
                                typeof(SaldoTransferRequest),
                                str.Id,
                                "Request " + str.Status.ToString());
                            // Commit is reached only on this path. Every early return above leaves
                            // the using block without it.
                            transaction.Commit();
                        }
                    }
                }
            }

            return response;
        }

        private bool hasLicenceAndSession()
        {
            // The TA module licence is checked with 0 as the second argument, and only Normal
            // sessions pass, so other session types are refused by every operation in this
            // service.
            return CodeksConfigManager.haveLicense(CodeksConfigManager.Module.TA, 0) &&
                this.CurrentSessionType == SessionTypes.Normal;
        }
    }
}
