/*
 * Byte-backed device type codes numbered 1 to 9; no member has value 0.
 */
using System;

namespace Fentevo.FentevoLib.Definitions
{
    public enum SmartDeviceTypes : Byte
    {
        M1 = 1,
        A1 = 2,
        D1 = 3,
        K1 = 4,
        K2 = 5,
        L1 = 6,
        V1 = 7,
        C1 = 8,
        P1 = 9
    }
}
