/*
 * Returns the users a caller may see, limited to the allowed departments, and optionally adds
 * cards, access groups, rights, finger templates and default drive routes. The whole lookup runs
 * under the shared upgradable read lock, which the using block releases on every exit path. When
 * any extra data is requested, it is set on a Clone of each user. Otherwise the filtered
 * repository list is returned as is.
 */
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Services.Users;
using System;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;

namespace Fentevo.Application.Services
{
    public static class UsersService
    {
        static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(UsersService));

		public static UsersServiceResponse Get(UsersServiceRequest request, List<int> allowedDepartments)
		{
			log.LogMessage(Message.wibFunctionStart, "IN", "", "Get", null, 10);
			using (LockManager.Locker.UpgradableReadLock())
			{
				UsersServiceResponse response = new UsersServiceResponse();

				try
				{
					int userId = 0;

					// Because userId is 0 at this point, an empty allowed-department list always
					// ends here with an empty list and the default status.
					if (allowedDepartments.Count == 0 && userId == 0)
					{
						log.LogMessage(Message.wibNoRights, "User has no rights on departments", "", "Get", null, 3);
						response.Users = new List<User>();
						return response;
					}

					List<User> users = new List<User>();
					bool getDriveRoutes = false;

                    // Single-user lookup. An unknown id returns the UnknownUser status, while a
                    // known user outside the allowed departments yields an empty list with the
                    // default status rather than an error.
                    if (request.User?.Id > 0)
					{
						User user = UsersRepository.GetUser(request.User.Id);
						if (user == null) {
							response.Status = (int)UsersServiceResponseStatus.UnknownUser;
							response.Message = "UnknownUser";
							return response;
						}
						if (allowedDepartments.Contains(user.DepartmentId))
							users.Add(user);
						// Drive routes are only available for single-user requests, and only with
						// the Payroll DriveRoutes license; in the list branches getDriveRoutes
						// stays false.
						getDriveRoutes = request.getDriveRoutes && CodeksConfigManager.haveLicense((int)SubsystemCodes.Payroll, (int)LicenseModuleCodes.DriveRoutes);
					}
					else
					{
						if (request.onlyTAUsers)
						{
							// TA users are paged by Offset and Limit before the department filter
							// runs, so a page can hold fewer than Limit users. The all-users
							// branch ignores paging.
							users = UsersRepository.GetTAUsers(request.Offset, request.Limit).FindAll((User user) => allowedDepartments.Contains(user.DepartmentId));
						}
						else
						{
							users = UsersRepository.GetAllUsers().FindAll((User user) => allowedDepartments.Contains(user.DepartmentId));
						}
					}

					// One timestamp is used for every user, so access groups and drive routes are
					// all judged at the same moment.
					DateTime now = DateTime.Now;

                    if (request.getUserCards || request.getAccessGroups || request.getUserRights
                        || request.getFingerTemplates || getDriveRoutes)
                    {
						response.Users = new List<User>();

						foreach(User user in users)
						{
							User returnUser = user.Clone();

							if (request.getUserCards)
								returnUser.UserCard = UserCardsRepository.GetByUserId(user.Id);

							if (request.getAccessGroups)
								returnUser.AccessGroupsList = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, now);

							if (request.getUserRights)
								returnUser.Rights = UsersRepository.GetRightsByUserId(user.Id);

							if (request.getFingerTemplates)
								returnUser.FingerTemplate = FingerTemplatesRepository.GetByUserId(user.Id);
							if (getDriveRoutes)
							{
								// Only the default drive route valid on this day is fetched; if
								// there is none, both drive route fields stay unset.
								DriveRouteSet driveRouteSet = DriveRoutesRepository.GetDriveRouteValidOnDay(user.Id, now, DriveRouteTypes.DefualtDriveRoute);
								if (driveRouteSet != null)
								{
									List<DriveRouteData> driveRouteData = DriveRoutesRepository.GetDriveRouteDataForRoute(driveRouteSet.Id);
									returnUser.DriveRoute = driveRouteSet;
									returnUser.DriveRouteData = driveRouteData;
								}
							}

							response.Users.Add(returnUser);
						}
                    }
                    else
                    {
                        response.Users = users;
                    }
                }
				catch (CodeksACLException)
                {
					// An ACL failure yields an empty list. Any other exception propagates, with
					// the lock still released by the using block.
					response.Users = new List<User>();
                }

				log.LogMessage(Message.wibFunctionEnd, "OUT", "", "Get", null, 10);
				return response;
			}
		}
	}
}
