/*
 * Two page layouts: Portrait has value 0, Landscape value 1.
 */
namespace Fentevo.FentevoLib
{
    public enum PageOrientation { Portrait, Landscape };
}
