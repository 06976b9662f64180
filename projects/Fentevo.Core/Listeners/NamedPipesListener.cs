using System.IO.Pipes;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Listeners
{
    /// <summary>
    /// The named pipe the Codeks service listens on for commands from the service manager: a line
    /// "!CmdStart!" followed by the command number (192 + code enables the local admin login).
    /// Each connection carries one command; the listener serves the pipe from Start until Stop.
    /// </summary>
    public static class NamedPipesListener
    {
        public const string _pipeName = "CodeksServicePipe";

        private static readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(NamedPipesListener), "");
        private static CancellationTokenSource listening;

        public static void Start()
        {
            listening = new CancellationTokenSource();
            CancellationToken token = listening.Token;
            Task.Run(() => ListenAsync(token));
        }

        public static void Stop()
        {
            listening?.Cancel();
        }

        private static async Task ListenAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    using (NamedPipeServerStream pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await pipeServer.WaitForConnectionAsync(token);
                        using (StreamReader sr = new StreamReader(pipeServer))
                        {
                            if (await sr.ReadLineAsync() == "!CmdStart!" && int.TryParse(await sr.ReadToEndAsync(), out int command))
                                ExecuteCommand(command);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.Error, "Pipe " + _pipeName + " failed", "", "ListenAsync", ex);
                    await Task.Delay(1000);
                }
            }
        }

        /// <summary>
        /// The service's custom commands: 192 and up enable the local admin login with the code
        /// above 192, 128 configures the service again.
        /// </summary>
        private static void ExecuteCommand(int command)
        {
            log.LogMessage(Message.Info, "Execute custom command: " + command, "", "ExecuteCommand");

            if (command >= 192)
            {
                CodeksConfigManager.EnableLocalAdmin(command - 192);
                return;
            }

            switch (command)
            {
                case 128:
                    CodeksConfigManager.Configure(true);
                    break;
            }
        }
    }
}
