/*
 * Declares asynchronous export and import operations built around an import wrapper object, with
 * writing a file handed to a separate one-method interface.
 */
using System.IO;
using System.Threading.Tasks;

namespace Fentevo.Models.Interfaces
{
    public interface IDataTransfer
    {
        Task<Fentevo.Application.Exports.FentevoImportWrapper> GetExportDataWrapperAsync();
        Task<string> ExportDataToFileAsync(string fileName);
        /// <summary>
        /// Unlike the overload above, returns no string and takes a writer for the file.
        /// </summary>
        Task ExportDataToFileAsync(string FileName, IFileWriteService _fileWriteService);
        Task<bool> ExportDataToCloud(string feedbackTopic);
        Task ExportDataToFile();
        Task ExportDatabase();
        Task<bool> ImportDataFromFile();
        Task<MemoryStream> GetExportDataXmlStreamAsync();
        Task ImportData(Fentevo.Application.Exports.FentevoImportWrapper wrapper, bool purgeData);
    }

    public interface IFileWriteService
    {
        void WriteFile(string FileName, MemoryStream stream);
    }
}
