namespace Fentevo.Models.Fifo
{
    /// <summary>
    /// Undefined is first, so it is the default value of the enum.
    /// </summary>
    public enum FifoApplianceStates
    {
        Undefined,
        Ready,
        WaitingKeyCard,
        WaitingKeyInserted,
        WaitingKeyOut,
        KeyOpened = 5,
        KeyOut = 6,
        KeyReturnFirstStage = 7,
        NormalMode = 8,
        Online = 9,
        Waiting = 10,
        WaitingKeyInsert = 11,
    }
}
