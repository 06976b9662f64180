using System;
using System.Collections.Concurrent;

namespace Fentevo.Application
{
    /// <summary>
    /// Messages imported for the controllers' displays ("ImportMessages" settings), by place,
    /// user external id and display line (1 to 3).
    /// </summary>
    public static class MessagesImport
    {
        public static readonly ConcurrentDictionary<Tuple<int, string, int>, string> ImportedMessages = new ConcurrentDictionary<Tuple<int, string, int>, string>();
    }
}
