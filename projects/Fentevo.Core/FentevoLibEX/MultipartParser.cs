using System.IO;
using System.Text;

namespace Fentevo.FentevoLibEX
{
    /// <summary>
    /// Reads the first file part of a multipart/form-data body: its file name, content type and
    /// bytes. Success is false when the body holds no file part.
    /// </summary>
    public class MultipartParser
    {
        public bool Success { get; }
        public string Filename { get; }
        public string ContentType { get; }
        public byte[] FileContents { get; }

        public MultipartParser(Stream stream)
        {
            using MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            byte[] data = memory.ToArray();
            // Latin-1 keeps one character per byte, so string positions are byte positions.
            string content = Encoding.Latin1.GetString(data);

            int boundaryEnd = content.IndexOf("\r\n");
            if (boundaryEnd <= 0)
                return;
            string delimiter = content.Substring(0, boundaryEnd);

            int headerStart = content.IndexOf("filename=\"");
            if (headerStart < 0)
                return;
            int nameStart = headerStart + "filename=\"".Length;
            int nameEnd = content.IndexOf('"', nameStart);
            Filename = content.Substring(nameStart, nameEnd - nameStart);

            int typeStart = content.IndexOf("Content-Type:", nameEnd);
            int headersEnd = content.IndexOf("\r\n\r\n", nameEnd);
            if (headersEnd < 0)
                return;
            if (typeStart >= 0 && typeStart < headersEnd)
                ContentType = content.Substring(typeStart + "Content-Type:".Length, content.IndexOf("\r\n", typeStart) - typeStart - "Content-Type:".Length).Trim();

            int dataStart = headersEnd + 4;
            int dataEnd = content.IndexOf("\r\n" + delimiter, dataStart);
            if (dataEnd < 0)
                return;

            FileContents = new byte[dataEnd - dataStart];
            System.Array.Copy(data, dataStart, FileContents, 0, FileContents.Length);
            Success = true;
        }
    }
}
