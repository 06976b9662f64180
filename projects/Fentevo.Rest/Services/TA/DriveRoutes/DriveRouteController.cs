/*
 * Exposes POST endpoints that read, announce and remove a user's drive routes and manage receipt
 * images kept as user documents. Every endpoint runs the same chain: check the module license,
 * load the target route, document or user, check rights, then do the repository work inside the
 * shared lock and record a trace message. The private Check and TryGet helpers write their outcome
 * into the response and return a bool, so an endpoint stops at the first false and returns the
 * response with that helper's message code. Receipts take two calls: AddRouteReceipt stores the
 * metadata and returns its id, and SaveRouteReceiptDocument attaches the image to that id.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SkiaSharp;
using System.Linq;
using System.IO;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.TA.DriveRoutes { 
    [ApiController]
    [Route("Addons/DriveRoutes/[action]")]
    public class DriveRouteController : FentevoWebApiControllerBase {
        public DriveRouteController(IHttpContextAccessor httpContextAccessor) : base(typeof(DriveRouteController), httpContextAccessor) {
            
        }

        [HttpPost]
        public DriveRoutesServiceResponse GetRouteForUser(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response))
                return response;

            DriveRouteSet? driveRoute = null;
            if (!TryGetRoute(response, request.Id, out driveRoute))
                return response;

			User? user = null;
			if (!TryGetUser(response, driveRoute.UserId, out user))
				return response;

            // Either check is enough to pass. When CheckRight fails its message is overwritten by
            // CheckSessionUser, so a refused caller ends up with the session-user message rather
            // than the insufficient-rights one.
            if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Read, user.DepartmentId.ToString()) && !CheckSessionUser(response, driveRoute.UserId))
                return response;

			// Read endpoints take the upgradable read lock; every endpoint that changes data takes
			// the write lock instead.
			using (LockManager.Locker.UpgradableReadLock()) {
                // The list always holds just this one route, alongside its route data.
                response.DriveRoutes = new() { driveRoute };
                response.DriveRouteData = DriveRoutesRepository.GetDriveRouteDataForRoute(driveRoute.Id);
				SaveTraceMessage(ServiceIds.DriveRoute_GetRouteForUser, TraceAction.READ, typeof(User), driveRoute.UserId, $"Got drive route for user with id: {driveRoute.UserId} on day {driveRoute.ValidFrom.ToShortDateString()}");
				return response;
			}
        }



		[HttpPost]
		public DriveRoutesServiceResponse GetAllRoutesForUser(DriveRoutesServiceRequest request) {
			DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
			if (!CheckLicense(response))
				return response;

			User? user = null;
			if (!TryGetUser(response, request.UserId, out user))
				return response;

			if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Read, user.DepartmentId.ToString()) && !CheckSessionUser(response, request.UserId))
				return response;

			using (LockManager.Locker.UpgradableReadLock()) {
				// Only routes of the ANNOUNCEMENT type are returned, and without route data,
				// unlike GetRouteForUser.
				response.DriveRoutes = DriveRoutesRepository.GetDriveRoutesForUser(request.UserId, DriveRouteTypes.ANNOUNCEMENT);
				SaveTraceMessage(ServiceIds.DriveRoute_GetRoutesForUser, TraceAction.READ, typeof(User), request.UserId, $"Got drive routes for user with id: {request.UserId}");
				return response;
			}
		}



        [HttpPost]
        public DriveRoutesServiceResponse AnnounceRouteForUser(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response))
                return response;

            User? user = null;
            if (!TryGetUser(response, request.UserId, out user))
                return response;

            if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Write, user.DepartmentId.ToString()) && !CheckSessionUser(response, request.UserId))
                return response;

            // Rejects the request before anything is loaded or written when two data entries share
            // the same from/destination pair.
            if(!CheckRouteData(response, request.DriveRouteData))
                return response;

            // Reuses the active route valid on that day only if it starts exactly on
            // request.ValidFrom. If none is found the null-propagated comparison is true, and if
            // one started earlier, say on the 1st while the request says the 10th, a new set is
            // made, so the earlier route is kept and not overwritten.
            DriveRouteSet? driveRouteSet = DriveRoutesRepository.GetDriveRouteValidOnDay(request.UserId, request.ValidFrom, DriveRouteTypes.ANNOUNCEMENT, DriveRouteStatuses.ACTIVE);
            if (driveRouteSet?.ValidFrom != request.ValidFrom)
                driveRouteSet = new DriveRouteSet();

            driveRouteSet.Name = request.Name;
            driveRouteSet.UserId = request.UserId;
            driveRouteSet.ValidFrom = request.ValidFrom;
            driveRouteSet.RouteType = DriveRouteTypes.ANNOUNCEMENT;
            driveRouteSet.RouteStatus = DriveRouteStatuses.ACTIVE;
            driveRouteSet.UsesPublicTransport = request.UsesPublicTransport;

            using (LockManager.Locker.WriteLock()) {
                // The set and its data are handed to the repository in one call while the write
                // lock is held.
                DriveRoutesRepository.UpdateUserDriveRoute(driveRouteSet, request.DriveRouteData);
                SaveTraceMessage(ServiceIds.DriveRoute_AnnounceRoutesForUser, TraceAction.UPDATE, typeof(User), driveRouteSet.UserId, $"Announced drive routes for user with id: {driveRouteSet.UserId}");

                // The route is already stored at this point; the check only adds a message naming
                // places on legs shorter than TASettings.minDriveRouteDistance.
                if (request.DriveRouteData.Any(drd => drd.Distance < TASettings.minDriveRouteDistance)) {
                    string message = TranslationManager.Translate("usr_too_short_routes", sessionData.Language) + Environment.NewLine;
                    // The place listed is the larger of the two passage ids. Legs 3→7 and 7→3,
                    // both too short, both map to 7, and Distinct lists place 7 once.
                    foreach (int fromPassageId in request.DriveRouteData.Where(drd => drd.Distance < TASettings.minDriveRouteDistance).Select(d => Math.Max(d.FromPassageId, d.DestinationPassageId)).Distinct())
                        message += Environment.NewLine + PlacesRepository.GetPlace(fromPassageId).GetFullName();
                    // Code -8 replaces the success message set by the earlier checks, so the
                    // caller sees this text even though the save went through.
                    response.SetMessage(-8, message);
                }

                return response;
            }
        }



		[HttpPost]
		public DriveRoutesServiceResponse RemoveRouteForUser(DriveRoutesServiceRequest request) {
			DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
			if (!CheckLicense(response))
				return response;

			DriveRouteSet? driveRoute = null;
			if (!TryGetRoute(response, request.Id, out driveRoute))
				return response;

			User? user = null;
			if (!TryGetUser(response, driveRoute.UserId, out user))
				return response;

			// Unlike the other endpoints both conditions are required: the write right and an
			// admin session. Being the route's owner is not enough. If CheckRight fails,
			// CheckAdminSession is not called and the rights message stays.
			if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Write, user.DepartmentId.ToString()) || !CheckAdminSession(response))
				return response;

			using (LockManager.Locker.WriteLock()) {
				DriveRoutesRepository.RemoveDriveRouteAndData(driveRoute);
                // Clears the route references on the loaded user object so it no longer points at
                // the removed route and data.
                user.DriveRoute = null;
                user.DriveRouteData = null;
				SaveTraceMessage(ServiceIds.DriveRoute_RemoveRoutesForUser, TraceAction.DELETE, typeof(User), driveRoute.UserId, $"Deleted drive routes for user with id: {driveRoute.UserId}");

				return response;
			}
		}



        [HttpPost]
        public DriveRoutesServiceResponse GetRouteReceipts(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response))
                return response;

            User? user = null;
            if (!TryGetUser(response, request.UserId, out user))
                return response;

            if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Read, user.DepartmentId.ToString()) && !CheckSessionUser(response, request.UserId))
                return response;

            using (LockManager.Locker.UpgradableReadLock()) {
                // Only documents with the receipt title are fetched, then converted to list items
                // for the response.
                List<UserDocument> userDocuments = UserDocumentsRepository.GetDocumentsForUser(request.UserId, UserDocumentTitle.DRIVE_ROUTE_RECEIPT);
                response.DriveRouteReceipts = UserDocumentsRepository.TransformToListDocumentItem(userDocuments);
                SaveTraceMessage(ServiceIds.DriveRouteReceipt_GetRouteReceiptsForUser, TraceAction.READ, typeof(User), request.UserId, $"Got drive route receipts for user with id: {request.UserId}");
				return response;
            }
        }



        [HttpPost]
        public DriveRoutesServiceResponse AddRouteReceipt(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response))
                return response;

            User? user = null;
            if (!TryGetUser(response, request.UserId, out user))
                return response;

            if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Write, user.DepartmentId.ToString()) && !CheckSessionUser(response, request.UserId))
                return response;

            using (LockManager.Locker.WriteLock()) {
                // FileType starts as JPG and stays so until SaveRouteReceiptDocument sets it from
                // the uploaded file; status starts as NEW.
                UserDocument userDocument = new UserDocument() {
                    DocumentType = UserDocumentTitle.DRIVE_ROUTE_RECEIPT,
                    DocumentTypePlain = UserDocumentTitle.DRIVE_ROUTE_RECEIPT,
                    FileType = DocumentFileType.JPG,
                    FileStorageType = FileStorageType.DATABASE,
                    Status = UserDocumentStatus.NEW,
                    DateAdded = DateTime.Now,
                    UserId = request.UserId,
                    DocumentValidFrom = request.ValidFrom,
                    DocumentValidTo = request.ValidTo,
                    Amount = request.Amount
                };

                response.Id = UserDocumentsRepository.AddUserDocument(userDocument);
                SaveTraceMessage(ServiceIds.DriveRouteReceipt_AddRouteReceiptForUser, TraceAction.INSERT, typeof(User), userDocument.UserId, $"Added drive route receipt for user with id: {userDocument.Id}");
				return response;
            }
        }



		[HttpPost]
		public DriveRoutesServiceResponse UpdateRouteReceipt(DriveRoutesServiceRequest request) {
			DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
			if (!CheckLicense(response))
				return response;

			UserDocument? userDocument = null;
			if (!TryGetDocument(response, request.Id, out userDocument))
				return response;

			User? user = null;
			if (!TryGetUser(response, userDocument.UserId, out user))
				return response;

			// TryGetDocument has already refused documents that are not receipts, so this endpoint
			// cannot change other document types.
			if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Write, user.DepartmentId.ToString()) && !CheckSessionUser(response, userDocument.UserId))
				return response;

			using (LockManager.Locker.WriteLock()) {
                userDocument.DateChanged = DateTime.Now;
                userDocument.DocumentValidFrom = request.ValidFrom;
                userDocument.DocumentValidTo = request.ValidTo;
                userDocument.Amount = request.Amount;

                UserDocumentsRepository.UpdateUserDocument(userDocument);
                response.Id = userDocument.Id;
				SaveTraceMessage(ServiceIds.DriveRouteReceipt_UpdateRouteReceiptForUser, TraceAction.UPDATE, typeof(User), userDocument.UserId, $"Updated drive route receipt with id: {userDocument.Id}");
				return response;
			}
		}


		[HttpPost]
		public DriveRoutesServiceResponse DeleteRouteReceipt(DriveRoutesServiceRequest request) {
			DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
			if (!CheckLicense(response))
				return response;

			UserDocument? userDocument = null;
			if (!TryGetDocument(response, request.Id, out userDocument))
				return response;

			User? user = null;
			if (!TryGetUser(response, userDocument.UserId, out user))
				return response;

			if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Write, user.DepartmentId.ToString()) && !CheckSessionUser(response, userDocument.UserId))
				return response;

			using (LockManager.Locker.WriteLock()) {
                UserDocumentsRepository.DeleteUserDocument(userDocument);
                // The id of the deleted document is still returned so the caller can match the
                // reply to its request.
                response.Id = userDocument.Id;

                SaveTraceMessage(ServiceIds.DriveRouteReceipt_DeleteRouteReceiptForUser, TraceAction.DELETE, typeof(User), userDocument.UserId, $"Deleted drive route receipt with id: {userDocument.Id}");
				return response;
			}
		}




		[HttpPost]
		public IActionResult GetRouteReceiptDocument(DriveRoutesServiceRequest request) {
			DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();

			if (!CheckLicense(response))
				return StatusCode(403, response.Message);

			UserDocument? userDocument = null;
			if (!TryGetDocument(response, request.Id, out userDocument))
				return StatusCode(500, response.Message);

			User? user = null;
			if (!TryGetUser(response, userDocument.UserId, out user))
				return StatusCode(500, response.Message);

			if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Read, user.DepartmentId.ToString()) && !CheckSessionUser(response, userDocument.UserId))
				return StatusCode(403, response.Message);

			using (LockManager.Locker.UpgradableReadLock()) {
				// The first stream is only used by the codec to detect the stored format and is
				// disposed when this block ends.
				using (Stream documentStream = userDocument.GetDocumentStream()) {
					using (var codec = SKCodec.Create(documentStream)) {
                        response.Id = userDocument.Id;
						// The trace is written before the format is checked, so a read is logged
						// even when the reply is the invalid-format 500.
						SaveTraceMessage(ServiceIds.DriveRouteReceipt_GetDriveRouteReceiptDocument, TraceAction.READ, typeof(User), userDocument.UserId, $"Got drive route receipt document with id: {userDocument.Id}");

                        // If the content cannot be decoded, codec is null, the switch value is
                        // null and the default branch answers 500.
                        switch (codec?.EncodedFormat) {
							case SKEncodedImageFormat.Jpeg:
								// A fresh stream is opened for the file result because the first
								// one has been read by the codec and is disposed on leaving the
								// using block; the stored file name is used when present, else a
								// name built from the receipt title.
								return File(userDocument.GetDocumentStream(), "image/jpeg", userDocument.Filename ?? $"{UserDocumentTitle.DRIVE_ROUTE_RECEIPT.ToString()}.jpg");
							case SKEncodedImageFormat.Png:
								return File(userDocument.GetDocumentStream(), "image/png", userDocument.Filename ?? $"{UserDocumentTitle.DRIVE_ROUTE_RECEIPT.ToString()}.png");
							default:
								return StatusCode(500, "Image format is not valid");
						}
					}
				}
			}
		}



		[HttpPost]
		public DriveRoutesServiceResponse SaveRouteReceiptDocument(IFormFile fileField, [FromQuery] int id) {
			DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
			if (!CheckLicense(response))
				return response;

			UserDocument? userDocument = null;
			if (!TryGetDocument(response, id, out userDocument))
				return response;

			User? user = null;
			if (!TryGetUser(response, userDocument.UserId, out user))
				return response;

			if (!CheckRight(response, ObjectTypeEnum.UserDriveRoutes, ActionsEnum.Write, user.DepartmentId.ToString()) && !CheckSessionUser(response, userDocument.UserId))
				return response;

			// The file name is checked before the lock is taken; a failure answers -10 without
			// reading the file.
			if (!JDirectory.IsValidFileName(fileField.FileName)) {
				response.SetMessage(-10, "Image file name is not valid");
				return response;
			}

			using (LockManager.Locker.WriteLock()) {
				using (Stream documentStream = fileField.OpenReadStream()) {
					using (var codec = SKCodec.Create(documentStream)) {
						using (MemoryStream fileStream = new MemoryStream()) {
							// The extension and the decoded content must agree: a file named a.jpg
							// holding PNG data fails the JPEG test and falls through to the -7
							// default, as does any other extension.
							switch (Path.GetExtension(fileField.FileName).ToLowerInvariant()) {
								case ".jpeg":
								case ".jpg":
									if (codec == null || codec.EncodedFormat != SKEncodedImageFormat.Jpeg)
										goto default;

									// Copies from the form file itself, not from the stream the
									// codec read, so the whole file lands in memory.
									fileField.CopyTo(fileStream);
									userDocument.Filename = fileField.FileName;
									userDocument.FileType = DocumentFileType.JPG;
									userDocument.Document = fileStream.ToArray();
									break;
								case ".png":
									if (codec == null || codec.EncodedFormat != SKEncodedImageFormat.Png)
										goto default;

									fileField.CopyTo(fileStream);
									userDocument.Filename = fileField.FileName;
									userDocument.FileType = DocumentFileType.PNG;
									userDocument.Document = fileStream.ToArray();
									break;
								default:
									response.SetMessage(-7, "Image format is not valid");
									return response;
							}

							// The id returned by the update becomes the response id.
							response.Id = UserDocumentsRepository.UpdateUserDocument(userDocument);
							SaveTraceMessage(ServiceIds.DriveRouteReceipt_SaveDriveRouteReceiptDocument, TraceAction.UPDATE, typeof(User), userDocument.UserId, $"Saved drive route receipt document with id: {userDocument.Id}");
							return response;
						}
					}
				}
			}
		}



		/// <summary>
		/// Fails with code -2 when the configuration manager reports no license for the arguments
		/// given.
		/// </summary>
		private bool CheckLicense(DriveRoutesServiceResponse response) {
            if (CodeksConfigManager.haveLicense(7, 14))
                return response.SetMessageSuccess();

            return response.SetMessageInvalidLicense(-2);
        }



        /// <summary>
        /// The id is the department id passed as a string by each endpoint; a refusal uses code -3
        /// with type, action and id.
        /// </summary>
        private bool CheckRight(DriveRoutesServiceResponse response, Fentevo.Domain.AdminRight.ObjectTypeEnum type, Fentevo.Domain.AdminRight.ActionsEnum action, string id) {
            if (HasRight(type, action, id))
                return response.SetMessageSuccess();

            return response.SetMessageInsufficientRights(-3, type.ToString(), action.ToString(), id);
        }



		/// <summary>
		/// Passes when the given user id belongs to the session user; otherwise -3.
		/// </summary>
		private bool CheckSessionUser(DriveRoutesServiceResponse response, int userId) {
			if (IsSessionUser(userId))
				return response.SetMessageSuccess();

			return response.SetMessage(-3, "User is not session user");
		}


		private bool CheckAdminSession(DriveRoutesServiceResponse response) {
			if (IsAdminSession())
				return response.SetMessageSuccess();

			return response.SetMessage(-3, "Admin session required");
		}



        /// <summary>
        /// Groups entries by their ordered passage pair. Entries 3→5 and 3→5 form a group of two
        /// and fail with -9, while 3→5 and 5→3 are different keys and pass.
        /// </summary>
        private bool CheckRouteData(DriveRoutesServiceResponse response, List<DriveRouteData> data) {
            if (data.GroupBy(d => new { d.FromPassageId, d.DestinationPassageId }).Any(g => g.Count() > 1))
               return response.SetMessage(-9, "mm_the_data_entered_is_not_valid", false);

            return response.SetMessageSuccess();
        }



		/// <summary>
		/// A missing route answers -5, the same code TryGetUser uses for a missing user.
		/// </summary>
		private bool TryGetRoute(DriveRoutesServiceResponse response, int routeId, out DriveRouteSet? route) {
			route = DriveRoutesRepository.GetDriveRoute(routeId);
            if (route == null)
                return response.SetMessageObjectNotFound(-5, nameof(DriveRouteSet), routeId);

            return response.SetMessageSuccess();
		}



        private bool TryGetDocument(DriveRoutesServiceResponse response, int documentId, out UserDocument? document) {
            document = UserDocumentsRepository.Get(documentId);
            // A document of any other title is reported as not found with -6, which keeps every
            // receipt endpoint limited to receipt documents.
            if (document == null || document.DocumentType != UserDocumentTitle.DRIVE_ROUTE_RECEIPT)
                return response.SetMessageObjectNotFound(-6, nameof(UserDocument), documentId);

            return response.SetMessageSuccess();
        }



		private bool TryGetUser(DriveRoutesServiceResponse response, int userId, out User? user) {
			user = UsersRepository.GetUser(userId);
			if (user == null)
				return response.SetMessageObjectNotFound(-5, nameof(User), userId);

			return response.SetMessageSuccess();
		}
    }
}
