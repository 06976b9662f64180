/*
 * Provides POST endpoints for monthly saldo transfer requests: the signed-in user adds, cancels
 * and checks a request for a month, and a manager lists, filters and processes requests of the
 * users returned for them by GetUsersForDepartmentManager. Every endpoint first checks the TA
 * licence and an HTClient session, and reports problems as a negative Status with a message rather
 * than by throwing. Reads run under the shared LockManager read or upgradable read lock and writes
 * under its write lock, and reads and changes are logged through SaveTraceMessage. Processing also
 * takes a per-user lock and a database transaction and, on approval, writes the approved amount
 * into the owner's saldo for that month.
 */
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.SaldoTransferRequests
{
    /// <summary>
    /// Each action's route is appended to the controller route, so adding is posted to
    /// access/saldotransferrequests/add.
    /// </summary>
    [ApiController]
	[Route("access/saldotransferrequests")]
	public class SaldoTransferRequestController : Fentevo.Rest.Controllers.FentevoWebApiControllerBase
	{
		public SaldoTransferRequestController(IHttpContextAccessor httpContextAccessor): base(typeof(SaldoTransferRequestController), httpContextAccessor)
		{
		}

		[HttpPost]
		[Route("add")]
		public SaldoTransferRequestResponse AddSaldoTransferRequest(SaldoTransferRequestRequest request)
		{
			var response = new SaldoTransferRequestResponse();

			// Both the TA licence and an HTClient session are required; failing either gives
			// Status -1 before the request body is looked at.
			if (!hasLicenceAndSession())
			{
				response.Status = -1;
				response.Message = "Invalid session";

				return response;
			}

			// Keeps month and year inside the range DateTime accepts (years 1 to 9999), so the
			// later new DateTime(request.Year, request.Month, 1) cannot throw; anything outside
			// gives -7.
			if (!(request.Month >= 1 && request.Month <= 12 && request.Year >= DateTime.MinValue.Year && request.Year <= DateTime.MaxValue.Year))
			{
				response.Status = -7;
				response.Message = "Request date is not valid";

				return response;
			}

			// kedy sa daju spravit requesty? moze ist len o jeden mesiac v buducnosti
			var today = DateTime.Today;

			// Next month is always accepted. AddMonths(1) rolls the year over, so in December the
			// only month matched here is January of the following year.
			var compare = today.AddMonths(1);

			if (!(request.Year == compare.Year && request.Month == compare.Month))
			{
				// kedy predtym? an den <= nastavenie v setting-u taLastStrProcessDay
				int lastDay = SettingsRepository.GetValue("taLastStrProcessDay", 4);

				if (!(request.Year == today.Year && request.Month == today.Month && today.Day <= lastDay))
				{
					response.Status = -7;
					response.Message = "Requests only possible for next month or current month before day " + lastDay;

					return response;
				}
			}

			// kedze mozno ze ked sa dostavam aj do inych mesiacov, ked NEE je spravene locknutie casov skusim rovno testovat aj samostatne datum:

			if (TAUtils.IsEditingLocked(sessionData.User.Id, new DateTime(request.Year, request.Month, 1)))
			{
				// Reached when editing is locked for the user at the first day of the requested
				// month; Message holds a key rather than text, with Translated set to false.
				response.Status = -7;
				response.Message = "csm_editing_already_locked";
				response.Translated = false; // automaticky sa specializovane moduly prekladaju
				return response;
			}

			// The global write lock covers adding the request, the notification mail and the trace
			// as one step for other writers.
			using (LockManager.Locker.WriteLock())
			{
				// The returned request is sent back as the only list entry, and its Id goes into
				// the trace.
				var str = SaldoTransferRequestRepository.AddSaldoTransferRequestRequest(sessionData.User.Id, request.Year, request.Month, request.RequestedTransfer, request.RequestComment);

				SaldoTransferRequestRepository.sendUserNotificationMail(str, sessionData.User.Id, false); // vola sa podla nastavenia

				response.SaldoTransferRequest = new List<Domain.TA.SaldoTransferRequest>();
				response.SaldoTransferRequest.Add(str);

				SaveTraceMessage(ServiceIds.AddSaldoTransferRequest, Fentevo.FentevoLib.Definitions.TraceAction.METHOD_CALL, typeof(Fentevo.Domain.TA.SaldoTransferRequest), str.Id, null, null, null, null, null, null);
			}

			return response;
		}

		[HttpPost]
		[Route("cancel")]
		public SaldoTransferRequestResponse CancelSaldoTransferRequest(SaldoTransferRequestRequest request)
		{
			var response = new SaldoTransferRequestResponse();

			if (!hasLicenceAndSession())
			{
				response.Status = -1;
				response.Message = "Invalid session";

				return response;
			}

			if (!(request.Month >= 1 && request.Month <= 12 && request.Year >= DateTime.MinValue.Year && request.Year <= DateTime.MaxValue.Year))
			{
				response.Status = -7;
				response.Message = "Request date is not valid";

				return response;
			}

			// kedy sa daju spravit requesty? moze ist len o jeden mesiac v buducnosti
			var today = DateTime.Today;

			var compare = today.AddMonths(1);

			// Cancelling is limited to next month only; there is no taLastStrProcessDay window
			// here, so a request for the current month gets -7.
			if (!(request.Year == compare.Year && request.Month == compare.Month))
			{
				response.Status = -7;
				response.Message = "Requests only possible for next month";

				return response;
			}

			using (LockManager.Locker.WriteLock())
			{
				// A user can have several requests for one month; the one with the highest Id is
				// taken as the current one.
				var str = SaldoTransferRequestRepository.GetByUserIdYearMonth(sessionData.User.Id, request.Year, request.Month).OrderByDescending(str => str.Id).FirstOrDefault(); // na prvej by mala byt posledna

				// No request, or one no longer Requested, returns the response unchanged: no list
				// and no error message.
				if (str == null)
				{
					return response;
				}

				if (str.Status != SaldoTransferRequestStatus.Requested)
				{
					return response;
				}

				// Only a Requested entry becomes Canceled; the last argument to the mail call is
				// true here and in processing, false when adding.
				str.Status = Domain.TA.SaldoTransferRequestStatus.Canceled;

				SaldoTransferRequestRepository.Save(str);

				SaldoTransferRequestRepository.sendUserNotificationMail(str, sessionData.User.Id, true); // vola sa podla nastavenia
				SaveTraceMessage(ServiceIds.CancelSaldoTransferRequest, Fentevo.FentevoLib.Definitions.TraceAction.EDIT_ACTION, typeof(Fentevo.Domain.TA.SaldoTransferRequest), str.Id , null, null, null, null, null, null);
			}

			return response;
		}

		[HttpPost]
		[Route("getall")]
		public SaldoTransferRequestResponse GetAllSaldoTransferRequest(SaldoTransferRequestRequest request)
		{
			var response = new SaldoTransferRequestResponse();

			if (!hasLicenceAndSession())
			{
				response.Status = -1;
				response.Message = "Invalid session";

				return response;
			}

			using (LockManager.Locker.UpgradableReadLock())
			{
				// Users the caller may process requests for; GetAll is narrowed to their requests,
				// so a caller with no such users gets an empty list.
				var userIds = UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, Domain.AdminRight.ObjectTypeEnum.SaldoTransferRequestProcess).Select(u => u.Id).ToList();

				response.SaldoTransferRequest = SaldoTransferRequestRepository.GetAll().Where(str => userIds.Contains(str.UserId)).ToList();

				SaveTraceMessage(ServiceIds.GetAllSaldoTransferRequest, Fentevo.FentevoLib.Definitions.TraceAction.DATA_READ, typeof(Fentevo.Domain.TA.SaldoTransferRequest), 0, null, null, null, null, null, null);
			}

			return response;
		}

		[HttpPost]
		[Route("get")]
		public SaldoTransferRequestResponse GetSaldoTransferRequests(SaldoTransferRequestRequest request)
		{
			var response = new SaldoTransferRequestResponse();

			if (!hasLicenceAndSession())
			{
				response.Status = -1;
				response.Message = "Invalid session";

				return response;
			}

			using (LockManager.Locker.UpgradableReadLock())
			{
				// filter list (people)

				var availableUsers = UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, Domain.AdminRight.ObjectTypeEnum.SaldoTransferRequestProcess);

				var userIds = availableUsers.Select(u => u.Id).ToList();

				// The request's filters narrow the repository result first; the department manager
				// check is applied afterwards, so filters alone never return requests of other
				// users.
				var saldoRequests = SaldoTransferRequestRepository.GetSaldoTransferRequests(
					request.FilterId,
					request.FilterUser,
					request.FilterMonth,
					request.FilterYear,
					request.FilterStatus,
					request.FilterRequestComment,
					request.FilterProcessComment,
					request.FilterPUser)
									.Where(str => userIds.Contains(str.UserId)).ToList();

				response.SaldoTransferRequest = saldoRequests;

				SaveTraceMessage(ServiceIds.GetSaldoTransferRequests, Fentevo.FentevoLib.Definitions.TraceAction.DATA_READ, typeof(Fentevo.Domain.TA.SaldoTransferRequest), 0, null, null, null, null, null, null);
			}

			return response;
		}

		[HttpPost]
		[Route("status")]
		public SaldoTransferRequestResponse GetSaldoTransferRequestStatus(SaldoTransferRequestRequest request)
		{
			var response = new SaldoTransferRequestResponse();

			if (!hasLicenceAndSession())
			{
				response.Status = -1;
				response.Message = "Invalid session";

				return response;
			}

			Domain.TA.SaldoTransferRequest requestStatus;

			using (LockManager.Locker.ReadLock())
			{
				// Looks up the caller's own latest request for the given month; no date check is
				// made here, and with none found the response goes back without a list.
				requestStatus = SaldoTransferRequestRepository.GetByUserIdYearMonth(sessionData.User.Id, request.Year, request.Month).OrderByDescending(str => str.Id).FirstOrDefault();

				if (requestStatus == null)
				{
					return response;
				}
			}

			// Only status, process comment and one amount are copied into a new object:
			// ApprovedTransfer when Approved, otherwise RequestedTransfer; every other field keeps
			// its default.
			var str = new Domain.TA.SaldoTransferRequest();

			str.Status = requestStatus.Status;

			if (requestStatus.Status == Domain.TA.SaldoTransferRequestStatus.Approved)
			{
				str.ApprovedTransfer = requestStatus.ApprovedTransfer;
			}
			else
			{
				str.RequestedTransfer = requestStatus.RequestedTransfer;
			}

			str.ProcessComment = requestStatus.ProcessComment;

			response.SaldoTransferRequest = new List<Domain.TA.SaldoTransferRequest>();
			response.SaldoTransferRequest.Add(str);

			SaveTraceMessage(ServiceIds.GetSaldoTransferRequestStatus, Fentevo.FentevoLib.Definitions.TraceAction.DATA_READ, typeof(Fentevo.Domain.TA.SaldoTransferRequest), str.Id, null, null, null, null, null, null);

			return response;
		}

		[HttpPost]
		[Route("process")]
		public SaldoTransferRequestResponse ProcessSaldoTransferRequest(SaldoTransferRequestRequest request)
		{
			var response = new SaldoTransferRequestResponse();

			if (!hasLicenceAndSession())
			{
				response.Status = -1;
				response.Message = "Invalid session";

				return response;
			}

			// A Status value that is not a declared member of SaldoTransferRequestStatus is
			// refused with -3.
			if (!Enum.IsDefined(typeof(Domain.TA.SaldoTransferRequestStatus), request.Status))
			{
				response.Status = -3;
				response.Message = "Invalid processing action";

				return response;
			}

			using (LockManager.Locker.WriteLock())
			{
				// This first read only finds the owner to lock; with no request or no such user, a
				// new User is used so the lock below still has an object.
				var str = SaldoTransferRequestRepository.Get(request.Id);

				var user = UsersRepository.GetUser(str?.UserId ?? 0) ?? new Domain.User();

				using (user.Locker.ObjectWriteLock())
				{
					using (var t = Fentevo.DAL.DBManager.dbHelper.BeginTransaction())
					{
						// Read again after both locks are held and inside the transaction, so the
						// checks below use current data. Each refusal below returns without
						// reaching Commit.
						str = SaldoTransferRequestRepository.Get(request.Id);

						if (str == null)
						{
							response.Status = -4;
							response.Message = "Invalid saldo transfer request ID";
							return response;
						}

						// The month lock check runs only when the session's CheckMonthLocking is
						// set; the same flag is passed on to SaveUsersOvertimePlus.
						if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(str.UserId, new DateTime(str.Year, str.Month, 1)))
						{
							response.Status = -7;
							response.Message = "csm_editing_already_locked";
							response.Translated = false; // automaticky sa specializovane moduly prekladaju
							return response;
						}

						var availableUsers = UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, false, Domain.AdminRight.ObjectTypeEnum.SaldoTransferRequestProcess);

						var userIds = availableUsers.Select(u => u.Id).ToList();

						// The request's owner must be among the users this manager may process for
						// SaldoTransferRequestProcess, or the result is -2.
						if (!userIds.Contains(str.UserId))
						{
							response.Status = -2;
							response.Message = "No right to process this request";

							return response;
						}

						// Expired gives -5 and any other status except Requested gives -6, so a
						// request is processed at most once.
						if (str.Status == Domain.TA.SaldoTransferRequestStatus.Expired)
						{
							response.Status = -5;
							response.Message = "Request has already expired";

							return response;
						}

						if (str.Status != Domain.TA.SaldoTransferRequestStatus.Requested)
						{
							response.Status = -6;
							response.Message = "Request has already been processed";

							return response;
						}

						// The new status is whatever the manager sent; the comment and approved
						// amount are copied as given and the manager is recorded in ProcessedBy.
						str.ProcessComment = request.ProcessComment;
						str.ApprovedTransfer = request.ApprovedTransfer;
						str.Status = request.Status;
						str.ProcessedBy = sessionData.User.Id;

						// On approval the approved amount is stored as a hand-entered plus
						// (isHandPlus) in the owner's saldo for the request's year and month,
						// inside the same transaction scope as the request save.
						if (str.Status == Domain.TA.SaldoTransferRequestStatus.Approved)
						{
							UserSaldo userHandPlus = new UserSaldo();
							userHandPlus.UserId = str.UserId;
							userHandPlus.ForYear = str.Year;
							userHandPlus.Month = str.Month;

							userHandPlus.isHandPlus = true;
							userHandPlus.HandPlus = str.ApprovedTransfer;

							UserSaldoRepository.SaveUsersOvertimePlus(userHandPlus, sessionData.CheckMonthLocking);
						}

						SaldoTransferRequestRepository.Save(str);

						SaldoTransferRequestRepository.sendUserNotificationMail(str, sessionData.User.Id, true); // vola sa podla nastavenia
						SaveTraceMessage(ServiceIds.ProcessSaldoTransferRequest, Fentevo.FentevoLib.Definitions.TraceAction.EDIT_ACTION, typeof(Fentevo.Domain.TA.SaldoTransferRequest), str.Id, "Request " + str.Status.ToString(), null, null, null, null, null);

						// Commit is reached only after the saldo entry, save, mail and trace have
						// all run without throwing.
						t.Commit();
					}
				}
			}

			return response;
		}

		/// <summary>
		/// Gate shared by every endpoint: the TA licence check (called with 0) and a session of
		/// type HTClient.
		/// </summary>
		private bool hasLicenceAndSession()
		{
			return CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksTA, 0) && CurrentSessionType == SessionTypes.HTClient;
		}
	}
}
