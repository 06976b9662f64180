/*
 * Finds a file extension's MIME type by reading the "Content Type" value under that extension's
 * key in HKEY_CLASSES_ROOT. Falls back to application/octet-stream.
 */
using System;
using Microsoft.Win32;

namespace Fentevo.Rest.Services.Http
{
    class ContentType
    {
        public static string GetContentType(string fileExtension)
        {
            try
            {
                RegistryKey regKey = Registry.ClassesRoot;
                RegistryKey fileKey = regKey.OpenSubKey(fileExtension);
                string contentType = fileKey.GetValue("Content Type", "application/octet-stream").ToString();

                fileKey = null;
                regKey = null;

                return contentType;
            }
            catch
            {
                // OpenSubKey returns null for an unregistered extension, so GetValue throws and
                // control lands here.
                return "application/octet-stream";
            }
        }
    }
}
