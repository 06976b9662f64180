/*
 * Byte stream contract for the serial and socket transports: scan, write, read into a buffer at an
 * offset, clear pending data, close and dispose.
 */
using Fentevo.FentevoLib.Utils;
using System;

namespace PelmeRia
{
    public interface IFentevoCommunicationStream : IDisposable
    {
        byte[] Scan(byte start, byte stop, TaskProgress progress = null);
        int Write(byte[] buffer, int offset, int size);
        int Read(ref byte[] buffer, int offset, int size);
        int Clear();
        void Close();
    }
}
