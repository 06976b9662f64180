using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain.TA;

namespace Fentevo.Application.Services.ImportCommands;

/// <summary>
/// Defines a contract for processing commands during the import phase, including recomputation of results.
/// </summary>
internal interface ICommandProcessor
{
    /// <summary>
    /// Parses the current content and returns the result of the import command operation.
    /// </summary>
    /// <returns>An <see cref="ImportCommandResult"/> containing the outcome of the parsing operation.</returns>
    ImportCommandResult Parse();

    /// <summary>
    /// Executes an import operation and returns the result.
    /// </summary>
    /// <param name="ignoreInTA">When this method returns, contains a value indicating whether the import is ignored in TA.</param>
    /// <returns>An <see cref="ImportCommandResult"/> object containing the outcome of the import operation.</returns>
    ImportCommandResult Execute(out bool ignoreInTA);

    /// <summary>
    /// Recalculates results for the specified information.
    /// </summary>
    /// <param name="info">An object containing the input data required for recalculating results.</param>
    /// <param name="deletedDays">A collection of deleted dates.</param>
    void Recalculate(RecomputeInputInfo info, HashSet<DateTime> deletedDays);
}
