// Stand-in for the FTDI USB driver wrapper FTD2XX_NET (not served): a plain stand-in for a
// machine with no FTDI USB device attached. Opening any device reports that none is found, and
// every other call reports that no device is open. Only the members PelmeRia's
// FentevoUSBCommunicationStream calls are here.
namespace FTD2XX_NET;

public class FTDI
{
    public enum FT_STATUS
    {
        FT_OK,
        FT_INVALID_HANDLE,
        FT_DEVICE_NOT_FOUND,
        FT_DEVICE_NOT_OPENED,
    }

    public static class FT_DATA_BITS
    {
        public const byte FT_BITS_7 = 7;
        public const byte FT_BITS_8 = 8;
    }

    public static class FT_FLOW_CONTROL
    {
        public const ushort FT_FLOW_NONE = 0;
    }

    public static class FT_PURGE
    {
        public const byte FT_PURGE_RX = 1;
        public const byte FT_PURGE_TX = 2;
    }

    public bool IsOpen => false;

    public FT_STATUS OpenBySerialNumber(string serialNumber) => FT_STATUS.FT_DEVICE_NOT_FOUND;

    public FT_STATUS SetBaudRate(uint baudRate) => FT_STATUS.FT_DEVICE_NOT_OPENED;

    public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity) => FT_STATUS.FT_DEVICE_NOT_OPENED;

    public FT_STATUS SetFlowControl(ushort flowControl, byte xon, byte xoff) => FT_STATUS.FT_DEVICE_NOT_OPENED;

    public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout) => FT_STATUS.FT_DEVICE_NOT_OPENED;

    public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
    {
        numBytesWritten = 0;
        return FT_STATUS.FT_DEVICE_NOT_OPENED;
    }

    public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
        numBytesRead = 0;
        return FT_STATUS.FT_DEVICE_NOT_OPENED;
    }

    public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
    {
        rxQueue = 0;
        return FT_STATUS.FT_DEVICE_NOT_OPENED;
    }

    public FT_STATUS Purge(uint purgeMask) => FT_STATUS.FT_DEVICE_NOT_OPENED;

    public FT_STATUS Close() => FT_STATUS.FT_DEVICE_NOT_OPENED;
}
