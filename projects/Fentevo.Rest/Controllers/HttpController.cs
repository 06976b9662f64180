/*
 * Serves files from the web root to the browser, and stores files and settings uploaded by
 * administrators. Each public GET endpoint runs its own session, right or license check and then
 * hands a relative Windows-style path to HttpFileServer. HttpFileServer answers 304 when the
 * client's copy is current, and otherwise streams the file with caching and disposition headers.
 * The upload endpoints check for an admin session, a whitelisted folder, an allowed extension and
 * a valid name, in that order, before writing. The JSON upload instead encrypts the uploaded text
 * into a setting and then reloads the OAuth mail credentials.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using MimeKit;
using Microsoft.Net.Http.Headers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Fentevo.Rest.Authorization;
using Microsoft.AspNetCore.Http;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Repositories.TA;

namespace Fentevo.Rest.Controllers;
/// <summary>
/// Is hidden from API explorers. Every rejection on the download side answers 404, so a file the
/// caller may not see looks the same as a file that does not exist.
/// </summary>
[ApiController]
[ApiExplorerSettings(IgnoreApi = true)]
public class HttpController : FentevoWebApiControllerBase {
    /// <summary>
    /// The injected logger is not kept; logging goes through the base class's log member.
    /// </summary>
    public HttpController(ILogger<HttpController> logger, IHttpContextAccessor httpContextAccessor):base(typeof(HttpController), httpContextAccessor)
    {
    }

    /// <summary>
    /// These extension sets compare without case, so ".PNG" and ".png" both match the image set.
    /// </summary>
    private static readonly HashSet<string> DocumentFileExtensions = new(StringComparer.OrdinalIgnoreCase) { ".ods", ".xls", ".xlsx" };
    private static readonly HashSet<string> ImageFileExtensions = new(StringComparer.OrdinalIgnoreCase) { ".bmp", ".gif", ".ico", ".jpeg", ".jpg", ".png" };
    private static readonly HashSet<string> SoundFileExtensions = new(StringComparer.OrdinalIgnoreCase) { ".raw", ".wav" };
    
    /// <summary>
    /// Maps each folder accepted by both upload endpoints to its allowed extensions. The dictionary
    /// uses the default case-sensitive comparer, so "layouts" is rejected; the sets ignore case.
    /// </summary>
    private static readonly Dictionary<string, HashSet<string>> UploadFolders = new() {
        { "KeypadImages", ImageFileExtensions },
        { "KeypadSounds", SoundFileExtensions },
        { "Layouts", ImageFileExtensions },
        { "StatisticsIcons", ImageFileExtensions },
        { "Temp", DocumentFileExtensions },
        { "UserPictures", ImageFileExtensions },
    };

    private async Task<IActionResult> HttpFileServer(string documentName) {
        // The callers name files with Windows separators (assets\UserPictures\...); on other systems they become the system's,
        // and SafePathCombine still keeps the result inside the web root.
        documentName = documentName.Replace('\\', Path.DirectorySeparatorChar);
        // A missing file gives 404, and any exception from here on, including one from opening the
        // file, is logged and returned as 500 with its message.
        string filePath = JDirectory.SafePathCombine(CodeksConfigManager.WebRootDirectory,documentName); 
        try {
            if (System.IO.File.Exists(filePath)) {

                // check last modified
                FileInfo requestedFile = new(filePath);
                // Only the first If-Modified-Since value is read. If it does not parse, the check
                // is skipped and the full file is sent.
                if (Request.Headers.IfModifiedSince.Count > 0 && HeaderUtilities.TryParseDate(Request.Headers.IfModifiedSince[0], out var ifModifiedSinceParsed)) {
                    // BEWARE: Request.Headers.LastModified from Chrome seems rounded(ceiled) while HtmlResponseHeaders.LastModified is not, so rounding of request should be used 
                    if (Math.Abs((DateTimeOffset.FromFileTime(requestedFile.LastWriteTime.ToFileTime()) - ifModifiedSinceParsed).TotalSeconds) <= 1) {
                        // client has valid data
                        return StatusCode(304);
                    }
                }
                // With max-age=0 and must-revalidate the browser asks again every time, sending
                // the Last-Modified value below as If-Modified-Since, which lets the check above
                // answer 304.
                HttpContext.Response.Headers.CacheControl = "private, max-age=0, must-revalidate"; // prevents re-loading pictures from disk if their dates did not change
                HttpContext.Response.Headers.LastModified = HeaderUtilities.FormatDate(requestedFile.LastWriteTimeUtc);

                // get file type
                HttpContext.Response.Headers.ContentType = MimeTypes.GetMimeType(requestedFile.Name);

                // look into query and set desired content disposition
                string contentDisposition = "attachment;";
                // A query such as ?content-disposition=inline yields "inline;
                // filename=report.pdf"; without it the value is "attachment; filename=report.pdf".
                if (HttpContext.Request.Query.TryGetValue("content-disposition", out var queryContentDisposition)) {
                    contentDisposition = queryContentDisposition+";";
                }
                contentDisposition += " filename="+ requestedFile.Name; // required by Mozilla Firefox
                string fileDownloadName = null;
                // specific file processing
                switch (requestedFile.Extension.ToLower()) {
                    case ".pdf":
                    case ".xml":
                    case ".txt":
                    case ".csv":
                        // make downloadable
                        HttpContext.Response.Headers.Add("content-disposition", contentDisposition);
                        fileDownloadName = requestedFile.Name;
                        break;

                    case ".html":
                        // fix origin trial token issue
                        HttpContext.Response.Headers.Add("X-UA-Compatible", "IE=Edge");
                        // https://stackoverflow.com/questions/53562168/iis-10-and-jquery-unobtrusive-ajax-origin-trial-issue
                        break;
                }

                // The content type passed here comes from the file name, just as the header set
                // above does. The returned result owns the opened stream.
                return File(System.IO.File.OpenRead(filePath), MimeTypes.GetMimeType(requestedFile.Name), fileDownloadName);
            } else {
                return StatusCode(404);
            }
        } catch (Exception e) {
            log.LogMessage(Message.Error, nameof(HttpFileServer), e);
            return StatusCode(500, e.Message);
        }
    }

    // used often by browser
    [AllowAnonymous]
    [HttpGet("favicon.ico")]
    public async Task<IActionResult> HttpGetFavoriteIcon() {
        // Although the route is favicon.ico, the body is a PNG, and its content type is worked out
        // from the .png name.
        return await HttpFileServer(@"resources\images\logo.png");
    }


    [HttpGet("assets/KeypadImages/{fileName:required}")]
    public async Task<IActionResult> HttpGetKeypadImage(string fileName) {
        // All three keypad and layout endpoints need a session, an admin session type, the menu
        // right and a license. Each failed check answers 404.
        Session session = FileAccessChecker.GetSession(HttpContext);
        if (session == null) return StatusCode(404);
        if (session.SessionType != SessionTypes.Admin) return StatusCode(404);

        if (!session.ACL.HasAnyRight(AdminRight.MenuActions.Keypad)) return StatusCode(404);
        if (!CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksApps, 2)) return StatusCode(404);

        // The route segment is appended as is; HttpFileServer's combine step bounds the resulting
        // path.
        return await HttpFileServer(@"assets\KeypadImages\" + fileName);
    }

    [HttpGet("assets/KeypadSounds/{fileName:required}")]
    public async Task<IActionResult> HttpGetKeypadSound(string fileName) {
        Session session = FileAccessChecker.GetSession(HttpContext);
        if (session == null) return StatusCode(404);
        if (session.SessionType != SessionTypes.Admin) return StatusCode(404);

        if (!session.ACL.HasAnyRight(AdminRight.MenuActions.Keypad)) return StatusCode(404);
        if (!CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksApps, 2)) return StatusCode(404);

        return await HttpFileServer(@"assets\KeypadSounds\" + fileName);
    }

    [HttpGet("assets/Layouts/{fileName:required}")]
    public async Task<IActionResult> HttpGetLayout(string fileName) {
        Session session = FileAccessChecker.GetSession(HttpContext);
        if (session == null) return StatusCode(404);
        if (session.SessionType != SessionTypes.Admin) return StatusCode(404);

        if (!session.ACL.HasAnyRight(AdminRight.MenuActions.Maps)) return StatusCode(404);
        if (!CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonLayouts)) return StatusCode(404);

        return await HttpFileServer(@"assets\Layouts\" + fileName);
    }

    [HttpGet("assets/StatisticsIcons/{fileName:required}")]
    public async Task<IActionResult> HttpGetStatisticsIcon(string fileName) {
        // Any session type may read statistics icons, provided one of the two licenses is present.
        Session session = FileAccessChecker.GetSession(HttpContext);
        if (session == null) return StatusCode(404);

        if (!CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksTA, 0) && !CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksAC, 0)) return StatusCode(404);

        return await HttpFileServer(@"assets\StatisticsIcons\" + fileName);
    }

    /// <summary>
    /// The route constraint means an id of 0 or a non-integer never reaches this action.
    /// </summary>
    [HttpGet("EventPicture/{hardwareEventId:required:int:min(1)}")]
    public async Task<IActionResult> HttpGetEventPicture(int hardwareEventId) {
        return await HttpGetEventPicture(hardwareEventId, false);
    }

    [HttpGet("EventPictureThumbnail/{hardwareEventId:required:int:min(1)}")]
    public async Task<IActionResult> HttpGetEventPictureThumbnail(int hardwareEventId) {
        return await HttpGetEventPicture(hardwareEventId, true);
    }

    private async Task<IActionResult> HttpGetEventPicture(int hardwareEventId, bool thumbnail) {
        Session session = FileAccessChecker.GetSession(HttpContext);
        if (session == null) return StatusCode(404);

        // The event is looked up before the right check, and that check receives the event itself.
        HardwareEvent hardwareEvent = HardwareEventsRepository.Select(hardwareEventId);

        if (!session.HasHardwareEventRight(hardwareEvent)) return StatusCode(404);
        // The thumbnail flag only chooses which stored file name of the event is served from the
        // EventPictures folder.
        return await HttpFileServer(@"assets\EventPictures\" + (thumbnail ? hardwareEvent.CameraImageThumb : hardwareEvent.CameraImage));
    }

    // The session type segment is the name SessionType.ToString() gives (Session.DirectoryName), which for
    // a value of several names may hold an underscore, so it is matched as a name of SessionTypes, not alpha.
    [HttpGet("assets/GeneratedExports/{sessionType:required}/{id:required:int:min(0)}/{fileName:required}")]
    public async Task<IActionResult> HttpGetGeneratedExport(SessionTypes sessionType, int id, string fileName) {
        return await HttpGetGenerated("GeneratedExports", sessionType, id, fileName);
    }

    [HttpGet("assets/GeneratedReports/{sessionType:required}/{id:required:int:min(0)}/{fileName:required}")]
    public async Task<IActionResult> HttpGetGeneratedReport(SessionTypes sessionType, int id, string fileName) {
        return await HttpGetGenerated("GeneratedReports", sessionType, id, fileName);
    }

    private async Task<IActionResult> HttpGetGenerated(string directory, SessionTypes sessionType, int id, string fileName) {
        // This reads the base class's sessionData rather than FileAccessChecker's session. A null
        // session makes mySessionType null, which falls to the 404 default.
        SessionTypes? mySessionType = sessionData?.SessionType;
        switch (mySessionType) {
            // A caller reaches only the folder of their own session type whose id equals their own
            // admin or user id. Any other combination answers 404.
            case SessionTypes.Admin when sessionType == SessionTypes.Admin && sessionData.Admin.Id == id: {
                // An admin with id 7 requesting GeneratedReports/Admin/7/x.pdf gets
                // assets\GeneratedReports\Admin\7\x.pdf. The same admin requesting Admin/8 or
                // User/7 gets 404.
                return await HttpFileServer(@"assets\" + directory + @"\" + sessionType.ToString() + @"\" + id.ToString() + @"\" + fileName);
            }

            case SessionTypes.User when sessionType == SessionTypes.User && sessionData.User.Id == id: {
                // Builds the same path shape as the admin case, with an interpolated string.
                return await HttpFileServer($@"assets\{directory}\{sessionType.ToString()}\{id.ToString()}\{fileName}");
            }

            default: {
                return StatusCode(404);
            }
        }
    }

    [HttpGet("UserPicture/{userId:required:int:min(1)}")]
    public async Task<IActionResult> HttpGetUserPicture(int userId) {
        Session session = FileAccessChecker.GetSession(HttpContext);
        if (session == null) return StatusCode(404);

        // The user is loaded by id, checked against the session's rights, and their stored Picture
        // file name is served from UserPictures.
        User user = UsersRepository.GetUser(userId);

        if (!session.HasUserRight(user)) return StatusCode(404);
        return await HttpFileServer($@"assets\UserPictures\{user.Picture}");
    }

    /// <summary>
    /// The route only matches integers, yet the parameter is a string, so it is converted again
    /// inside the try block.
    /// </summary>
    [HttpGet("PlaceCamera/{placeId:required:int:min(1)}")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true, Duration = 0)]
    public async Task<IActionResult> HttpGetImageFromPlace(string placeId) {
        // remove following 3 lines to allow unsecured download
        if (!(sessionData != null && sessionData.ACL != null) || sessionData.SessionType != SessionTypes.Admin) {
            // Non-admin callers are sent to the admin login, and the status is then set to 302
            // explicitly.
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return StatusCode(302);
        }
        
        try {
            // A conversion failure or a failed lookup lands in the catch block and answers 500.
            int id = Convert.ToInt32(placeId);
            Place place = FentevoObjectCollection<Place>.Get(id);

            // A place with no camera URL, whether null or empty, answers 404.
            if(place.CameraUrl == null || place.CameraUrl == "")
                return StatusCode(404);

            string contentType = null;
            // The image is fetched from the camera URL, and the content type reported by that
            // download becomes the response type. The endpoint's ResponseCache attribute keeps the
            // result from being cached.
            Stream fileStream = EventImagesRepository.DownloadImageStream(place.CameraUrl, out contentType);

            return File(fileStream, contentType);
        }
        catch (Exception e) {
            log.LogMessage(Message.Error, nameof(HttpFileServer), e);
            return StatusCode(500, e.Message);
        }
    }

    /// <summary>
    /// Returns no result. Every rejected request is redirected to the admin login, and a write
    /// failure is only logged, so the request still completes normally.
    /// </summary>
    [HttpPost("FileUpload/{folderName:required}/{fileName:required}")]
    public async Task HttpUploadFile(string folderName, string fileName, IFormFile fileField) {
        if (!(sessionData != null && sessionData.ACL != null) || sessionData.SessionType != SessionTypes.Admin) {
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        // Folder names must match a key exactly in case. For example, "Temp" accepts "data.xlsx",
        // while "Layouts" rejects "plan.pdf".
        if (string.IsNullOrEmpty(folderName) || !UploadFolders.TryGetValue(folderName, out HashSet<string> fileExtensions)) {
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        // A name with no extension, such as "readme", gives an empty extension and is rejected.
        string fileExtension = Path.GetExtension(fileName);
        if (string.IsNullOrEmpty(fileExtension) || !fileExtensions.Contains(fileExtension)) {
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        // Validity of the name is checked only after the folder and extension checks have passed.
        if (!JDirectory.IsValidFileName(fileName)) {
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        // The upload goes under the assets directory, joined from the already checked folder and
        // file names.
        string path = JDirectory.SafePathCombine(CodeksConfigManager.AssetsDirectory, folderName, fileName); 
        try {
            // The folder is made on its first upload.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using FileStream file = new FileStream(path, FileMode.Create);
            // FileMode.Create replaces any existing file of the same name in full.
            await fileField.CopyToAsync(file);
        } catch {
            log.LogMessage(Message.Error, "File " + path + " could not be written!");
        }
    }

    [HttpPost("JsonFileUpload/{fileName:required}")]
    public async Task UploadJsonFile(string fileName, IFormFile fileField) {
        // Only an admin session is required here; no folder or extension list applies, and the
        // file name is checked only for validity.
        if (!(sessionData != null && sessionData.ACL != null) || sessionData.SessionType != SessionTypes.Admin) {
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        string fileExtension = Path.GetExtension(fileName);
        // The file name is used only in the error log. The uploaded content is stored as a
        // setting, not as a file.
        if (!JDirectory.IsValidFileName(fileName)) {
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        try {
            string jsonContent;
            using (StreamReader reader = new StreamReader(fileField.OpenReadStream())) {
                jsonContent = await reader.ReadToEndAsync();
            }
            // The whole uploaded text is encrypted to a Base64 string and stored as the value of
            // the GoogleOAuthRefreshToken setting.
            string encryptedOAuthRefreshToken = Crypto.encryptPlainTextToBase64String(jsonContent);

            // The write lock is held only around the settings write and is released before the
            // credentials are reloaded.
            using (LockManager.Locker.WriteLock()) {
                SettingsRepository.SetValue(nameof(TASettings.GoogleOAuthRefreshToken), null, encryptedOAuthRefreshToken);
            }

            //Refresh GoogleOAuth credentials
            await MailManager.OAuthGmail_GetCredentialsAsync();
        } catch (Exception) {
            // Read, encrypt, store and reload failures all end here and are logged the same way.
            // The caller receives no error status.
            log.LogMessage(Message.Error, "JSON file " + fileName + " could not be written!");
        }
    }

    /// <summary>
    /// Uses the same folder, extension and name checks as FileUpload, but each rejection is also
    /// logged with its reason. The route only accepts x and y values of zero or more.
    /// </summary>
    [HttpPost("ImageUpload/{folderName:required}/{fileName:required}/{x:required:int:min(0)}/{y:required:int:min(0)}")]
    public async Task HttpUploadImage(string folderName, string fileName, int x, int y, IFormFile fileField) {
        // remove following 3 lines to allow unsecured upload
        if (!(this.sessionData != null && this.sessionData.ACL != null) || this.sessionData.SessionType != SessionTypes.Admin) {
            log.LogMessage(Message.Error, nameof(HttpUploadImage), new Exception("Only administrators can upload images"));
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        if (string.IsNullOrEmpty(folderName) || !UploadFolders.TryGetValue(folderName, out HashSet<string> fileExtensions)) {
            log.LogMessage(Message.Error, nameof(HttpUploadImage), new Exception("Can not upload image to selected folder"));
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        string fileExtension = Path.GetExtension(fileName);
        if (string.IsNullOrEmpty(fileExtension) || !fileExtensions.Contains(fileExtension)) {
            log.LogMessage(Message.Error, nameof(HttpUploadImage), new Exception("Invalid file extension"));
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        if (!JDirectory.IsValidFileName(fileName)) {
            log.LogMessage(Message.Error, nameof(HttpUploadImage), new Exception("Invalid file name"));
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
            return;
        }

        try {
            // The opened upload stream is passed on together with the folder, name and both
            // numbers. Any exception is logged, and the caller is then redirected to the admin
            // login.
            ImageUpload.HttpUploadImage(folderName, fileName, x, y, fileField.OpenReadStream());
        }
        catch (Exception e) {
            log.LogMessage(Message.Error, nameof(HttpUploadImage), e);
            await FileAccessChecker.RedirectToAdminLogin(HttpContext);
        }
    }
}
