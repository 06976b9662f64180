// Stand-in for the native controller SDK library that SDKCommunicationLineM calls (a device
// driver, not rebuilt): there is no device behind it, so a line never connects and every call to a
// controller answers that the communication is not connected.
using Fentevo.SDK.V9;

namespace LanneNex
{
    internal static unsafe class NativeMethods
    {
        /// <summary>
        /// Every int-returning call below answers with this one code, whatever address, table or
        /// function the caller passes.
        /// </summary>
        const int NotConnected = SDKV9Errors.CommunicationNotConnected;

        /// <summary>
        /// With StartConnection never succeeding and CommLineIsConnected always false, a line
        /// opened through SDKCommunicationLineM stays disconnected for its whole life.
        /// </summary>
        internal static int StartConnection(SDKCommunicationLine* line) => NotConnected;

        /// <summary>
        /// Does nothing, so DestroyLine goes straight on to FinalizeLine, which frees the record.
        /// </summary>
        internal static void StopConnection(SDKCommunicationLine* line) { }

        internal static bool CommLineIsConnected(SDKCommunicationLine* line) => false;

        /// <summary>
        /// Reads the Id that NewLine wrote into the record, so it needs a line that FinalizeLine
        /// has not yet freed.
        /// </summary>
        internal static int CommLineGetId(SDKCommunicationLine* line) => line->Id;

        internal static int LockControllerAdd(SDKCommunicationLine* line, byte controllerAddress) => NotConnected;

        internal static int LockControllerPing(SDKCommunicationLine* line) => NotConnected;

        internal static int ReadersPing(SDKCommunicationLine* line, byte address) => NotConnected;

        /// <summary>
        /// A new empty array on each call, never null, so a ping's reply lists no answering
        /// addresses.
        /// </summary>
        internal static byte[] GetReplyData(SDKCommunicationLine* line, int commandId) => new byte[0];

        internal static int ExecuteFunc(SDKCommunicationLine* line, byte controllerAddress, byte reader, SDKV9Functions funct, byte param) => NotConnected;

        internal static int LockSetCounter(SDKCommunicationLine* line, byte controllerAddress, byte param, ushort counterId, int counterValue) => NotConnected;

        /// <summary>
        /// tableKey defaults to 0 on reads only; WriteTable always passes its own key.
        /// </summary>
        internal static int ReadTabFromLockControllerEx(SDKCommunicationLine* line, byte controllerAddress, SDKV9Table table, uint offsetAddress, uint dataLength, ushort atr, byte param, uint tableKey = 0) => NotConnected;

        internal static int WriteTabToLockControllerEx(SDKCommunicationLine* line, byte controllerAddress, SDKV9Table table, uint offsetAddress, uint dataLength, byte[] data, ushort atr, byte param, uint tableKey) => NotConnected;

        internal static int FindCardInTableFromLockController(SDKCommunicationLine* line, byte controllerAddress, uint card) => NotConnected;

        internal static int ClearLockControllerTable(SDKCommunicationLine* line, byte controllerAddress, SDKV9Table table, byte param) => NotConnected;

        internal static int ChangeLockControllerAddress(SDKCommunicationLine* line, byte oldControllerAddress, byte newControllerAddress, bool onlyInSDK, byte param) => NotConnected;

        internal static int WaitControllerOnLine(SDKCommunicationLine* line, byte controllerAddress) => NotConnected;

        internal static int SendKeepAliveToController(SDKCommunicationLine* line, byte controllerAddress) => NotConnected;

        /// <summary>
        /// The version text is a fixed string turned into a char array, not read from a device.
        /// </summary>
        internal static char[] V9SDKGetVersion() => "stand-in (no device SDK)".ToCharArray();
    }
}
