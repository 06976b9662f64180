/*
 * Keeps work task attachments either inline in their database record or as files in one folder per
 * task, built from the task's creation month, day and zero-padded id. SaveAttachment moves inline
 * content to disk, creating the folder and storing its path on the task the first time. It then
 * clears Content so the record only names the file. A null Content therefore marks an attachment
 * whose bytes are on disk, and the delete and read methods rely on this to choose between the
 * record and the file.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;

namespace Fentevo.Application.Services
{
    public class WorkTaskFileHandler
    {
        public static WorkTaskAttachment SaveAttachment(WorkTaskAttachment attachment)
        {
            // With no content, only a record with an empty name and empty content is saved; no
            // file is written. An attachment whose file already exists in the task folder is left as it is.
            if (attachment.Content == null)
            {
                var storedTask = WorkTasksRepository.Get(attachment.WorkTaskId);
                if (storedTask.StoragePath != null && !string.IsNullOrEmpty(attachment.FileName)
                    && File.Exists(GetPathInStorage(storedTask.StoragePath, attachment.FileName)))
                    return attachment;
                attachment.FileName = "";
                attachment.Content = new byte[0];
                WorkTaskAttachmentsRepository.Save(attachment);
                return attachment;
            }

            // From here on Content is present: a free name is found, the bytes are written, and
            // the record is saved without content.
            var workTask = WorkTasksRepository.Get(attachment.WorkTaskId);
            if (workTask.StoragePath == null) CreateAndSavePath(workTask);
            var path = GetPathInStorage(workTask.StoragePath, attachment.FileName);

            // " Copy" is appended until the name is free, so if "a.pdf" and "a Copy.pdf" both
            // exist, the result is "a Copy Copy.pdf". Path.Exists also matches directories.
            while (Path.Exists(path))
            {
                var extension = Path.GetExtension(attachment.FileName);
                var filename = Path.GetFileNameWithoutExtension(attachment.FileName);
                var newFilename = filename + " Copy" + extension;
                attachment.FileName = newFilename;
                path = GetPathInStorage(workTask.StoragePath, attachment.FileName);
            }

            File.WriteAllBytes(path, attachment.Content);

            // Content is cleared before saving so that the record holds no bytes, which is what
            // later marks the attachment as stored on disk.
            attachment.Content = null;
            WorkTaskAttachmentsRepository.Save(attachment);

            return attachment;
        }

        /// <summary>
        /// Loads each id and runs it through SaveAttachment, which moves any inline content to
        /// disk.
        /// </summary>
        public static void SaveAttachmentsByIdList(List<int> ids)
        {
            foreach(var id in ids)
            {
                var attachment = WorkTaskAttachmentsRepository.GetAttachment(id);
                SaveAttachment(attachment);
            }
        }

        public static void DeleteAttachment(WorkTaskAttachment attachment)
        {
            // Inline content lives only in the record, so deleting the record is enough and no
            // file is touched.
            if (attachment.Content != null)
            {
                WorkTaskAttachmentsRepository.Delete(attachment);
                return;
            }
            var workTask = WorkTasksRepository.Get(attachment.WorkTaskId);
            var path = GetPathInStorage(workTask.StoragePath, attachment.FileName);
            // File.Delete does not throw when the file is already missing, so the record is still
            // deleted.
            File.Delete(path);
            WorkTaskAttachmentsRepository.Delete(attachment);
        }

        public static void DeleteAllAttachments(WorkTaskMessage message)
        {
            // Each attachment of the message goes through DeleteAttachment, so inline and on-disk
            // ones are each handled their own way.
            var attachments = WorkTaskAttachmentMap.SelectAllWhere($"WHERE WorkTaskMessageId = {message.Id}", null);
            foreach (var att in attachments)
            {
                DeleteAttachment(att);
            }
        }

        public static byte[] GetAttachmentContent(WorkTaskAttachment attachment)
        {
            if (attachment.Content != null)
            {
                return attachment.Content;
            }
            var workTask = WorkTasksRepository.Get(attachment.WorkTaskId);
            var path = GetPathInStorage(workTask.StoragePath, attachment.FileName);
            // A missing file yields an empty array rather than an error.
            var content = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            return content;
        }

        private static void CreateAndSavePath(WorkTask workTask)
        {
            // For example, task 42 gets WorkTasksDirectory/yyyy_MM/dd/0000000042, built from its
            // creation date.
            var filePath = Path.Combine(CodeksConfigManager.WorkTasksDirectory, workTask.CreatedOn.ToString("yyyy_MM"),
                workTask.CreatedOn.ToString("dd"), PadifyId(workTask.Id));
            Directory.CreateDirectory(filePath);
            workTask.StoragePath = filePath;
            // The path is saved on the task so that later attachments reuse the same folder.
            WorkTasksRepository.Save(workTask);
        }

        private static string PadifyId(int id)
        {
            return id.ToString().PadLeft(10, '0');
        }

        /// <summary>
        /// Uses the same outside-the-folder test as the travel order handler, but throws
        /// ArgumentException instead of returning null, so callers that get a bad name stop before
        /// touching any file.
        /// </summary>
        private static string GetPathInStorage(string storagePath, string fileName)
        {
            var basePath = Path.GetFullPath(storagePath);
            var path = Path.GetFullPath(Path.Combine(basePath, fileName));
            var relativePath = Path.GetRelativePath(basePath, path);
            if (relativePath == ".." || relativePath.StartsWith(".." + Path.DirectorySeparatorChar) || Path.IsPathRooted(relativePath))
                throw new ArgumentException("File name must refer to a file in the work task folder.", nameof(fileName));
            return path;
        }
    }
}
