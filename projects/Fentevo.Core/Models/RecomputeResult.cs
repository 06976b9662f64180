namespace Fentevo.Models;

// Result of DLL recompute procedure is used for worked intervals
// Second variant is list of RecomputeResult recursively in class property Details
// Name Recompute is misleading, because it loops from start to end day making
// correction of worked intervals
public class RecomputeResult
{
    public DateTime StartDay { get; set; }
    public DateTime EndDay { get; set; }
    /// <summary>
    /// No constructor creates Messages or Details, so both may be null; check before adding.
    /// </summary>
    public List<string> Messages { get; set; }
    /// <summary>
    /// Details nests results of the same type, so consumers walk it recursively.
    /// </summary>
    public List<RecomputeResult> Details { get; set; }
}
