/*
 * Lists ten fingers from left pinky to right pinky, implicitly numbered 0 through 9.
 */
namespace Fentevo.Domain
{
    public enum FingerNames
    {
        LPinky,
        LRing,
        LMiddle,
        LIndex,
        LThumb,
        RThumb,
        RIndex,
        RMiddle,
        RRing,
        RPinky,
    }
}
