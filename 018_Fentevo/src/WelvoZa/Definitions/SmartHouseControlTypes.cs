namespace Fentevo.WelvoZa.Definitions
{
    /// <summary>
    /// Twenty is skipped, so Contactor is twenty-one. Numbers are likely stored, so existing ones
    /// should not be renumbered.
    /// </summary>
    public enum SmartHouseControlTypes
    {
        OnOffSwitch = 1,
        ToggleSwitch = 2,
        DimmerSwitch = 3,
        ShadesControl = 4,
        DoorOpen = 5,
        Alarm = 6,
        Reader = 7,
        Sensor = 8,
        Fire = 9,
        Thermostat = 10,
        Timer = 11,
        PulseTimer = 12,
        Routine = 13,
        Camera = 14,
        FentevoL1 = 15,
        Ventilation = 16,
        Light = 17,
        Level = 18,
        Humidity = 19,
        Contactor = 21
    }

}
