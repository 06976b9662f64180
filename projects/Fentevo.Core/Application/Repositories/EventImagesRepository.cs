using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using SkiaSharp;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Pictures that IP and ANPR cameras take at events: fetched from the camera, kept with a
    /// thumbnail in the event pictures directory and named on the event (CameraImage,
    /// CameraImageThumb), which the web layer serves from assets/EventPictures.
    /// </summary>
    public static class EventImagesRepository
    {
        private static readonly IMessageLog log = MessageLogFactory.GetMessageLogger();
        private const int thumbnailWidth = 160;
        // {Name} in the IpCameraFilenameFormat setting stands for the event's property Name.
        private static readonly Regex variable = new Regex(@"\{([^{}]*)\}");

        private static HttpClient CreateClient(string username, string password)
        {
            var handler = new HttpClientHandler();
            if (!string.IsNullOrEmpty(username)) handler.Credentials = new NetworkCredential(username, password);
            return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
        }

        /// <summary>
        /// True when every {} variable of the format names a property of the event.
        /// </summary>
        public static bool IsImageFilenameFormatValid(string format)
        {
            foreach (Match m in variable.Matches(format ?? string.Empty))
            {
                if (typeof(HardwareEvent).GetProperty(m.Groups[1].Value) == null) return false;
            }
            return true;
        }

        /// <summary>
        /// The file name (without extension) the setting's format gives for the event; without a
        /// format, the event time and place.
        /// </summary>
        private static string GetImageFileName(HardwareEvent hwe)
        {
            string format = TASettings.IpCameraFilenameFormat;
            if (string.IsNullOrEmpty(format)) format = "{EventTime}_{PlaceId}";
            string name = variable.Replace(format, m =>
            {
                object value = typeof(HardwareEvent).GetProperty(m.Groups[1].Value)?.GetValue(hwe);
                return value is DateTime time ? time.ToString("yyyyMMdd_HHmmss_fff") : Convert.ToString(value);
            });
            return string.Concat(name.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Fetches the camera's picture for the event and stores it with a thumbnail. With
        /// updateEvent the event, already stored, is saved again with the picture names; otherwise
        /// the names are only set on it for the caller to store. A failure is logged and leaves the
        /// event without a picture.
        /// </summary>
        public static async Task DownloadAndSaveAsync(string url, HardwareEvent hwe, string username, string password, bool updateEvent)
        {
            try
            {
                byte[] image;
                using (HttpClient client = CreateClient(username, password))
                {
                    image = await client.GetByteArrayAsync(url);
                }

                string directory = CodeksConfigManager.EventPicturesDirectory;
                Directory.CreateDirectory(directory);
                string name = GetImageFileName(hwe);
                File.WriteAllBytes(Path.Combine(directory, name + ".jpg"), image);

                using (SKBitmap bitmap = SKBitmap.Decode(image))
                {
                    if (bitmap != null)
                    {
                        int height = Math.Max(1, bitmap.Height * thumbnailWidth / Math.Max(1, bitmap.Width));
                        using SKBitmap thumbnail = bitmap.Resize(new SKImageInfo(thumbnailWidth, height), SKFilterQuality.Medium);
                        using SKData data = thumbnail.Encode(SKEncodedImageFormat.Jpeg, 80);
                        File.WriteAllBytes(Path.Combine(directory, name + "_thumb.jpg"), data.ToArray());
                        hwe.CameraImageThumb = name + "_thumb.jpg";
                    }
                }
                hwe.CameraImage = name + ".jpg";

                if (updateEvent && hwe.Id > 0) HardwareEventsRepository.Update(hwe);
            }
            catch (Exception e)
            {
                log.LogMessage(Message.Error, "Event picture from " + url + " not saved: " + e.Message, "", "DownloadAndSaveAsync");
            }
        }

        /// <summary>
        /// The camera's current picture, for the web layer to pass on unchanged.
        /// </summary>
        public static Stream DownloadImageStream(string url, out string contentType)
        {
            using HttpClient client = CreateClient(null, null);
            HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            contentType = response.Content.Headers.ContentType?.MediaType ?? "image/jpeg";
            return new MemoryStream(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
        }
    }
}
