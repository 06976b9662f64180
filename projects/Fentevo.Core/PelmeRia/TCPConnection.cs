/*
 * Sends and receives raw bytes over one TCP socket that connects on demand. Send and Receive
 * connect first when needed and run under one shared lock, so calls from several threads do not
 * interleave. On any exception they rebuild the socket with Initialize and rethrow, so the next
 * call reconnects. Timeouts grow with the transfer size through TimeoutMultiplier, and Delay
 * spaces operations apart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PelmeRia;

public class TCPConnection
{
    private readonly string Hostname;

    private readonly int Port;

    /// <summary>
    /// Base timeout in milliseconds, read by Initialize each time it builds a socket; it is still 0
    /// during the constructor's call.
    /// </summary>
    public int Timeout;

    public double TimeoutMultiplier;

    /// <summary>
    /// Minimum milliseconds from the end of one Send or Receive to the start of the next Send; the
    /// stopwatch is only restarted after an operation that ends with Delay above 0.
    /// </summary>
    public int Delay;

    private Socket Socket;

    private readonly object Locker = new object();

    private readonly Stopwatch DelayStopwatch = new Stopwatch();

    public TCPConnection(string hostname, int port)
    {
        Hostname = hostname;
        Port = port;
        Initialize();
        if (Delay > 0)
        {
            DelayStopwatch.Start();
        }
    }

    private void Initialize()
    {
        Socket?.Close();
        Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
        {
            DontFragment = true,
            NoDelay = true
        };
        if (Timeout > 0)
        {
            // Linger time is Timeout in whole seconds, so a Timeout under 1000 gives 0 seconds.
            Socket.LingerState = new LingerOption(enable: true, Timeout / 1000);
            Socket.ReceiveTimeout = Timeout;
            Socket.SendTimeout = Timeout;
            using MemoryStream memoryStream = new MemoryStream();
            using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
            {
                // Three 32-bit values: an on flag, 60000 ms idle before the first probe, and
                // Timeout ms between probes.
                binaryWriter.Write(1);
                binaryWriter.Write(60000);
                binaryWriter.Write(Timeout);
                // The keep-alive control code is Windows' own; elsewhere keep-alive is switched on
                // with the system's timing.
                if (OperatingSystem.IsWindows())
                    Socket.IOControl(IOControlCode.KeepAliveValues, memoryStream.ToArray(), null);
                else
                    Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            }
        }
    }

    private void Connect()
    {
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(0, 1);
        SocketAsyncEventArgs socketAsyncEventArgs = new SocketAsyncEventArgs
        {
            RemoteEndPoint = new DnsEndPoint(Hostname, Port),
            UserToken = semaphoreSlim
        };
        socketAsyncEventArgs.Completed += OnCompleted;
        // ConnectAsync returns false when it finished synchronously, so only a pending connect
        // waits up to Timeout for OnCompleted and is cancelled if the wait runs out.
        if (Socket.ConnectAsync(socketAsyncEventArgs) && !semaphoreSlim.Wait(Timeout))
        {
            Socket.CancelConnectAsync(socketAsyncEventArgs);
        }
        if (!Socket.Connected)
        {
            // 10060 is the Winsock connection-timed-out code, raised for any failed connect.
            throw new SocketException(10060);
        }
    }

    private static void OnCompleted(object sender, SocketAsyncEventArgs e)
    {
        (e.UserToken as SemaphoreSlim).Release();
    }

    public int Send(byte[] buffer, int offset, int size)
    {
        int result = 0;
        lock (Locker)
        {
            try
            {
                if (!Socket.Connected)
                {
                    Connect();
                }
                if (DelayStopwatch.IsRunning)
                {
                    long wait = Delay - DelayStopwatch.ElapsedMilliseconds;
                    if (wait > 0)
                    {
                        Thread.Sleep((int)wait);
                    }
                }
                // For example, Timeout 1000 and TimeoutMultiplier 0.5 give a 1050 ms send timeout
                // for 100 bytes; finally restores the base value.
                Socket.SendTimeout = Timeout + (int)Math.Ceiling((double)size * TimeoutMultiplier);
                result = Socket.Send(buffer, offset, size, SocketFlags.None);
            }
            catch
            {
                Initialize();
                throw;
            }
            finally
            {
                Socket.SendTimeout = Timeout;
                if (Delay > 0)
                {
                    DelayStopwatch.Restart();
                }
            }
        }
        return result;
    }

    public int Receive(byte[] buffer, int offset, int size)
    {
        int result = 0;
        lock (Locker)
        {
            try
            {
                if (!Socket.Connected)
                {
                    Connect();
                }
                int extraTime = (int)Math.Ceiling(size * TimeoutMultiplier);
                Socket.ReceiveTimeout = Timeout + extraTime;
                Stopwatch stopwatch = Stopwatch.StartNew();
                // Polls until size bytes are buffered or the widened timeout passes, sleeping
                // extraTime ms per round.
                while (stopwatch.IsRunning && stopwatch.ElapsedMilliseconds < Socket.ReceiveTimeout && Socket.Available < size)
                {
                    Thread.Sleep(extraTime);
                }
                if (Socket.Available < size)
                {
                    // When too few bytes arrived, a 1 ms timeout makes Receive return what is
                    // buffered, or fail almost at once, instead of waiting again.
                    Socket.ReceiveTimeout = 1;
                }
                result = Socket.Receive(buffer, offset, size, SocketFlags.None);
            }
            catch
            {
                Initialize();
                throw;
            }
            finally
            {
                Socket.ReceiveTimeout = Timeout;
                if (Delay > 0)
                {
                    DelayStopwatch.Restart();
                }
            }
        }
        return result;
    }

    public int Clear()
    {
        int count = 0;
        lock (Locker)
        {
            if (Socket.Connected)
            {
                // An unconnected socket leaves count at 0, so Clear never triggers a connect.
                count = Socket.Available;
            }
        }
        if (count > 0)
        {
            byte[] buffer = new byte[count];
            // Drains the waiting bytes through Receive, which takes the lock again; the result is
            // the number actually read.
            count = Receive(buffer, 0, buffer.Length);
        }
        return count;
    }

    public void Close()
    {
        lock (Locker)
        {
            // Rebuilds the socket instead of only closing it, so later calls reconnect.
            Initialize();
        }
    }

    public void Dispose()
    {
        Socket.Dispose();
    }

    public override string ToString()
    {
        return Hostname + ":" + Port;
    }
}
