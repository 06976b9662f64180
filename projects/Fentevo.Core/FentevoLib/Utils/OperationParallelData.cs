/*
 * Pairs a cancellation source with ParallelOptions tied to its token and capped at
 * maxParallelThreads, so cancelling cancellationToken stops Parallel loops that run with
 * parallelOptions.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Fentevo.FentevoLib.Utils
{
    public class OperationParallelData
    {
        public CancellationTokenSource cancellationToken;
        public ParallelOptions parallelOptions;

        public OperationParallelData(int maxParallelThreads)
        {
            cancellationToken = new CancellationTokenSource();

            parallelOptions = new ParallelOptions();
            parallelOptions.CancellationToken = cancellationToken.Token;
            parallelOptions.MaxDegreeOfParallelism = maxParallelThreads;
        }
    }
}
