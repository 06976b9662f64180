using Fentevo.Domain;

namespace Fentevo.Application.EventProcessors
{
    /// <summary>
    /// Names the event processors give to the event numbers of EventNumbers.
    /// </summary>
    public static class EventTypes
    {
        public const int EventCardPassEntering = EventNumbers.Entry;
        public const int EventCardPassExiting = EventNumbers.Exit;
        public const int EventCardPass = EventNumbers.Pass;
        public const int EventCardNoAccess = EventNumbers.Error;
        public const int EventCardInvalidKeyReader = EventNumbers.Path_Error;
        public const int EventCardPassAfterDoorSwitchEntering = EventNumbers.GlobalAPBEntry;
        public const int EventCardPassAfterDoorSwitchExiting = EventNumbers.GlobalAPBExit;
        public const int EventSlotKeyInserted = EventNumbers.KMKeyInserted;
        public const int EventSlotOutputFreed = EventNumbers.KMKeyOut;
    }

    /// <summary>
    /// The event numbers of EventNumbers by the reason a controller reports them for.
    /// </summary>
    public static class EventsMapper
    {
        public enum ReasonIds
        {
            granted = EventNumbers.Entry,
            access = EventNumbers.Exit,
            valid_pass = EventNumbers.Pass,
            valid_pin = EventNumbers.Entry,
            token_valid = EventNumbers.Pass,
            token_entry_yes = EventNumbers.GlobalAPBEntry,
            token_exit_yes = EventNumbers.GlobalAPBExit,
            Auto = EventNumbers.Auto_on,
            offline_command_started = EventNumbers.OfflineCommandExecuted,
            offline_command_reply_success = EventNumbers.OfflineCommandDequeued,
            offline_command_reply_cancel = EventNumbers.OfflineCommandError,
            remote_granted = EventNumbers.ExecuteFunction,
            input_on = (int)PelmeRia.EventId.IOSensorChange,
            IO_alarm_state = (int)PelmeRia.EventId.Alarm,
            IO_alarm_armed = (int)PelmeRia.EventId.AlarmStateChanged,
            controller_lost = EventNumbers.CommunicationLostWithController,
            controller_restored = EventNumbers.CommunicationWithControllerReestablished,
        }
    }
}

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Functions a controller runs (the numbers of the terminals' function table). A macro runs
    /// as function 64 plus its number on the controller.
    /// </summary>
    public enum FENVIROFunction
    {
        OpenDoor = 1,
        UnlockPassage = 2,
        EnableCreditRegistration = 7,
        DisableCreditRegistration = 8,
        SetCounterValue = 35,
        ExecuteMacro = 64,
    }

    /// <summary>
    /// Functions of the key managers' slots, numbered after the terminals' FUNCTION_CHANGE_ACCESS.
    /// </summary>
    public enum FunctionIds
    {
        OpenKeyManagerSlot = 24,
        BlinkKeyManagerSlot = 25,
        AllowKeyTake = 26,
        FIFO_KEYMANAGER_SLOT_OPEN = OpenKeyManagerSlot,
        FIFO_KEYMANAGER_SLOT_BLINK = BlinkKeyManagerSlot,
        FifoSlotActionStart = OpenKeyManagerSlot,
        FifoSlotActionInsert = BlinkKeyManagerSlot,
    }

    /// <summary>
    /// Functions of the controllers' automatic (time-driven) structures: AF_INTERVAL runs at the
    /// intervals of an auto-open timetable, whose interval function says what is done; AF_NONE
    /// also stands for "no reader" (the timed anti-passback structure).
    /// </summary>
    public enum AutomaticFunctions
    {
        AF_NONE = 0,
        AF_INTERVAL = 1,
    }

    /// <summary>
    /// Actions of an interval (Interval.Action); AFI_NONE is an interval with no action.
    /// </summary>
    public enum IntervalAFunctions
    {
        AFI_NONE = 0,
    }
}
