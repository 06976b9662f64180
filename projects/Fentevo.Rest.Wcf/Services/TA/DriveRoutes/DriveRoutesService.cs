/*
 * Serves a user's drive routes and route receipts: it reads, announces and removes the regular
 * drive route set with its leg data, and lists, adds, updates, deletes, downloads and uploads
 * receipt documents. Each public method runs the same gate in order: license, then the target
 * route or document, then its owner, then a right on the owner's department or, failing that,
 * whether the caller is that user. Each Check/TryGet helper writes its outcome into the shared
 * response, so the first failure returns with that message. Only after the gate does a method take
 * the global lock and a connection, call the repositories and save a trace message. Receipts are
 * created as metadata by AddRouteReceipt, and their image is attached later by
 * SaveRouteReceiptDocument using the returned id.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Fentevo.Rest.Services.TA.DriveRoutes {
    public class DriveRoutesService : ServiceBase, IDriveRoutesService {
        public DriveRoutesServiceResponse GetRouteForUser(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            // The route is loaded before the user because the owner is only known from
            // route.UserId.
            if (!TryGetRoute(response, request.Id, out DriveRouteSet route)) return response;
            if (!TryGetUser(response, route.UserId, out User user)) return response;
            // The caller passes with View on the owner's department or by being the owner. When
            // the right check fails, CheckSessionUser overwrites the response message, so a
            // rejected caller sees "User is not session user" rather than the rights message.
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.View, user.DepartmentId.ToString()) && !CheckSessionUser(response, route.UserId)) return response;
            // Reads use the upgradeable read lock; every method that changes data takes the write
            // lock instead.
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection()) {
                // DriveRoutes is a list shared with GetAllRoutesForUser, so the single route is
                // wrapped in a one-element list.
                response.DriveRoutes = new List<DriveRouteSet>() { route };
                response.DriveRouteData = DriveRoutesRepository.GetDriveRouteDataForRoute(route.Id);
                SaveTraceMessage(ServiceIds.DriveRouteSet, TraceAction.Get, typeof(User), route.UserId, "Got drive route for user with id: " + route.UserId + " on day " + route.ValidFrom.ToShortDateString());
                return response;
            }
        }

        public DriveRoutesServiceResponse GetAllRoutesForUser(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            if (!TryGetUser(response, request.UserId, out User user)) return response;
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.View, user.DepartmentId.ToString()) && !CheckSessionUser(response, request.UserId)) return response;
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection()) {
                // Only routes of type Regular are returned; other route types for the user are
                // left out.
                response.DriveRoutes = DriveRoutesRepository.GetDriveRoutesForUser(request.UserId, FentevoLib.Definitions.DriveRouteTypes.Regular);
                SaveTraceMessage(ServiceIds.DriveRouteSetList, TraceAction.Get, typeof(User), request.UserId, "Got drive routes for user with id: " + request.UserId);
                return response;
            }
        }

        public DriveRoutesServiceResponse AnnounceRouteForUser(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            if (!TryGetUser(response, request.UserId, out User user)) return response;
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.Add, user.DepartmentId.ToString()) && !CheckSessionUser(response, request.UserId)) return response;
            // Duplicate legs are rejected before any lookup or write, so a bad request stores
            // nothing.
            if (!CheckRouteData(response, request.DriveRouteData)) return response;
            // This lookup runs before the write lock and connection below are taken.
            DriveRouteSet route = DriveRoutesRepository.GetDriveRouteValidOnDay(request.UserId, request.ValidFrom, FentevoLib.Definitions.DriveRouteTypes.Regular);
            // The found route is reused only when it starts on exactly the requested day;
            // otherwise a new set is built. For example, if a route starting on day A is valid on
            // day B and the request is for day B, the dates differ, so a new set starting on B is
            // created and A's set stays as it is.
            if (route?.ValidFrom != request.ValidFrom) route = new DriveRouteSet();
            route.Name = request.Name;
            route.UserId = request.UserId;
            route.ValidFrom = request.ValidFrom;
            // Whether new or reused, the saved set is always forced to Regular and Announced.
            route.RouteType = FentevoLib.Definitions.DriveRouteTypes.Regular;
            route.RouteStatus = FentevoLib.Definitions.DriveRouteStatuses.Announced;
            route.UsesPublicTransport = request.UsesPublicTransport;
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection()) {
                // The set and its leg data are stored together in one repository call.
                DriveRoutesRepository.UpdateUserDriveRoute(route, request.DriveRouteData);
                SaveTraceMessage(ServiceIds.DriveRouteSetAnnounce, TraceAction.Modify, typeof(User), route.UserId, "Announced drive routes for user with id: " + route.UserId);
                // Short legs do not stop the announcement, because the route is already stored;
                // the response instead carries TooShortDriveRoutes with a message listing the
                // places.
                if (request.DriveRouteData.Any(drd => drd.Distance < TASettings.minDriveRouteDistance)) {
                    string message = FentevoLib.Translations.TranslationManager.Translate("usr_too_short_routes", sessionData.Language) + Environment.NewLine;
                    // For each short leg the larger of its two passage ids is taken, and Distinct
                    // lists each place once. For example, short legs (3,7) and (7,3) both give 7,
                    // so place 7 appears in the message only once.
                    foreach (int placeId in request.DriveRouteData.Where(drd => drd.Distance < TASettings.minDriveRouteDistance).Select(d => Math.Max(d.FromPassageId, d.DestinationPassageId)).Distinct())
                        message += Environment.NewLine + PlacesRepository.GetPlace(placeId).GetFullName();
                    response.SetMessage(ServiceResponseCodes.TooShortDriveRoutes, message);
                }
                return response;
            }
        }

        public DriveRoutesServiceResponse RemoveRouteForUser(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            if (!TryGetRoute(response, request.Id, out DriveRouteSet route)) return response;
            if (!TryGetUser(response, route.UserId, out User user)) return response;
            // This check is stricter than the others: it uses || so the caller needs both the Add
            // right and an admin session, and being the owner is not enough.
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.Add, user.DepartmentId.ToString()) || !CheckAdminSession(response)) return response;
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection()) {
                DriveRoutesRepository.RemoveDriveRouteAndData(route);
                // Clears the route references on the user object returned by UsersRepository so it
                // no longer points at the removed set and data.
                user.DriveRoute = null;
                user.DriveRouteData = null;
                SaveTraceMessage(ServiceIds.DriveRouteSetDelete, TraceAction.Remove, typeof(User), route.UserId, "Deleted drive routes for user with id: " + route.UserId);
                return response;
            }
        }

        public DriveRoutesServiceResponse GetRouteReceipts(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            if (!TryGetUser(response, request.UserId, out User user)) return response;
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.View, user.DepartmentId.ToString()) && !CheckSessionUser(response, request.UserId)) return response;
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection()) {
                // Only documents titled RouteReceipt are listed, and they are converted to list
                // items for the response.
                List<UserDocument> documents = UserDocumentsRepository.GetDocumentsForUser(request.UserId, FentevoLib.Definitions.UserDocumentTitle.RouteReceipt);
                response.DriveRouteReceipts = UserDocumentsRepository.TransformToListDocumentItem(documents);
                SaveTraceMessage(ServiceIds.UserDocumentsList, TraceAction.Get, typeof(User), request.UserId, "Got drive route receipts for user with id: " + request.UserId);
                return response;
            }
        }

        public DriveRoutesServiceResponse AddRouteReceipt(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            if (!TryGetUser(response, request.UserId, out User user)) return response;
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.Add, user.DepartmentId.ToString()) && !CheckSessionUser(response, request.UserId)) return response;
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection()) {
                // The new receipt holds metadata only, with no file content; FileType starts as
                // JpegImage until SaveRouteReceiptDocument sets the real type.
                UserDocument document = new UserDocument() {
                    DocumentType = FentevoLib.Definitions.UserDocumentTitle.RouteReceipt,
                    DocumentTypePlain = FentevoLib.Definitions.UserDocumentTitle.RouteReceipt,
                    FileType = FentevoLib.Definitions.DocumentFileType.JpegImage,
                    FileStorageType = FentevoLib.Definitions.FileStorageType.No,
                    Status = FentevoLib.Definitions.UserDocumentStatus.None,
                    DateAdded = DateTime.Now,
                    UserId = request.UserId,
                    DocumentValidFrom = request.ValidFrom,
                    DocumentValidTo = request.ValidTo,
                    Amount = request.Amount
                };
                // The new document id is returned so the client can upload the image with
                // SaveRouteReceiptDocument.
                response.Id = UserDocumentsRepository.AddUserDocument(document);
                SaveTraceMessage(ServiceIds.UserDocumentAdd, TraceAction.Add, typeof(User), document.UserId, "Added drive route receipt for user with id: " + document.UserId);
                return response;
            }
        }

        public DriveRoutesServiceResponse UpdateRouteReceipt(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            // The owner comes from the stored document, not from the request, so request.UserId
            // plays no part in updates.
            if (!TryGetDocument(response, request.Id, out UserDocument document)) return response;
            if (!TryGetUser(response, document.UserId, out User user)) return response;
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.Add, user.DepartmentId.ToString()) && !CheckSessionUser(response, document.UserId)) return response;
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection()) {
                // Only the validity dates and amount change, and DateChanged is stamped; the
                // stored file and type are kept.
                document.DateChanged = DateTime.Now;
                document.DocumentValidFrom = request.ValidFrom;
                document.DocumentValidTo = request.ValidTo;
                document.Amount = request.Amount;
                UserDocumentsRepository.UpdateUserDocument(document);
                response.Id = document.Id;
                SaveTraceMessage(ServiceIds.UserDocumentUpdate, TraceAction.Modify, typeof(User), document.UserId, "Updated drive route receipt with id: " + document.Id);
                return response;
            }
        }

        public DriveRoutesServiceResponse DeleteRouteReceipt(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            if (!TryGetDocument(response, request.Id, out UserDocument document)) return response;
            if (!TryGetUser(response, document.UserId, out User user)) return response;
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.Add, user.DepartmentId.ToString()) && !CheckSessionUser(response, document.UserId)) return response;
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection()) {
                UserDocumentsRepository.DeleteUserDocument(document);
                response.Id = document.Id;
                SaveTraceMessage(ServiceIds.UserDocumentDelete, TraceAction.Remove, typeof(User), document.UserId, "Deleted drive route receipt with id: " + document.Id);
                return response;
            }
        }

        public Stream GetRouteReceiptDocument(DriveRoutesServiceRequest request) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            // The return type is a Stream, so failures become HTTP results: license and rights
            // failures map to Forbidden, and a missing document or user maps to
            // InternalServerError.
            if (!CheckLicense(response)) return Forbidden(response.Message);
            if (!TryGetDocument(response, request.Id, out UserDocument document)) return InternalServerError(response.Message);
            if (!TryGetUser(response, document.UserId, out User user)) return InternalServerError(response.Message);
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.View, user.DepartmentId.ToString()) && !CheckSessionUser(response, document.UserId)) return Forbidden(response.Message);
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection()) {
                response.Id = document.Id;
                SaveTraceMessage(ServiceIds.UserDocumentGet, TraceAction.Get, typeof(User), document.UserId, "Got drive route receipt document with id: " + document.Id);
                // The document's content is returned as the response body.
                return document.GetDocumentStream();
            }
        }

        public DriveRoutesServiceResponse SaveRouteReceiptDocument(Stream stream, int id) {
            DriveRoutesServiceResponse response = new DriveRoutesServiceResponse();
            if (!CheckLicense(response)) return response;
            if (!TryGetDocument(response, id, out UserDocument document)) return response;
            if (!TryGetUser(response, document.UserId, out User user)) return response;
            if (!CheckRight(response, ObjectTypeEnum.DriveRoutes, ActionsEnum.Add, user.DepartmentId.ToString()) && !CheckSessionUser(response, document.UserId)) return response;
            // The upload is copied into memory so it can be inspected as an image and then stored
            // as a byte array.
            using (MemoryStream attachmentData = new MemoryStream()) {
                stream.CopyTo(attachmentData);
                // CopyTo leaves the position at the end, and Image.FromStream reads from the
                // current position, so it is rewound first.
                attachmentData.Position = 0;
                // Only empty, JPEG or PNG uploads get past this point.
                if (!TryGetDocumentType(response, attachmentData, out FentevoLib.Definitions.DocumentFileType type)) return response;
                using (LockManager.Locker.WriteLock())
                using (DBManager.dbHelper.GetConnection()) {
                    document.FileType = type;
                    // An empty upload gives NoAttachment and clears any stored file; ToArray
                    // copies the whole buffer whatever the position.
                    if (type == FentevoLib.Definitions.DocumentFileType.NoAttachment) document.Document = null; else document.Document = attachmentData.ToArray();
                    // The id returned by UpdateUserDocument is passed back in the response.
                    response.Id = UserDocumentsRepository.UpdateUserDocument(document);
                    SaveTraceMessage(ServiceIds.UserDocumentUpload, TraceAction.Modify, typeof(User), document.UserId, "Saved drive route receipt document with id: " + document.Id);
                    return response;
                }
            }
        }

        private bool CheckLicense(DriveRoutesServiceResponse response) {
            // The response carries either success or an invalid-license message, and the method
            // returns whatever the chosen Set call returns.
            return CodeksConfigManager.haveLicense(7, 14) ? response.SetMessageSuccess() : response.SetMessageInvalidLicense(ServiceResponseCodes.InvalidLicense);
        }

        /// <summary>
        /// The id argument is the owner's department id as a string, which is also echoed in the
        /// insufficient-rights message.
        /// </summary>
        private bool CheckRight(DriveRoutesServiceResponse response, ObjectTypeEnum type, ActionsEnum action, string id) {
            return HasRight(type, action, id) ? response.SetMessageSuccess() : response.SetMessageInsufficientRights(ServiceResponseCodes.InsufficientRights, type.ToString(), action.ToString(), id);
        }

        /// <summary>
        /// Passes only when userId is the session's own user, which lets users act on their own
        /// routes and receipts without the department right.
        /// </summary>
        private bool CheckSessionUser(DriveRoutesServiceResponse response, int userId) {
            return IsSessionUser(userId) ? response.SetMessageSuccess() : response.SetMessage(ServiceResponseCodes.InsufficientRights, "User is not session user");
        }

        private bool CheckAdminSession(DriveRoutesServiceResponse response) {
            return IsAdminSession() ? response.SetMessageSuccess() : response.SetMessage(ServiceResponseCodes.InsufficientRights, "Admin session required");
        }

        private bool CheckRouteData(DriveRoutesServiceResponse response, List<DriveRouteData> data) {
            // A leg is a duplicate when another leg has the same from and destination pair; (3,7)
            // and (7,3) count as different pairs. An empty list passes.
            return data.GroupBy(d => new { d.FromPassageId, d.DestinationPassageId }).Any(g => g.Count() > 1) ? response.SetMessage(ServiceResponseCodes.InvalidInputData, "mm_the_data_entered_is_not_valid", false) : response.SetMessageSuccess();
        }

        private bool TryGetRoute(DriveRoutesServiceResponse response, int routeId, out DriveRouteSet route) {
            route = DriveRoutesRepository.GetDriveRoute(routeId);
            // A missing route gives ObjectNotFound naming DriveRouteSet and the requested id.
            return route == null ? response.SetMessageObjectNotFound(ServiceResponseCodes.ObjectNotFound, "DriveRouteSet", routeId) : response.SetMessageSuccess();
        }

        private bool TryGetDocument(DriveRoutesServiceResponse response, int documentId, out UserDocument document) {
            document = UserDocumentsRepository.Get(documentId);
            // A document that is missing or has any type other than RouteReceipt is reported as
            // not found, so these endpoints cannot reach other kinds of user documents.
            return document?.DocumentType == FentevoLib.Definitions.UserDocumentTitle.RouteReceipt ? response.SetMessageSuccess() : response.SetMessageObjectNotFound(ServiceResponseCodes.ObjectNotFound, "UserDocument", documentId);
        }

        private bool TryGetDocumentType(DriveRoutesServiceResponse response, Stream stream, out FentevoLib.Definitions.DocumentFileType type) {
            // NoAttachment is the default, and it stays the result for an empty stream.
            type = FentevoLib.Definitions.DocumentFileType.NoAttachment;
            // A zero-length upload counts as valid and means there is no attachment.
            if (stream.Length == 0) return response.SetMessageSuccess();
            try {
                using (Image image = Image.FromStream(stream)) {
                    if (image.RawFormat.Equals(ImageFormat.Jpeg)) type = FentevoLib.Definitions.DocumentFileType.JpegImage;
                    if (image.RawFormat.Equals(ImageFormat.Png)) type = FentevoLib.Definitions.DocumentFileType.PngImage;
                    // A readable image in a format other than JPEG or PNG throws here so it takes
                    // the same catch path as unreadable data, where Image.FromStream throws
                    // ArgumentException.
                    if (type == FentevoLib.Definitions.DocumentFileType.NoAttachment) throw new ArgumentException();
                }
                return response.SetMessageSuccess();
            } catch (ArgumentException) {
                return response.SetMessage(ServiceResponseCodes.InvalidImageFormat, "Image format is not valid");
            }
        }

        private bool TryGetUser(DriveRoutesServiceResponse response, int userId, out User user) {
            // A missing user gives ObjectNotFound naming User and the requested id.
            user = UsersRepository.GetUser(userId);
            return user == null ? response.SetMessageObjectNotFound(ServiceResponseCodes.ObjectNotFound, "User", userId) : response.SetMessageSuccess();
        }
    }
}
