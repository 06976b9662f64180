/*
 * Numbers appliance states from zero, and several later names reuse earlier values.
 */
namespace Fentevo.Models.Fifo
{
    public enum FifoApplianceStates
    {
        Undefined,
        Ready,
        WaitingKeyCard,
        WaitingKeyInserted,
        WaitingKeyOut,
        KeyOpened = WaitingKeyOut,
        KeyOut = WaitingKeyOut,
        /// <summary>
        /// Fixed at 7, so 5 and 6 stay unnamed.
        /// </summary>
        KeyReturnFirstStage = 7,
        NormalMode = Ready,
        Online = Ready,
        Waiting = Ready,
        WaitingKeyInsert = WaitingKeyInserted,
    }
}
