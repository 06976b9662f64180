/*
 * Holds a count and a total duration, both zero after the parameterless constructor.
 */
namespace Fentevo.Domain;

public class IntervalAggregate
{
// PROPERTIES

    public int Count { get; set; }
    public int Duration { get; set; }

// CONSTRUCTORS

    public IntervalAggregate()
    {
        Count = 0;
        Duration = 0;
    }

    /// <summary>
    /// Takes both values as given, with no range check.
    /// </summary>
    public IntervalAggregate(int count, int duration)
    {
        Count = count;
        Duration = duration;
    }
}
