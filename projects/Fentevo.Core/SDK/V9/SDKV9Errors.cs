/*
 * Integer result codes for the communication layer, with zero as success and small negatives
 * naming specific failures. SDKCommunication compares write results with Success and seeds
 * MemoryPacketRead's result with UnknownError.
 */
namespace Fentevo.SDK.V9
{
    public class SDKV9Errors
    {
        public const int Success                       = 0;
        public const int NoControllerWithAddress       = -1;
        public const int ShortDataArray                = -2;
        public const int ProtectedTable                = -3;
        public const int ControllerAlreadyAttached     = -4;
        public const int SocketNotConnected            = -5;
        public const int NoOrBadReply                  = -6;
        public const int SerialPortNotConnected        = -7;
        public const int SerialPortWriteTimeout        = -8;
        public const int ReadTimeout                   = -9;
        public const int CommunicationNotConnected     = -10;
        public const int InvalidReadCount              = -11;
        public const int InvalidBaudRate               = -12;
        public const int InvalidParity                 = -13;
        public const int InvalidStopBits               = -14;
        public const int UnknownError                  = -15;
        public const int WrongReplyAddress             = -16;
        public const int WrongReplyAddressPlus         = -17;
        public const int SocketOpenTimeout             = -18;
        public const int LenghtOverflow                = -19;
        public const int OffsetOverflow                = -20;
        public const int WrongCommKeyLength            = -21;
        public const int SocketAlreadyOpened           = -22;
        public const int InvalidDataLen                = -23;
        /// <summary>
        /// Socket codes subtract a number from this base: SocketTimeout is -100000 - 10060 =
        /// -110060 and SocketEagain is -100011.
        /// </summary>
        public const int SocketErrorsOffset            = -100000;
        public const int SocketTimeout                 = SocketErrorsOffset - 10060;
        public const int SocketEagain                  = SocketErrorsOffset - 11;
        /// <summary>
        /// A separate base for serial port codes, 100000 below SocketErrorsOffset.
        /// </summary>
        public const int SerialPortErrorsOffset        = -200000;
        /// <summary>
        /// This code is positive, unlike the others: 0x40000000 + 4 = 1073741828, so a test such as
        /// readBytes &gt;= 0 does not screen it out.
        /// </summary>
        public const int VirtualLineRead               = 0x40000000 + 4;

    }
}
