namespace Fentevo.Rest.Services.AdminDashboard;

using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;

using Fentevo.Rest.Controllers;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

/// <summary>
/// con_AdminDashboard
/// </summary>
[ApiController]
[Route("AdminDashboard/[action]")]
public class AdminDashboardController : FentevoWebApiControllerBase
{
	/// <summary>
	/// A constructor
	/// </summary>
	/// <param name="httpContextAccessor">Added to get remote IP address from HttpContext.</param>
	public AdminDashboardController(IHttpContextAccessor httpContextAccessor) : base(typeof(AdminDashboardController), httpContextAccessor)
	{
	}

	/// <summary>
	/// Recovers a lost protocol card on a place's controller. Requires a super admin. The controller is asked to
	/// recover the card, and if that succeeds the user and user card holding that card are marked as key-valid.
	/// </summary>
	/// <param name="request">Contains the id of the place whose controller holds the lost protocol card.</param>
	/// <returns>An empty response on success, or a fault status.</returns>
	[HttpPost]
	public async Task<AdminDashboardResponse> RecoverProtocolCard(AdminDashboardRequest request)
	{
		var response = new AdminDashboardResponse();

		// Status codes used here: -2 for missing rights, -3 when the place, reader or controller
		// cannot be resolved, and -4 when the hardware recovery fails.
		if (!IsSuperAdmin())
		{
			response.Status = -2;
			response.Message = "csm_insufficient_rights";
			response.Translated = false;
			return response;
		}

		Domain.Place? place;
		int controllerId;
		// Only the controller id leaves this block, so the await below runs with no lock held and
		// the lookups are not repeated afterwards.
		using (LockManager.Locker.ReadLock())
		{
			place = PlacesRepository.GetPlace(request.Id);
			if (place == null)
			{
				response.Status = -3;
				response.Message = "Unknown place Id=" + request.Id + ".";
				response.Translated = false;
				return response;
			}

			if (!place.ProtocolCardRecovery)
			{
				response.Status = -3;
				response.Message = "Protocol card recovery not enabled on place Id=" + place.Id + ".";
				response.Translated = false;
				return response;
			}

			var reader = HardwareRepository.GetReader(place.ConnectedReader);
			if (reader == null)
			{
				response.Status = -3;
				response.Message = "Unknown reader Id=" + place.ConnectedReader + ".";
				response.Translated = false;
				return response;
			}

			// The reader's Parent is the id of the controller the reader hangs on, so the chain is
			// place, then connected reader, then its controller.
			var controller = HardwareRepository.GetController(reader.Parent);
			if (controller == null)
			{
				response.Status = -3;
				response.Message = "Unknown controller Id=" + reader.Parent + ".";
				response.Translated = false;
				return response;
			}

			controllerId = controller.Id;
		}

		// Learn outside the lock — this is a long-running hardware operation.
		var cardNumber = await HardwareManager.Instance.RecoverProtocolCard(controllerId);
		// A negative card number is the failure signal from the hardware recovery; zero and above
		// are treated as a card number.
		if (cardNumber < 0)
		{
			response.Status = -4;
			response.Message = "ac_failed_to_recover_protocol_card";
			response.Translated = false;
			return response;
		}

		// Mark the user and the user card holding the recovered card as key-valid.
		string message;
		// A write lock is taken because both the user and the user card records may be modified.
		using (LockManager.Locker.WriteLock())
		{
			// One timestamp is shared so the user and the user card record the same change time.
			var now = DateTime.Now;
			var card = cardNumber.ToString();

			var user = UsersRepository.FindByCardNumber(card);
			// A user is updated only when its Card equals the recovered number as a decimal
			// string.
			if (user != null && user.Card == card)
			{
				user.Card3ProKeyStatus = Domain.UserCardKeyStatus.Valid;
				user.Card3ProKeyStatusChangedAt = now;
				UsersRepository.Update(user, null, null, null, null, null, true);
			}

			// The user card is looked up independently of the user, so either, both or neither may
			// be marked; the call still reports success when nothing matched.
			var userCard3 = UserCardsRepository.GetFirstByCard(card);
			if (userCard3 != null)
			{
				userCard3.Card3ProKeyStatus = Domain.UserCardKeyStatus.Valid;
				userCard3.Card3ProKeyStatusChangedAt = now;
				UserCardsRepository.Save(userCard3);
			}

			// The message is built inside the lock because it reads the user object.
			message = "Recovered protocol card " + card;
			if (user != null)
			{
				message += " for user " + user;
			}
			message += ".";
		}

		// Tracing and logging run after the lock is released and record the change against the
		// requested place id.
		SaveTraceMessage(ServiceIds.RecoverProtocolCard, TraceAction.Modify,
			typeof(Domain.Place), request.Id, message);
		log.LogMessage(FentevoLib.Logger.Message.ProtocolCardRecovered2006_RestService, message, "", "RecoverProtocolCard");

		return response;
	}

	/// <summary>
	/// Returns AdminDashboard items which will be shown to the admin when admin is authorized and enters admin dashboard form.
	/// </summary>
	/// <returns>Returns AdminDashboard items collection.</returns>
	[HttpPost]
	public AdminDashboardResponse GetAdminDashboardItems()
	{
		using (LockManager.Locker.UpgradableReadLock())
		{
			AdminDashboardResponse r = new AdminDashboardResponse();

			if (!isAdminSession(false, ref r))
			{
				return r;
			}

			List<AdminRight> rights = new List<AdminRight>();
			rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.mnu_AdminDashboard.ToString()));

			if (!checkAdminAnyRights(rights))
			{
				InsufficientUserRights(ref r, AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.mnu_AdminDashboard.ToString());
				return r;
			}

			// The item set depends on whether the session belongs to a super admin.
			r.DashboardItems = AdminDashboardRepository.GetAdminDashboardItems(sessionData.IsSuperAdmin);

			return r;
		}
	}

	/// <summary>
	/// SKG-155 Returns license data for Codeks. This method gets information about serial number, activation dates, remote end number and alarms which will be displayed on Admin dashboard.
	/// </summary>
	/// <returns>Returns Codeks license data in string format.</returns>
	[HttpPost]
	public AdminDashboardResponse GetCodeksLicenseData()
	{
		using (LockManager.Locker.UpgradableReadLock())
		{
			AdminDashboardResponse r = new AdminDashboardResponse();

			if (!isAdminSession(true, ref r))
			{
				return r;
			}

			List<AdminRight> rights = [];
			rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.mnu_AdminDashboard.ToString()));

			if (!checkAdminAnyRights(rights))
			{
				InsufficientUserRights(ref r, AdminRight.ObjectTypeEnum.MenuItem, AdminRight.ActionsEnum.View, AdminRight.MenuActions.mnu_AdminDashboard.ToString());
				return r;
			}

			// sessionData is non-null here because isAdminSession returned true.
			r.LicenseData = AdminDashboardRepository.GetCodeksLicenseData(sessionData!.Admin.Language);

			return r;
		}

	}

	/// <summary>
	/// Returns codeks upgrade request in csv format
	/// </summary>
	/// <returns>Stream of csv file which represents upgrade request.</returns>
	[HttpPost]
	public Stream? GetCodeksUpgradeRequest()
	{
		using (LockManager.Locker.UpgradableReadLock())
		{
			Stream? fileStream = null;

			List<Domain.AdminRight> rights = new List<Domain.AdminRight>();
			rights.Add(new Domain.AdminRight(Domain.AdminRight.ObjectTypeEnum.MenuItem,
								Domain.AdminRight.ActionsEnum.View,
								Domain.AdminRight.MenuActions.mnu_AdminDashboard.ToString()));
			// Checks short-circuit in order, so rights are only evaluated for an administrator
			// session that is also a super admin.
			if (!isAdminSession() || !IsSuperAdmin() || !checkAdminAnyRights(rights))
			{
				return CreateStreamFault(-2, "User does not have required right " + Domain.AdminRight.ActionsEnum.View.ToString() + " on object "
																									+ Domain.AdminRight.MenuActions.mnu_AdminDashboard.ToString());
			}
			// The first license that is not activated stops the request and its serial is
			// reported; with no licenses the request goes ahead.
			foreach (FentevoLib.Utils.LicenseData license in CodeksConfigManager.allLicenses)
			{
				if (!license.isActivated)
				{
					return CreateStreamFault(-5, TranslationManager.Translate("csm_plase_Activate", "Please activate license: ", GetUsersLanguage()) + license.serial);
				}
			}

			fileStream = AdminDashboardRepository.GetUpgradeRequest(sessionData!.Admin.Language);

			return fileStream;
		}
	}


	/// <summary>
	/// True only for a session of administrator type; no response is touched.
	/// </summary>
	private bool isAdminSession()
	{
		if (sessionData == null)
		{
			return false;
		}

		if (sessionData.SessionType != SessionTypes.Admin)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Sets status -1 and a message only when there is no administrator session.
	/// </summary>
	private bool isAdminSession(bool superAdminRequired, ref AdminDashboardResponse response)
	{
		if (sessionData == null || sessionData.SessionType != SessionTypes.Admin)
		{
			response.Status = -1;
			response.Message = "Administrator rights required for this call";
			return false;
		}

		if (superAdminRequired)
		{
			if (!sessionData.IsSuperAdmin)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Faults for stream endpoints are returned as XML text in a stream rather than as a response
	/// object.
	/// </summary>
	private Stream CreateStreamFault(int status, string message)
	{
		var memStream = new MemoryStream();
		var stream = new StreamWriter(memStream);

		stream.Write("<Fault>");
		stream.Write("  <Status>" + status + "</Status>");
		stream.Write("  <Message>" + message + "</Message>");
		stream.Write("</Fault>");
		stream.Flush();
		// Rewound so the caller reads the fault from its start.
		memStream.Position = 0;
		return memStream;
	}

	/// <summary>
	/// Sets status -2, logs the missing right and marks the message as translated.
	/// </summary>
	private void InsufficientUserRights(ref AdminDashboardResponse r, Domain.AdminRight.ObjectTypeEnum type, Domain.AdminRight.ActionsEnum action, string id)
	{
		r.Status = -2;

		string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
		log.LogMessage(FentevoLib.Logger.Message.InsufficientUserRights3004_RestService, message, "", "");
		r.Message = message;
		r.Translated = true;
	}
}
