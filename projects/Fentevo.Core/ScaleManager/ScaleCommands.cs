/*
 * Command names whose ToString text is placed inside the framed command strings sent to the scale.
 */
namespace Fentevo.ScaleManager
{
    internal enum ScaleCommands
    {
        RN = 0,
        RM = 1,
        TA = 2,
        TM = 3,
        TC = 4,
        SS = 5,
        SZ = 6,
        ST = 7,
        SP = 8,
        GI = 9,
        OS = 10,
        OC = 11
    }
}
