/*
 * Serves static files from the web root to browser requests, and accepts admin uploads into a
 * fixed set of asset folders. Requests arrive split into up to six path segments. The folder-aware
 * entry points use the caller's session type, ACL rights and license checks to serve the file,
 * redirect to a login page, or return an error page. Every file served from disk goes through
 * HttpFileServer, which handles conditional requests and download headers. The upload methods
 * share the UploadFolders whitelist and run their checks in one order: admin session, folder,
 * extension, bare file name, then multipart parsing. All methods read and write the response
 * through WebOperationContext.Current, so they must run inside a WCF web request.
 */
using System;
using System.Text;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Net;
using Fentevo.Domain;
using Fentevo.FentevoLibEX;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib;
using System.ServiceModel.Web;
using Fentevo.Application.Repositories;
using MenuActions = Fentevo.Domain.AdminRight.MenuActions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Definitions;
using System.Web;
using System.Collections.Generic;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.Http
{
    public class HTTPServerService : ServiceBase, IHttpServerService
    {
        /// <summary>
        /// These extension sets compare case-insensitively, so "PHOTO.JPG" matches ".jpg". An
        /// upload's extension must be in the set that its folder maps to.
        /// </summary>
        private static readonly HashSet<string> DocumentFileExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".ods", ".xls", ".xlsx" };
        private static readonly HashSet<string> ImageFileExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".bmp", ".gif", ".ico", ".jpeg", ".jpg", ".png" };
        private static readonly HashSet<string> SoundFileExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase){ ".raw", ".wav" };

        /// <summary>
        /// Only these folder names accept uploads. The dictionary uses the default case-sensitive
        /// comparer, so "layouts" is rejected while "Layouts" is accepted. Temp takes spreadsheet
        /// files, KeypadSounds takes audio, and every other folder takes images.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> UploadFolders = new Dictionary<string,HashSet<string>>
        {
            { "KeypadImages", ImageFileExtensions },
            { "KeypadSounds", SoundFileExtensions },
            { "Layouts", ImageFileExtensions },
            { "StatisticsIcons", ImageFileExtensions },
            { "Temp", DocumentFileExtensions },
            { "UserPictures", ImageFileExtensions },
        };

        /// <summary>
        /// One logger shared by all methods for warnings and auth warnings. Error pages are logged
        /// through it before they are returned.
        /// </summary>
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        public HTTPServerService() : base(false) { }

        #region IHttpServerService Members
        /// <summary>
        /// Entry point with no path segments. It serves the client page from the web root, and this
        /// method does no session check.
        /// </summary>
        public Stream HttpServer()
        {
            return HttpFileServer("CodeksClient.html");
        }

        /// <summary>
        /// Handles two-segment requests. Only ta/ta.html is gated: it needs an admin session, and
        /// any other caller is redirected to the admin login. Every other pair is served as
        /// folder\document.
        /// </summary>
        public Stream HttpFolderFileServer(string folderName, string documentName)
        {
            switch (folderName)
            {
                case "ta":
                    if (documentName == "ta.html" &&
                        (CurrentSessionType != SessionTypes.Admin))
                        return RedirectToAdminUsersLogin();
                    break;
            }
            // The segments are joined with backslashes before HttpFileServer combines them with
            // the web root.
            var filePath = $"{folderName}\\{documentName}";
            return HttpFileServer(filePath);
        }

        /// <summary>
        /// Handles three-segment requests and is the main gate. Each folder case either breaks out
        /// of the switch, which serves folder\subfolder\document at the end, or returns a redirect
        /// or a 403-style page. An unknown top folder is always refused. A branch that neither
        /// breaks nor returns falls to its case's trailing refusal.
        /// </summary>
        public Stream HttpFolderFolderFileServer(string folderName, string subfolderName, string documentName)
        {
            switch (folderName)
            {
                // The resources folder is served to any caller.
                case "resources":
                    break;

                // The assets folder needs a session that carries at least one of the two ACLs.
                case "assets":
                    if (sessionData == null || (sessionData.ACL == null && sessionData.userACL == null))
                        return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                    break;

                // Each apps subfolder has its own license check. If the subfolder is unknown or
                // its license check fails, control falls to the refusal after the chain.
                case "apps":
                    // geoip is served to any caller once the license check passes.
                    if (subfolderName.Equals("geoip") && CodeksConfigManager.haveLicense(8, 1))
                        break;

                    else if (subfolderName.Equals("epursesetcard") && CodeksConfigManager.haveLicense(8, 3))
                    {
                        if (sessionData == null || sessionData.SessionType != SessionTypes.Admin)
                            return RedirectToAdminUsersLogin();
                        else
                            break;
                    }
                    else if (subfolderName.Equals("tapresencemonitor") && CodeksConfigManager.haveLicense(8, 4))
                    {
                        // Anonymous callers go to the login that matches the is_user flag.
                        // is_user=1 goes to the user login; anything else, including a missing
                        // flag, goes to the admin login.
                        if (sessionData == null)
                        {
                            var request = WebOperationContext.Current.IncomingRequest;
                            bool is_user = request.UriTemplateMatch.QueryParameters["is_user"] == "1";
                            if (is_user)
                                return RedirectToUsersLogin();
                            else
                                return RedirectToAdminUsersLogin();
                        }
                        // Admins get every file here. Users need a right on some department.
                        if (sessionData.SessionType == SessionTypes.Admin)
                        {
                            break;
                        }
                        if (sessionData.SessionType == SessionTypes.User)
                        {
                            User user = sessionData.User;
                            bool rightOnAnyDepartment = UsersRepository.HasRightOnAnyDepartment(user,
                                        Fentevo.Domain.AdminRight.ObjectTypeEnum.AcktAnyDepartment);
                            if (rightOnAnyDepartment)
                            {
                                // The script is served to any entitled user without needing the
                                // query flag.
                                if (documentName.Equals("tapresencemonitor.js"))
                                    break;
                                // A user who opens a page without is_user=1 is redirected to
                                // tapresencemonitor.html?is_user=1. That is a relative Location
                                // resolved against the current folder, and the follow-up request
                                // then passes this check. A user without the department right, or
                                // any other session type, falls through to the refusal.
                                var request = WebOperationContext.Current.IncomingRequest;
                                bool is_user =
                                    request.UriTemplateMatch.QueryParameters.Get("is_user") == "1";

                                if (is_user)
                                    break;
                                else
                                {
                                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Redirect;
                                    WebOperationContext.Current.OutgoingResponse.Headers.Add("Location", "tapresencemonitor.html?is_user=1");
                                    return new MemoryStream();
                                }
                            }
                        }
                    }
                    else if (subfolderName.Equals("scrkpdeditor") && CodeksConfigManager.haveLicense(8, 2))
                    {
                        // This subfolder is admin-only. Anyone else is sent to the admin login
                        // rather than getting a 403 page.
                        if (sessionData == null || sessionData.SessionType != SessionTypes.Admin)
                            return RedirectToAdminUsersLogin();
                        else
                            break;
                    }
                    else if (subfolderName.Equals("lunch") && (CodeksConfigManager.haveLicense(8, 5)))
                    {
                        // Anonymous callers only get documents whose name contains "lunch".
                        // Logged-in users get any document. Admin sessions are refused.
                        if ((sessionData == null && documentName.Contains("lunch")) || (sessionData != null && sessionData.SessionType == SessionTypes.User))
                            break;
                    }
                    else if (subfolderName.Equals("hotel") && 
                        (CodeksConfigManager.haveLicense(8, 6)))
                    {
                        // allow login to page
                        if (documentName.Contains("adminhotellogin"))
                            break;
                        // Anonymous callers get documents whose name contains "hotel", and admins
                        // get any document. User sessions are refused.
                        if ((sessionData == null && documentName.Contains("hotel")) || (sessionData != null && sessionData.SessionType == SessionTypes.Admin))
                            break;
                    }

                    else if (subfolderName.Equals("hotelkit") &&
                        (CodeksConfigManager.haveLicense(11, 0)))
                    {
                        // Follows the hotel pattern with the name fragment "hotelkit", but this
                        // subfolder has no separate login-page exemption.
                        if ((sessionData == null && documentName.Contains("hotelkit")) || (sessionData != null && sessionData.SessionType == SessionTypes.Admin))
                            break;
                    }
                    else if (subfolderName.Equals("crm"))
                    {
                        // crm has no license check. Any logged-in session is served, and an
                        // anonymous caller is sent to the user login.
                        if (CurrentSessionType == SessionTypes.NotLogged)
                            return RedirectToUsersLogin();
                        break;
                    }

                    // Reached by unknown subfolders, by failed license checks and by every branch
                    // above that did not break.
                    return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);

                // As with apps, each addons subfolder is license-checked, and anything unmatched
                // reaches the refusal at the end of the case.
                case "addons":
                    if ((subfolderName.Equals("permits") || subfolderName.Equals("tacorrections")) && CodeksConfigManager.haveLicense(7, 3))
                        break;
                    else if ((subfolderName.Equals("announces") || subfolderName.Equals("presenceannounces")) && CodeksConfigManager.haveLicense(7, 2))
                        break;
                    else if (subfolderName.Equals("frontdesk") && CodeksConfigManager.haveLicense(7, 4))
                    {
                        // The admin login page under frontdesk is served to any caller before the
                        // session checks.
                        if (documentName.Contains("adminuserslogin"))
                            break;
                        switch (this.CurrentSessionType)
                        {
                            // Anonymous callers are sent to the user login for the two
                            // announcement pages and refused for everything else.
                            case SessionTypes.NotLogged:
                                if (documentName.Equals("frontdesk_edit_process_announcement.html") || documentName.Equals("frontdesk_guest_announcement.html"))
                                    return RedirectToUsersLogin();
                                return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                            case SessionTypes.Admin:
                                // Admins who open the two announcement pages are also sent to the
                                // user login. For any other file they need a FrontDeskMenu right.
                                if (documentName.Equals("frontdesk_edit_process_announcement.html") || documentName.Equals("frontdesk_guest_announcement.html"))
                                    return RedirectToUsersLogin();
                                if (!sessionData.ACL.HasAnyRight(MenuActions.FrontDeskMenu))
                                    return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                                // This break only leaves the inner switch. The break after the
                                // inner switch leaves the folder switch and serves the file.
                                break;
                            case SessionTypes.User:
                                // Users only get documents whose names contain one of these five
                                // fragments. For example, frontdesk_add_users_list.js is served
                                // but frontdesk_settings.html is refused.
                                if (!(documentName.Contains("frontdesk_add_edit_guest_data") || documentName.Contains("frontdesk_add_users_list") ||
                                    documentName.Contains("frontdesk_edit_process_announcement") || documentName.Contains("frontdesk_guest_announcement") ||
                                    documentName.Contains("frontdesk_lunch_daily_menu_select")))
                                    return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                                break;
                        }
                        break;
                    }
                    else if (subfolderName.Equals("layouts") && CodeksConfigManager.haveLicense(7, 5))
                    {
                        // An admin jumps into the modules case, whose admin branch maps "layouts"
                        // to CodeksWhichleyMenu and checks that right. folderName stays "addons",
                        // so a passing request still serves addons\layouts\document. Non-admins
                        // fall to the refusal.
                        if (sessionData.SessionType == SessionTypes.Admin)
                            goto case "modules";
                    }
                    else if (subfolderName.Equals("overview") && (CodeksConfigManager.haveLicense(7, 3) || CodeksConfigManager.haveLicense(7, 2)))
                        break;

                    else if (subfolderName.Equals("reservations") && CodeksConfigManager.haveLicense(7, 10))
                    {
                        // A user gets reservations if their own flag allows place reservations or
                        // they hold the matching right on any department. Admins are refused.
                        if (sessionData.SessionType == SessionTypes.User && 
                            (sessionData.User.AllowPlaceReservations || 
                            UsersRepository.HasRightOnAnyDepartment(sessionData.User, 
                            Fentevo.Domain.AdminRight.ObjectTypeEnum.AcktUserAllowPlaceReservations)))
                            break;
                    }
                    else if (subfolderName.Equals("evem"))
                    {
                        // Without the license the caller gets an empty HTML body instead of a 403
                        // page. With the license, a session with a non-null ACL is required, and
                        // otherwise the caller is sent to the admin login.
                        if (!CodeksConfigManager.haveLicense(7, 13))
                            return EmptyHTML();
                        if (sessionData == null || sessionData.ACL == null)
                            return RedirectToAdminUsersLogin();
                        break;
                    }

                    else if (subfolderName.Equals("driveroutes") && CodeksConfigManager.haveLicense(7, 14))
                    {
                        // driveroutes is served only to user sessions.
                        if (sessionData.SessionType == SessionTypes.User)
                            break;
                    }
                    return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);

                case "modules":
                    // Credit-transfer pages are gated by a setting and a user right, and they skip
                    // the ACL checks further down.
                    if (subfolderName.Equals("saldotransferrequests"))
                    {
                        if (!SettingsRepository.GetValue("taEnableSaldoTransferRequest", false))
                        {
                            return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                        }
                        else
                        {
                            switch (CurrentSessionType)
                            {
                                // Anonymous callers and admins are sent to the user login only for
                                // strshow.html. Every other file here is refused for them.
                                case SessionTypes.NotLogged:
                                case SessionTypes.Admin:
                                    if (documentName.Equals("strshow.html"))
                                        return RedirectToUsersLogin();
                                    else
                                        return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                                    
                                case SessionTypes.User:
                                    // A user needs the credit-transfer right on some department.
                                    // With it, the inner break and the break after the switch
                                    // together serve the file.
                                    if (!(UsersRepository.HasRightOnAnyDepartment(sessionData.User, Fentevo.Domain.AdminRight.ObjectTypeEnum.AcktUserAllowCreditTransfer)))
                                    {
                                        return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                                    }
                                    break;
                            }
                        }
                        break;
                    }
                    // Without a session or any ACL, HTML pages redirect to a login and other files
                    // are refused. For example, takit_showuserstats.html with no is_admin query
                    // parameter goes to the user login. The same page with ?is_admin=1, or any
                    // other HTML page, goes to the admin login.
                    if (sessionData == null || (sessionData.ACL == null && sessionData.userACL == null))
                    {
                        if (documentName.EndsWith("html"))
                        {
                            var request = WebOperationContext.Current.IncomingRequest;
                            if (documentName.Contains("showuserstats") && request.UriTemplateMatch.QueryParameters["is_admin"] == null)
                            {
                                return RedirectToUsersLogin();
                            }
                            else
                            {
                                return RedirectToAdminUsersLogin();
                            }
                        }
                        return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                    }
                    // Both catches turn a failed right check into the same 403-style page. A
                    // NullReferenceException also ends here, for example when an admin session has
                    // a null ACL but a set userACL and HasAnyRight is called on ACL.
                    try
                    {
                        if (sessionData.SessionType == SessionTypes.Admin)
                        {
                            // ControlPanelViewing acts as the no-mapping marker. Any subfolder
                            // that still carries it after the overrides below is refused.
                            MenuActions ma = MenuActions.ControlPanelViewing;

                            ma = GetActionForSubfolder(subfolderName);

                            // These overrides cover subfolders that the shared mapping does not
                            // handle or maps differently. shifts only gets a right when the
                            // license check passes; otherwise it keeps the marker and is refused.
                            if (subfolderName.Equals("shifts"))
                            {
                                if (CodeksConfigManager.haveLicense(7, 6))
                                {
                                    ma = MenuActions.CollectiveAgreementsMenu;
                                }
                            }

                            if (subfolderName.Equals("regions"))
                            {
                                ma = MenuActions.CodeksWhichleyMenu;
                            }

                            if (subfolderName.Equals("userlist"))
                            {
                                ma = MenuActions.UserListViewing;
                            }

                            if (subfolderName.Equals("customreport"))
                            {
                                ma = MenuActions.DebugMenu;
                            }

                            // The marker check runs before the document-specific exemptions below,
                            // so an unmapped subfolder is refused even for those documents.
                            if (ma == MenuActions.ControlPanelViewing)
                            {
                                return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                            }
                            // Settings documents need the HardwareSettings right on top of the
                            // subfolder's own right. Without it the admin gets an empty HTML body,
                            // not a 403 page.
                            if (documentName.Contains("takit_settings"))
                            {
                                if (!sessionData.ACL.HasAnyRight(MenuActions.HardwareSettings))
                                {
                                    byte[] buf = Encoding.UTF8.GetBytes("");
                                    WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
                                    return new MemoryStream(buf);
                                }
                            }

                            // A listed document is served at once when the admin holds the named
                            // right. Otherwise the inner break falls through to the general check
                            // against ma, which is GroupListViewing or DepartmentList, so the file
                            // can still be served with that right.
                            if (subfolderName.Equals("groups") || subfolderName.Equals("departments"))
                            {
                                switch (documentName)
                                {
                                    case "takit_groups_assign_group_to_user.js":
                                    case "takit_groups_add.js":
                                    case "ackit_companies_add.js":
                                    case "takit_departments_add.js":
                                    case "takit_groups_user_accesses.js":
                                    case "takit_groups_add.html":
                                    case "ackit_subunits_add.js":
                                    case "takit_company_organization_add.js":
                                    case "takit_company_organization_add.html":
                                        if (sessionData.ACL.HasAnyRight(MenuActions.TidMenuAssign))
                                            return HttpFileServer($"{folderName}\\{subfolderName}\\{documentName}");
                                        break;

                                    case "takit_groups_user_revisions.js":
                                    case "takit_groups_user_revisions.html":
                                        if (sessionData.ACL.HasAnyRight(MenuActions.CodeksWhichleyMenu))
                                            return HttpFileServer($"{folderName}\\{subfolderName}\\{documentName}");
                                        break;

                                    case "takit_groups_add_revision.js":
                                    case "takit_groups_add_revision.html":
                                    case "takit_groups_confirm_revision.js":
                                    case "takit_groups_confirm_revision.html":
                                        if (sessionData.ACL.HasAnyRight(MenuActions.CollectiveAgreementsMenu))
                                            return HttpFileServer($"{folderName}\\{subfolderName}\\{documentName}");
                                        break;
                                }
                            }

                            // The past-events script is served with CodeksWhichleyMenu. Without
                            // it, the script can still pass the general check through ReportMenu.
                            if (subfolderName.Equals("reports"))
                            {
                                switch (documentName)
                                {
                                    case "ackit_reports_past_events.js":
                                        if (sessionData.ACL.HasAnyRight(MenuActions.CodeksWhichleyMenu))
                                            return HttpFileServer($"{folderName}\\{subfolderName}\\{documentName}");
                                        break;
                                }
                            }

                            // These two users documents are served to any admin without checking
                            // UserListViewing, because this break leaves the folder switch.
                            if (subfolderName.Equals("users"))
                            {
                                if (documentName.Contains("takit_users_change_password"))
                                {
                                    break;
                                }

                                if (documentName.Equals("takit_users_filtering.html"))
                                {
                                    break;
                                }
                            }

                            if (ma == MenuActions.CodeksSpyMenu)
                            {
                                if (!sessionData.ACL.HasAnyRight(ma))
                                {
                                    byte[] buf = Encoding.UTF8.GetBytes("");
                                    WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
                                    return new MemoryStream(buf);
                                }
                            }

                            // The thrown CodeksACLException is caught below and turned into the
                            // 403-style page.
                            if (!sessionData.ACL.HasAnyRight(ma)) throw new CodeksACLException("Administrator does not have any right on " + ma);
                            break;
                        }
                        else if (sessionData.SessionType == SessionTypes.User)
                        {
                            // Statistics pages and user revision pages need one of two license
                            // checks. They also need either the user's own time-and-attendance
                            // flag or the matching department right. If any of these fails, the
                            // request falls through to the refusal.
                            if (subfolderName.Contains("showuserstats") || ((subfolderName.Equals("groups")) && (documentName.StartsWith("takit_groups_user_revisions"))))
                            {
                                if (CodeksConfigManager.haveLicense(5, 0) ||
                                    CodeksConfigManager.haveLicense(6, 0))
                                {
                                    if (sessionData.User.ViewOwnTimeAndAttendance ||
                                        UsersRepository.HasRightOnAnyDepartment(
                                            sessionData.User, Fentevo.Domain.AdminRight.ObjectTypeEnum.AcktUserViewOwnTimeAndAttendance))
                                    {
                                        break;
                                    }
                                }
                            }
                            else if (subfolderName.Equals("users"))
                            {
                                // The password-change and filtering pages are open to every user
                                // session, as they are for admins.
                                if (documentName.Contains("takit_users_change_password"))
                                    break;
                                if (documentName.Equals("takit_users_filtering.html"))
                                    break;
                            }
                            else if (subfolderName.Equals("reports"))
                            {
                                switch(documentName)
                                {
                                    case "ackit_reports_past_events.js":
                                        // Users get the past-events script with no right check.
                                        return HttpFileServer($"{folderName}\\{subfolderName}\\{documentName}");
                                }
                            }
                        }
                    }
                    catch (CodeksACLException)
                    {
                        return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                    }
                    catch (NullReferenceException)
                    {
                        return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
                    }

                    // Reached by user sessions that matched no allowance above, and by any other
                    // session type.
                    return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);

                default:
                    return ThrowUnauthorizedAccess(folderName, subfolderName, documentName);
            }

            // Only the switch's break paths reach this point.
            var filePath = $"{folderName}\\{subfolderName}\\{documentName}";
            return HttpFileServer(filePath);
        }

        /// <summary>
        /// Four-segment requests are joined and served directly, with no folder or session gate in
        /// this method.
        /// </summary>
        public Stream HttpFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string documentName)
        {
            var filePath = $"{folderName}\\{subfolderName}\\{subfolderName1}\\{documentName}";
            return HttpFileServer(filePath);
        }

        /// <summary>
        /// Only the GeneratedReports and GeneratedExports folders under assets are gated. For
        /// example, assets/GeneratedReports/a/b/r.pdf is served only when DirectoryName equals
        /// "a/b/", ignoring case. A null session yields null, which never matches, so the request
        /// is refused. Other folders pass straight through.
        /// </summary>
        public Stream HttpFolderFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string subfolderName2, string documentName)
        {
            // A generated report or export is served only from the caller's own folder, named by its session type and id (Session.DirectoryName).
            if (string.Equals(folderName, "assets", StringComparison.OrdinalIgnoreCase)
                && (string.Equals(subfolderName, "GeneratedReports", StringComparison.OrdinalIgnoreCase) || string.Equals(subfolderName, "GeneratedExports", StringComparison.OrdinalIgnoreCase))
                && !string.Equals(sessionData?.DirectoryName, subfolderName1 + "/" + subfolderName2 + "/", StringComparison.OrdinalIgnoreCase))
                return ThrowUnauthorizedAccess(folderName + "/" + subfolderName, subfolderName1 + "/" + subfolderName2, documentName);

            var filePath = $"{folderName}\\{subfolderName}\\{subfolderName1}\\{subfolderName2}\\{documentName}";
            return HttpFileServer(filePath);
        }

        public Stream HttpFolderFolderFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string subfolderName2, string subfolderName3, string documentName)
        {
            var filePath = $"{folderName}\\{subfolderName}\\{subfolderName1}\\{subfolderName2}\\{subfolderName3}\\{documentName}";
            // Six-segment requests never serve documents whose names end in "html". The check is
            // case-sensitive and also matches names such as page.xhtml. Every other document is
            // served.
            if (documentName.EndsWith("html"))
            {
                return ThrowUnauthorizedAccess(folderName + "/" + subfolderName + "/" + subfolderName1 + "/" + subfolderName2, subfolderName3, documentName);
            }
            return HttpFileServer(filePath);
        }

        /// <summary>
        /// Resolves documentName under the web root and serves it, answering with 304 when the file
        /// is unchanged. A missing file and any exception both produce an HTML error body, with 400
        /// or 500 in the heading.
        /// </summary>
        public Stream HttpFileServer(string documentName)
        {
            FileStream fs = null;
            var path = JDirectory.SafePathCombine(CodeksConfigManager.WebRootDirectory, new string[] { documentName });
            try
            {
                if (File.Exists(path))
                {
                    FileInfo fi = new FileInfo(path);

                    // The file is sent when the request has no If-Modified-Since header, or when
                    // the header differs from the file's last-write time by more than one second.
                    // The tolerance covers the sub-second part that an HTTP date cannot hold. For
                    // example, a file written at 10:00:00.600 with a header of 10:00:00 differs by
                    // 0.6 s, so the reply is 304.
                    if (!WebOperationContext.Current.IncomingRequest.IfModifiedSince.HasValue || (Math.Abs((fi.LastWriteTime - WebOperationContext.Current.IncomingRequest.IfModifiedSince.Value).TotalSeconds) > 1))
                    {
                        // max-age=0 with must-revalidate makes the browser revalidate on each
                        // load, so the If-Modified-Since comparison above decides every later
                        // request.
                        WebOperationContext.Current.OutgoingResponse.Headers.Add("Cache-Control", "private, max-age=0, must-revalidate");
                        WebOperationContext.Current.OutgoingResponse.LastModified = fi.LastWriteTimeUtc;
                        WebOperationContext.Current.OutgoingResponse.ContentType = System.Web.MimeMapping.GetMimeMapping(fi.Name);
                        // The disposition defaults to attachment, or takes the content-disposition
                        // query value instead. For example, ?content-disposition=inline on
                        // report.pdf gives "inline; filename=report.pdf".
                        string contentDisposition = "attachment;";
                        if (WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters["content-disposition"] != null)
                        {
                            contentDisposition =
                                    WebOperationContext.Current.IncomingRequest.UriTemplateMatch.
                                        QueryParameters["content-disposition"] + ";";
                        }
                        contentDisposition = contentDisposition + " filename=" + fi.Name;
                        // Only PDF, XML, text and CSV files get the disposition header. HTML files
                        // get an X-UA-Compatible header instead, and other types get neither.
                        switch (fi.Extension.ToLower())
                        {
                            case ".pdf":
                            case ".xml":
                            case ".txt":
                            case ".csv":
                                //attach file to the browser instead of displaying it
                                WebOperationContext.Current.OutgoingResponse.Headers.Add("content-disposition", contentDisposition);
                                break;

                            case ".html":
                                WebOperationContext.Current.OutgoingResponse.Headers.Add("X-UA-Compatible", "IE=Edge");
                                break;
                        }

                        return File.OpenRead(path);
                    }

                    // An unchanged file gets an empty body with status 304.
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotModified;
                    return new MemoryStream();
                }

                // For a missing file, the error page names the requested document, and writeError
                // HTML-encodes that name before it goes into the page.
                var html = writeError(400, "Datoteka '" + documentName + "' ne obstaja!");

                var buffer = Encoding.UTF8.GetBytes(html);
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
                return new MemoryStream(buffer);
            }
            catch(Exception ex)
            {
                // Any failure, such as an IO error while opening the file, is logged and returned
                // as a page that shows the exception message.
                log.LogMessage(Message.WARNING, "HttpFileServer", ex);

                var html = writeError(500, "Server Error: " + ex.Message);
                

                var buffer = Encoding.UTF8.GetBytes(html);
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
                return new MemoryStream(buffer);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Admin-only. Fetches the camera image of the place whose id is in the path, and streams
        /// it back with the content type that the download reported.
        /// </summary>
        public Stream HttpGetImageFromPlace(string placeId)
        {
            if (sessionData == null || sessionData.ACL == null ||
                (sessionData.SessionType != SessionTypes.Admin))
                return RedirectToAdminUsersLogin();
            try
            {
                // A non-numeric id throws here and ends as the 500 error page.
                var pid = System.Convert.ToInt32(placeId);
                var place = DomainMapper.FentevoObjectCollection<Place>.Get(pid);
                // A place without a camera URL yields a null stream.
                if (place.CameraUrl == null || place.CameraUrl == "")
                    return null;
                string contentType = null;
                var stream = EventImagesRepository.DownloadImageStream(place.CameraUrl, out contentType);

                // no-store tells the browser and any caches not to keep the image, so each request
                // fetches it again.
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Cache-Control", "no-store");
                WebOperationContext.Current.OutgoingResponse.ContentType = contentType;
                return stream;
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.WARNING, "HttpFileServer", ex);

                var html = writeError(500, "Server Error: " + ex.Message);

                var buffer = Encoding.UTF8.GetBytes(html);
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
                return new MemoryStream(buffer);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Builds a minimal error page body. The status appears only in the heading text, and the
        /// response status code is left unchanged. The message is HTML-encoded, so "&lt;x&gt;"
        /// becomes "&amp;lt;x&amp;gt;".
        /// </summary>
        private string writeError(int status, string message)
        {
            return "<h1>" + status + ": " + HttpUtility.HtmlEncode(message) + "</h1>";
        }

        /// <summary>
        /// Stores one uploaded file in the assets folder named by folderName. Each rejection calls
        /// RedirectToAdminUsersLogin only for its status and Location headers; this method returns
        /// nothing, so the redirect's stream is dropped.
        /// </summary>
        public void HttpUploadFile(string folderName, string fileName, Stream fileContents)
        {
            if (sessionData == null || sessionData.ACL == null ||
                (sessionData.SessionType != SessionTypes.Admin))
            {
                RedirectToAdminUsersLogin();
                return;
            }

            HashSet<string> fileExtensions;
            // The folder must be a key of UploadFolders, and its value set decides which
            // extensions are allowed.
            if (string.IsNullOrEmpty(folderName) || !UploadFolders.TryGetValue(folderName, out fileExtensions))
            {
                RedirectToAdminUsersLogin();
                return;
            }
            // Path.GetExtension returns null for a null name, so a missing file name is rejected
            // here, before the bare-name check. For example, "sound.WAV" into KeypadSounds passes,
            // but "sound.mp3" does not.
            var ext = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(ext) || !fileExtensions.Contains(ext))
            {
                RedirectToAdminUsersLogin();
                return;
            }

            // A name with any directory part changes under Path.GetFileName and is refused. For
            // example, "..\x.png" becomes "x.png", which no longer matches.
            if (string.IsNullOrEmpty(fileName) || Path.GetFileName(fileName) != fileName)
            {
                RedirectToAdminUsersLogin();
                return;
            }

            // If parsing fails, nothing is written and no error is reported.
            var parser = new MultipartParser(fileContents);

            if (parser.Success)
            {
                var filename = JDirectory.SafePathCombine(CodeksConfigManager.AssetsDirectory, new string[] { folderName, fileName });
                try
                {
                    // Overwrites any existing file of the same name. A write failure is only
                    // logged.
                    File.WriteAllBytes(filename, parser.FileContents);
                }
                catch
                {
                    log.LogMessage(Message.WARNING, "File " + filename + " could not be written!", "");
                }
            }
        }

        /// <summary>
        /// Takes an uploaded JSON credential file, encrypts its text and stores it as the OAuth
        /// refresh-token setting, then refreshes the mail credentials. The file name is only
        /// validated and used in the log; nothing is written to disk.
        /// </summary>
        public void HttpUploadJsonFile(string fileName, Stream fileContents)
        {
            if (sessionData == null || sessionData.ACL == null ||
                (sessionData.SessionType != SessionTypes.Admin))
            {
                RedirectToAdminUsersLogin();
                return;
            }

            if (string.IsNullOrEmpty(fileName) || Path.GetFileName(fileName) != fileName)
            {
                RedirectToAdminUsersLogin();
                return;
            }

            // Any failure, from parsing to the credential refresh, lands in the catch and is only
            // logged.
            try
            {
                var parser = new MultipartParser(fileContents);

                string json;
                // The multipart file contents are decoded as UTF-8 text.
                using (var readStream = new MemoryStream(parser.FileContents))
                {
                    using (var reader = new StreamReader(readStream, Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }
                }
                var jsonBase64 = Crypto.encryptPlainTextToBase64String(json);

                using (LockManager.Locker.WriteLock())
                {
                    SettingsRepository.SetValue("GoogleOAuthRefreshToken", null, jsonBase64);
                }

                // The async credential call is blocked on synchronously, so the upload request
                // returns only after it finishes. Its exceptions land in the catch below.
                MailManager.OAuthGmail_GetCredentialsAsync().GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                log.LogMessage(Message.WARNING, "JSON file " + fileName + " could not be written!", "");
            }
            }

        /// <summary>
        /// Runs the same checks in the same order as HttpUploadFile. It then decodes the upload as
        /// an image, saves it as JPEG or PNG, and resizes the saved file when a size is given.
        /// Exceptions from decoding, saving or converting x and y are not caught here.
        /// </summary>
        public void HttpUploadImage(string folderName, string fileName, string x, string y, Stream fileContents)
        {
            if (sessionData == null || sessionData.ACL == null ||
                (sessionData.SessionType != SessionTypes.Admin))
            {
                RedirectToAdminUsersLogin();
                return;
            }

            HashSet<string> fileExtensions;
            if (string.IsNullOrEmpty(folderName) || !UploadFolders.TryGetValue(folderName, out fileExtensions))
            {
                RedirectToAdminUsersLogin();
                return;
            }
            var ext = Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(ext) || !fileExtensions.Contains(ext))
            {
                RedirectToAdminUsersLogin();
                return;
            }

            if (string.IsNullOrEmpty(fileName) || Path.GetFileName(fileName) != fileName)
            {
                RedirectToAdminUsersLogin();
                return;
            }

            var parser = new MultipartParser(fileContents);

            if(parser.Success)
            {
                // Convert.ToInt32 gives 0 for a null string, so a missing x or y skips the resize
                // below. Non-numeric text throws.
                var width = Convert.ToInt32(x);
                var height = Convert.ToInt32(y);

                using(var ms = new MemoryStream(parser.FileContents))
                {
                    using (Image image = Image.FromStream(ms))
                    {
                        string filename = JDirectory.SafePathCombine(CodeksConfigManager.AssetsDirectory,
                            new string[] { folderName, fileName });
                        
                        //Changing image to png or jpeg
                        switch (Path.GetExtension(filename).ToLower())
                        {
                            case ".jpeg":
                            case ".jpg":
                                // save jpeg
                                image.Save(filename, ImageFormat.Jpeg);
                                break;

                            default:
                                // convert all other formats into png
                                filename = Path.ChangeExtension(filename, ".png");
                                // For example, logo.gif in Layouts is written as logo.png, so the
                                // stored name differs from the uploaded one and no .gif file is
                                // written.
                                image.Save(filename, ImageFormat.Png);
                                break;
                        }

                        // The resize reloads the saved file with SkiaSharp and passes the target
                        // width and height to JUtils.ResizeImage. It encodes as PNG only when the
                        // saved extension is exactly ".png". For example, x=120 and y=80 give
                        // 9600, which is above 0, so the file is resized; x=0 skips the resize.
                        if(width * height > 0)
                        {
                            using (var bitmap = SkiaSharp.SKBitmap.Decode(filename))
                                JUtils.ResizeImage(bitmap, filename, Path.GetExtension(filename) == ".png" ? SkiaSharp.SKEncodedImageFormat.Png : SkiaSharp.SKEncodedImageFormat.Jpeg, width, height, false);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets a 302 redirect to an admin login page chosen by license check, passing the current
        /// path and query as r, and returns an empty body. For example, for
        /// /modules/users/list.html when the first license check passes, Location is
        /// /takit/adminuserslogin.html?r=/modules/users/list.html.
        /// </summary>
        private MemoryStream RedirectToAdminUsersLogin()
        {
            if (CodeksConfigManager.haveLicense(6, 0))
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Redirect;
                WebOperationContext.Current.OutgoingResponse.Headers.Add(
                    "Location",
                    "/takit/adminuserslogin.html?r=" +
                    WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.PathAndQuery);
            }
            else if (CodeksConfigManager.haveLicense(4, 0))
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Redirect;
                WebOperationContext.Current.OutgoingResponse.Headers.Add(
                    "Location",
                    "/ac/adminuserslogin.html?r=" +
                    WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.PathAndQuery);
            }
            else
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Redirect;
                WebOperationContext.Current.OutgoingResponse.Headers.Add(
                    "Location",
                    "/ta/adminuserslogin.html?r=" +
                    WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.PathAndQuery);
            }
            return new MemoryStream();
        }

        /// <summary>
        /// Works like the admin redirect, but always points to the user login under addons,
        /// whatever the license.
        /// </summary>
        private MemoryStream RedirectToUsersLogin()
        {
            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Redirect;
            WebOperationContext.Current.OutgoingResponse.Headers.Add(
                "Location",
                "/addons/userslogin.html?r=" +
                WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.PathAndQuery);
            return new MemoryStream();
        }

        /// <summary>
        /// Despite its name it throws nothing. It logs an auth warning naming the path and a
        /// general warning, then returns an HTML body whose heading reads 403. The response status
        /// code is not set here.
        /// </summary>
        private MemoryStream ThrowUnauthorizedAccess(string folderName, string subfolderName, string documentName)
        {
            var message = "User does not have required right to access " + folderName + "/" + subfolderName + "/" + documentName;
            log.LogMessage(Message.AUTH_WARNING, message, "");

            log.LogMessage(Message.WARNING, "HttpFileServer", "Unauthorized access!");

            var html = writeError(403, "Server Error: Unauthorized access!");

            var buffer = Encoding.UTF8.GetBytes(html);
            WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
            return new MemoryStream(buffer);
        }

        /// <summary>
        /// Maps a modules subfolder to the menu right an admin must hold. Unknown subfolders, and
        /// showuserstats when neither license check passes, return ControlPanelViewing, which the
        /// caller treats as a refusal.
        /// </summary>
        private MenuActions GetActionForSubfolder(string subfolderName)
        {
            MenuActions ma = MenuActions.ControlPanelViewing;
            switch (subfolderName)
            {
                case "showuserstats":
                    if (CodeksConfigManager.haveLicense(5, 0) || CodeksConfigManager.haveLicense(6, 0))
                    {
                        ma = MenuActions.TakitMenu;
                    }
                    break;

                case "monitor":
                    ma = MenuActions.MonitorMenu;
                    break;

                case "settings":
                    ma = MenuActions.SettingsMenu;
                    break;

                case "reports":
                    ma = MenuActions.ReportMenu;
                    break;

                case "hardware":
                    ma = MenuActions.HardwareSettings;
                    break;

                case "timetables":
                    ma = MenuActions.TimeTableMenu;
                    break;

                case "users":
                    ma = MenuActions.UserListViewing;
                    break;

                case "groups":
                    ma = MenuActions.GroupListViewing;
                    break;

                case "sensors":
                    ma = MenuActions.ClimaxMenu;
                    break;

                case "devicestatuses":
                    ma = MenuActions.DeviceStatusMenu;
                    break;

                case "admindashboard":
                    ma = MenuActions.AdminDashboard;
                    break;

                case "administrators":
                    ma = MenuActions.AdministratorListViewing;
                    break;

                case "calendars":
                    ma = MenuActions.CalendarMenu;
                    break;

                case "statistics":
                    ma = MenuActions.StatisticsMenu;
                    break;

                case "macros":
                    ma = MenuActions.MacroMenu;
                    break;

                case "counters":
                    ma = MenuActions.CounterMenu;
                    break;

                case "functions_groups":
                    ma = MenuActions.CodeksFgroupsMenu;
                    break;

                case "events":
                    ma = MenuActions.LogMenu;
                    break;

                case "holidays":
                    ma = MenuActions.HolidayMenu;
                    break;

                case "departments":
                    ma = MenuActions.DepartmentList;
                    break;

                case "tapresencemonitor":
                    ma = MenuActions.TransparencyMenu;
                    break;

                case "layouts":
                    ma = MenuActions.CodeksWhichleyMenu;
                    break;
                case "sendtables":
                    ma = MenuActions.TableSender;
                    break;
                default:
                    ma = MenuActions.ControlPanelViewing;
                    break;
            }
            return ma;
        }

        /// <summary>
        /// Returns an empty text/html body. It is used when the evem license check fails, so the
        /// response has no content.
        /// </summary>
        MemoryStream EmptyHTML()
        {
            byte[] buf = Encoding.UTF8.GetBytes("");
            WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
            return new MemoryStream(buf);
        }
    }
}
