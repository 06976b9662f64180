/*
 * Lists key manager states. The first four take 0 to 3 implicitly, so the explicit values 4 to 14
 * continue them without a gap or overlap.
 */
namespace Fentevo.Application.Reports
{
  public enum KeyManagerStatus { NotConnected, KeyIn, KeyOut, UnauthorizedPullOut,
    BREAK_IN = 4,
    KEY_AVAILABLE = 5,
    KEY_HOLDER_IN = 6,
    KEY_HOLDER_OUT = 7,
    KEY_ISSUED = 8,
    KEY_MARKED_FOR_CLEANING = 9,
    KEY_MARKED_FOR_MAINTENANCE = 10,
    KEY_TAKEN_TO_CLEANING = 11,
    KEY_TAKEN_TO_MAINTENANCE = 12,
    KEY_UNDEFINED = 13,
    STATUS_UNDEFINED = 14,
};
  
}
