/*
 * Downloads a file from a URL to a local path and checks it against an expected MD5 digest, trying
 * up to five times. Download runs the loop and records progress in the public status field, which
 * moves from None to Downloading and then to DownloadComplete or DownloadFailed. CalculateMD5
 * supplies the lowercase hex digest that Download compares. A file already present at the path is
 * not fetched again but is still checked, and it is deleted when its digest does not match.
 */
using Fentevo.FentevoLib.Logger;
using System;
using System.Net;
using System.Security.Cryptography;

namespace Fentevo.FentevoLib.NetUtils
{
    public class FileDownloader
    {
        private int downloadRetry = 5;
        public DownloadStatus status;
        public string fileName;
        public string webUrl;
        private string MD5;
        /// <summary>
        /// Static, so every instance shares one logger, and each constructor call assigns it again.
        /// </summary>
        private static IMessageLog log;

        public FileDownloader(string url, string file, string md5)
        {
            webUrl = url;
            fileName = file;
            MD5 = md5;
            status = DownloadStatus.None;
            log = MessageLogFactory.GetMessageLogger();
        }

        public void Download()
        {
            status = DownloadStatus.Downloading;
            string md5calc;
            bool download = false;
            int counter = 0;

            // The counter rises only after a digest mismatch, so five mismatches end the loop with
            // DownloadFailed; an exception from DownloadFile leaves this method instead.
            while (!download && counter < downloadRetry)
            {
                using (WebClient client = new WebClient())
                {
                    client.Proxy = null;
                    log.LogMessage(Message.DataDebug, "Start file download: " + webUrl, "");
                    if (!System.IO.File.Exists(fileName))
                        client.DownloadFile(webUrl, fileName);
                }

                if (System.IO.File.Exists(fileName))
                {
                    md5calc = CalculateMD5(fileName);

                    // The expected digest is lowercased so an uppercase hex string still matches
                    // the lowercase result of CalculateMD5.
                    if (md5calc != MD5.ToLowerInvariant())
                    {
                        log.LogMessage(Message.DataError, "FileDownloader: MD5 not OK", "");
                        download = false;
                        counter++;
                        // Deleting the bad file makes the next pass download it again, because the
                        // download step is skipped while the file exists.
                        System.IO.File.Delete(fileName);
                        System.Threading.Thread.Sleep(400);
                    }
                    else
                    {
                        log.LogMessage(Message.DataInfo, "FileDownloader: Download complete to: " + fileName, "");
                        download = true;
                    }
                }
            }
            if (download)
                status = DownloadStatus.DownloadComplete;
            else
                status = DownloadStatus.DownloadFailed;
        }

        public static string CalculateMD5(string path)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                using (var stream = System.IO.File.OpenRead(path))
                {
                    var hash = md5.ComputeHash(stream);
                    // Bytes 0xAB and 0x01 become "AB-01", then "AB01", then "ab01".
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
