/*
 * Bit flags for the 16-bit attribute word, which SDKCommunication casts to ushort for native
 * calls.
 */
using System;

namespace Fentevo.SDK.V9
{
    [Flags]
    public enum SDKV9Attributes
    {
        None           = 0,
        ConfirmRead    = 0x0001,
        ResetIndex     = 0x0002,
        WriteBack      = 0x0004,
        Silent         = 0x0008,
        ReadPushType   = 0x0100,
        ReadTypeB      = 0x8000,
    }
}
