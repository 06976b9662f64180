/*
 * Numbers each step of a scale trap cycle as an int. Entry from the public side runs 1 to 8, exit
 * from the secure side runs 9 to 16, and 17 to 20 cover errors.
 */
namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>Defines scale trap states</summary>
    public enum ScaleTrapStates : int
    {
        Waiting = 0,
        WaitOpenPublicDoorForEntry = 1,
        WaitClosePublicDoorForEntry = 2,
        EnteredTrapForEntry = 3,
        CheckPresentForEntry = 4,
        WeightingForEntry = 5,
        WaitOpenSecureDoorForEntry = 6,
        WaitCloseSecureDoorForEntry = 7,
        CheckingTrapEmptyAfterEntryToSecure = 8,
        /// <summary>
        /// Exit runs the entry steps in reverse door order, opening the secure door first and the
        /// public door last.
        /// </summary>
        WaitOpenSecureDoorForExit = 9,
        WaitCloseSecureDoorForExit = 10,
        EnteredTrapForExit = 11,
        CheckPresentForExit = 12,
        WeightingForExit = 13,
        WaitOpenPublicDoorForExit = 14,
        WaitClosePublicDoorForExit = 15,
        CheckingTrapEmptyAfterExitToPublic = 16,
        Error = 17,
        ErrorHandling = 18,
        ErrorHandlingWaitOpenDoor = 19,
        ErrorHandlingWaitCloseDoor = 20
    }

}
