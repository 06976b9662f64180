using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Pictures from the IP cameras of places: the live picture the web client shows, and the
    /// picture taken at an event, kept in the event pictures folder with a thumbnail and named on
    /// the event (CameraImage, CameraImageThumb).
    /// </summary>
    public class EventImagesRepository
    {
        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(EventImagesRepository));

        private const int ThumbnailWidth = 160;
        private const int ThumbnailHeight = 120;

        /// <summary>
        /// The variables the "IpCameraFilenameFormat" setting may hold, each in braces, and the
        /// event's value each stands for.
        /// </summary>
        private static readonly Dictionary<string, Func<HardwareEvent, string>> FilenameVariables = new Dictionary<string, Func<HardwareEvent, string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "Id", e => e.Id.ToString() },
            { "EventId", e => e.EventId.ToString() },
            { "EventTime", e => e.EventTime.ToString("yyyyMMdd_HHmmss_fff") },
            { "PlaceId", e => e.PlaceId.ToString() },
            { "ControllerId", e => e.ControllerId.ToString() },
            { "Reader", e => e.Reader.ToString() },
            { "UserId", e => e.UserId.ToString() },
        };

        private const string DefaultFilenameFormat = "{EventTime}_{PlaceId}_{Reader}";

        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// True when every {variable} of the format is one the file names know and no brace is left
        /// unpaired.
        /// </summary>
        public static bool IsImageFilenameFormatValid(string format)
        {
            if (string.IsNullOrEmpty(format))
                return true;
            foreach (Match m in Regex.Matches(format, @"\{([^{}]*)\}"))
            {
                if (!FilenameVariables.ContainsKey(m.Groups[1].Value))
                    return false;
            }
            string rest = Regex.Replace(format, @"\{[^{}]*\}", string.Empty);
            return !rest.Contains('{') && !rest.Contains('}');
        }

        /// <summary>
        /// The camera's current picture, for the client to show; contentType is the type the
        /// camera gave.
        /// </summary>
        public static Stream DownloadImageStream(string url, out string contentType)
        {
            using HttpResponseMessage response = httpClient.Send(new HttpRequestMessage(HttpMethod.Get, url));
            response.EnsureSuccessStatusCode();
            contentType = response.Content.Headers.ContentType?.MediaType ?? "image/jpeg";
            var stream = new MemoryStream();
            response.Content.ReadAsStream().CopyTo(stream);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Takes the camera's picture for the event: stores it and its thumbnail in the event
        /// pictures folder and names them on the event, which is saved again when updateEvent is
        /// set (an event already stored). A camera that cannot be reached is logged and the event
        /// is left without a picture.
        /// </summary>
        public static async Task DownloadAndSaveAsync(string url, HardwareEvent hardwareEvent, string username, string password, bool updateEvent)
        {
            try
            {
                byte[] image;
                string contentType;
                using (var handler = new HttpClientHandler())
                {
                    if (!string.IsNullOrEmpty(username))
                        handler.Credentials = new NetworkCredential(username, password);
                    using var client = new HttpClient(handler);
                    using HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    contentType = response.Content.Headers.ContentType?.MediaType ?? "image/jpeg";
                    image = await response.Content.ReadAsByteArrayAsync();
                }

                bool isPng = contentType == "image/png";
                string extension = isPng ? ".png" : ".jpg";
                string name = GetImageName(hardwareEvent);
                Directory.CreateDirectory(CodeksConfigManager.EventPicturesDirectory);
                await File.WriteAllBytesAsync(JDirectory.SafePathCombine(CodeksConfigManager.EventPicturesDirectory, name + extension), image);
                hardwareEvent.CameraImage = name + extension;

                SKBitmap bitmap = SKBitmap.Decode(image);
                if (bitmap != null && JUtils.ResizeImage(bitmap, JDirectory.SafePathCombine(CodeksConfigManager.EventPicturesDirectory, name + "_thumb" + extension),
                        isPng ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, ThumbnailWidth, ThumbnailHeight, true))
                    hardwareEvent.CameraImageThumb = name + "_thumb" + extension;

                if (updateEvent)
                {
                    using (LockManager.Locker.WriteLock())
                        HardwareEventsRepository.Update(hardwareEvent);
                }
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Error, "Camera picture for event " + hardwareEvent.Id + " not taken from " + url, "", "DownloadAndSaveAsync", ex);
            }
        }

        /// <summary>
        /// The file name (without extension) the "IpCameraFilenameFormat" setting gives the event.
        /// </summary>
        private static string GetImageName(HardwareEvent hardwareEvent)
        {
            string format = SettingsRepository.GetValue("IpCameraFilenameFormat", string.Empty);
            if (string.IsNullOrWhiteSpace(format) || !IsImageFilenameFormatValid(format) || JDirectory.DoesFilenameContainProhibitedCharacters(format))
                format = DefaultFilenameFormat;
            return Regex.Replace(format, @"\{([^{}]*)\}", m => FilenameVariables[m.Groups[1].Value](hardwareEvent));
        }
    }
}
