/*
 * Keeps a count and a duration together as one mutable value. The Deconstruct method lets callers
 * unpack it, for example var (count, duration) = aggregate.
 */
namespace Fentevo.Application.TA.DataTypes
{
    public record struct IntervalAggregate
    {
        public int Count { get; set; }
        public int Duration { get; set; }

        public IntervalAggregate(int Count, int Duration)
        {
            this.Count = Count;
            this.Duration = Duration;
        }

        public readonly void Deconstruct(out int Count, out int Duration)
        {
            Count = this.Count;
            Duration = this.Duration;
        }
    }
}
