/*
 * Holds compile-time integer limits and offsets shared by the definitions.
 */
namespace PelmeRia.Definitions
{
    public static class Constants
    {
        public const int CONST_TEXTS_FIXED_MAX_COUNT = 21;

        public const int CONST_TEXTS_BUTTON_OFFSET = 20;
        public const int MAX_NUMBER_OF_READERS = 30;
    }
}
