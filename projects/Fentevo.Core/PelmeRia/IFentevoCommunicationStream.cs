/*
 * Abstracts the byte transport a controller talks over: scanning an address range, raw reads and
 * writes, clearing and closing.
 */
using Fentevo.FentevoLib.Utils;

namespace PelmeRia
{
    public interface IFentevoCommunicationStream : IDisposable
    {
        public byte[] Scan(byte start, byte stop, TaskProgress? progress = null);

        public int Write(byte[] buffer, int offset, int size);

        public int Read(ref byte[] buffer, int offset, int size);

        public int Clear();

        void Close();
    }
}
