/*
 * Declares an empty internal class, FS300Constants, in the face API namespace.
 */
namespace PelmeRia.Controllers.FaceAPI
{
    internal class FS300Constants
    {
    }
}
