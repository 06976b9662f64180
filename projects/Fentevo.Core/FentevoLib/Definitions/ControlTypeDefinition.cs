/*
 * Lists control kinds with explicit codes one to eight; zero, the enum default, matches no member.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum ControlTypeDefinition
    {
        OnOffSwitch = 1,
        ToggleSwitch = 2,
        DimmerSwitch = 3,
        ShadesControl = 4,
        DoorOpen = 5,
        Alarm = 6,
        Reader = 7,
        Temperature = 8
    }
}
