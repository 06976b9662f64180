/*
 * Mutable record of six small unsigned values; it holds no logic or validation of its own.
 */
namespace PelmeRia.Definitions
{
    public class PelmeRiaSmartRoutines
    {
        public ushort Routine { get; set; }
        public ushort RoutineToExecute { get; set; }
        public ushort Macro { get; set; }
        public ushort Delay { get; set; }
        public ushort Time { get; set; }
        public byte P { get; set; }
    }
}
