using Fentevo.Domain;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

internal partial class TAEventsEditorService
{
    /// <summary>
    /// The event types an added hardware event may have in T&amp;A: entry, exit and pass.
    /// </summary>
    private static readonly int[] TAEvents = [EventNumbers.Entry, EventNumbers.Exit, EventNumbers.Pass];
}
