namespace Fentevo.FentevoLib.Utils;

/// <summary>
/// Positions in the seven-entry settings list of one serial that Calculator.NewSerialSettings builds.
/// </summary>
internal enum pr_position
{
    chalenge = 2,
    activation = 3,
    checkbool = 4,
    chalengeCode = 5
}
