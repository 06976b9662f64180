namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
    /// <summary>
    /// Output functions of the smart-house macros (Macro2 Fi and FiB): output off and on, arming,
    /// shading and light commands.
    /// </summary>
    public enum SmartHouseCommands
    {
        Alarm0 = 0,
        Alarm1 = 1,
        Arm = 2,
        Disarm = 3,
        ShadowsRaise = 4,
        LightOn = 5,
    }

    /// <summary>
    /// Timing of smart-device controls: a control's time setting (seconds) is scaled to
    /// milliseconds, and the status is published again after it plus a margin.
    /// </summary>
    public static class SmartControlConstants
    {
        public const int DoorTimeScaleFactorMilisec = 1000;
        public const int DoorAlternaceUpdateTimeMilisec = 500;
    }
}
