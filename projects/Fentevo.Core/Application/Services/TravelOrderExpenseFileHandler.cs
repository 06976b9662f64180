/*
 * Saves, reads and deletes files attached to travel order expenses, in one folder per travel order
 * under the assets directory. The constructor creates that folder, named from the order number
 * zero-padded to ten digits, so every later call can assume it exists. Saves must pass null,
 * format and file-name checks, and they never overwrite an existing file. Reads and deletes
 * resolve names through GetPathInStorage, which refuses any name that lands outside the folder.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Services;

public class TravelOrderExpenseFileHandler
{
    private readonly string _storagePath;

    public TravelOrderExpenseFileHandler(int? travelOrderNumber, TravelOrderExpense expense)
    {
        // A null order number maps to 0, so all such expenses share the folder "0000000000".
        var travelOrderNumberValue = travelOrderNumber ?? 0;
        var folderName = PadifyId(travelOrderNumberValue);
        _storagePath = Path.Combine(CodeksConfigManager.AssetsDirectory, "TravelOrderExpenses",folderName);
        Directory.CreateDirectory(_storagePath);
    }

    /// <summary>
    /// On success, result holds the name actually stored, which can differ from the one passed if
    /// that name was taken; on failure, it holds the reason.
    /// </summary>
    public bool TrySaveFile(string filename, byte[] fileContent, out string result)
    {
        if (fileContent == null)
        {
            result = "file content is null";
            return false;
        }

        if (!MailFileHandler.IsAttachmentAllowed(filename))
        {
            result = "file format not allowed";
            return false;
        }

        if (!JDirectory.IsValidFileName(filename))
        {
            result = "file name not valid";
            return false;
        }

        var filePath = GenerateUniqueFilePath(filename);
        File.WriteAllBytes(filePath, fileContent);

        result = Path.GetFileName(filePath);
        return true;
    }

    public void DeleteFile(string filename)
    {
        if (filename == null)
            return;

        string? filePath = GetPathInStorage(filename);

        if (filePath != null && File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    public byte[]? GetFile(string filename)
    {
        var filePath = GetPathInStorage(filename);

        if (filePath != null && File.Exists(filePath))
        {
            return File.ReadAllBytes(filePath);
        }
        return null;
    }

    /// <summary>
    /// Both paths are normalized before the relative path is taken. A result of "..", one starting
    /// with ".." and a separator, or a rooted one (such as a different drive) means the name leaves
    /// the folder, so null is returned. For example, "../x.pdf" gives null, while "sub/x.pdf" is
    /// accepted.
    /// </summary>
    private string? GetPathInStorage(string filename)
    {
        var basePath = Path.GetFullPath(_storagePath);
        var filePath = Path.GetFullPath(Path.Combine(basePath, filename));
        var relativePath = Path.GetRelativePath(basePath, filePath);
        if (relativePath == ".." || relativePath.StartsWith(".." + Path.DirectorySeparatorChar) || Path.IsPathRooted(relativePath))
            return null;
        return filePath;
    }

    /// <summary>
    /// Adds _1, _2 and so on before the extension until the name is free. For example, with
    /// "bill.pdf" and "bill_1.pdf" present, the result is "bill_2.pdf".
    /// </summary>
    private string GenerateUniqueFilePath(string filename)
    {
        var filePath = Path.Combine(_storagePath, filename);
        
        if (File.Exists(filePath))
        {
            var fileExtension = Path.GetExtension(filename);
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
            var counter = 1;
            
            do
            {
                filePath = Path.Combine(_storagePath, $"{fileNameWithoutExtension}_{counter}{fileExtension}");
                counter++;
            }
            while (File.Exists(filePath));
        }
        
        return filePath;
    }

    private string PadifyId(int id)
    {
        // Shorter numbers are padded to ten characters; longer ones are kept whole.
        return id.ToString().PadLeft(10, '0');
    }
}
