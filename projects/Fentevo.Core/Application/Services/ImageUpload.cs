/*
 * Saves an uploaded image stream under a folder of the assets directory, either resized through
 * JUtils.ResizeImage or re-encoded at full size. The file name is checked first, then the stream
 * is decoded with SkiaSharp. The target extension picks the output format: JPEG for .jpg or .jpeg,
 * PNG for anything else.
 */
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Utils;
using SkiaSharp;
using System;
using System.IO;

namespace Fentevo.Application.Services
{
    public class ImageUpload
    {
        /// <summary>
        /// Returns the result of the resize or encode call. Throws if the file name fails
        /// JDirectory.IsValidFileName or the stream cannot be decoded. An existing file at the
        /// target path is overwritten, because the save uses FileMode.Create.
        /// </summary>
        public static bool HttpUploadImage(string folderName, string fileName, int x, int y, Stream fileStream)
        {
            if (!JDirectory.IsValidFileName(fileName))
                throw new Exception("Invalid image filename");

            try
            {
                using (SKBitmap resultationBitmapImage = SKBitmap.Decode(fileStream))
                {
                    string targetPath = JDirectory.SafePathCombine(CodeksConfigManager.AssetsDirectory, folderName, fileName);
                    // The folder is made on its first upload.
                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));

                    if (resultationBitmapImage == null)
                        throw new Exception("Failed to decode image");

                    var encodingType = SKEncodedImageFormat.Png;

                    // The comparison is lowercased, so ".JPG" also selects JPEG. Any other
                    // extension, such as ".gif", makes the path "name.png" and keeps PNG encoding,
                    // so the stored name can differ from the one given.
                    switch (Path.GetExtension(targetPath).ToLower())
                    {
                        case ".jpg":
                        case ".jpeg":
                            encodingType = SKEncodedImageFormat.Jpeg;
                            break;

                        default:
                            targetPath = Path.ChangeExtension(targetPath, ".png");
                            break;
                    }

                    // resize image if x, y parameter has value
                    if (x * y > 0)
                    {
                        // Resizing runs only when x * y is positive. For example, 200 by 100 gives
                        // 20000 and resizes. A size of 200 by 0 gives 0, so the image is saved at
                        // its original size instead.
                        bool isResized = JUtils.ResizeImage(resultationBitmapImage, targetPath, encodingType, x, y, false);
                        return isResized;
                    }

                    // save input stream
                    using FileStream resultationDestinationImageFileStream = 
                        new(targetPath, FileMode.Create, FileAccess.Write);
                    using var skiaStream = new SKManagedWStream(resultationDestinationImageFileStream);
                    // A quality of 100 is the top of Skia's 0–100 scale; the PNG encoder ignores
                    // it.
                    bool isSaved = resultationBitmapImage.Encode(skiaStream, encodingType, 100);
                    return isSaved;
                }
            }
            catch (Exception) { throw; }
        }
    }
}
