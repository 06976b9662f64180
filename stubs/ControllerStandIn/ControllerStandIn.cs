// Stand-in for an access controller (a device, not rebuilt): a loopback TCP listener that answers
// what PelmeRia's communication lines send. Its framing is taken from PelmeRia's own code:
// - the V7 find request of FentevoV7Command (0xCC sync byte, Cmd|Counter, Address, CheckSum,
//   16-bit big-endian DataLen, data 06 00 00 00 00 00; every 0xCC after the sync byte doubled)
//   is answered for the stand-in's addresses with the 4-byte find response (0xE0|Counter,
//   Address, 00, 00);
// - a standalone reader pushes card frames that FentevoStandaloneReaderCardNumber parses
//   (STX, ten hex digits, two trailing bytes: 13 bytes, as the controller reads them).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ControllerStandIn;

public sealed class ControllerStandIn : IDisposable
{
    static readonly byte[] FindRequest = { 0x06, 0x00, 0x00, 0x00, 0x00, 0x00 };

    readonly TcpListener listener = new(IPAddress.Loopback, 0);
    readonly HashSet<byte> addresses;
    readonly ConcurrentBag<NetworkStream> clients = new();
    readonly CancellationTokenSource stop = new();

    /// <summary>Number of find requests received, answered or not.</summary>
    public int FindRequests;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public ControllerStandIn(params byte[] addresses)
    {
        this.addresses = new HashSet<byte>(addresses);
        listener.Start();
        _ = AcceptLoop();
    }

    async Task AcceptLoop()
    {
        try
        {
            while (!stop.IsCancellationRequested)
            {
                var client = await listener.AcceptTcpClientAsync(stop.Token);
                client.NoDelay = true;
                var stream = client.GetStream();
                clients.Add(stream);
                _ = Serve(stream);
            }
        }
        catch (OperationCanceledException) { }
        catch (ObjectDisposedException) { }
    }

    async Task Serve(NetworkStream stream)
    {
        var buffer = new byte[1];
        var frame = new List<byte>();
        try
        {
            while (await stream.ReadAsync(buffer, stop.Token) == 1)
            {
                byte b = buffer[0];
                if (frame.Count == 0)
                {
                    if (b == 0xCC) frame.Add(b);   // waits for a sync byte
                    continue;
                }
                if (b == 0xCC)
                {
                    // an escaped 0xCC inside the frame arrives doubled
                    if (await stream.ReadAsync(buffer, stop.Token) != 1) break;
                }
                frame.Add(b);
                if (frame.Count >= 6)
                {
                    int dataLen = frame[4] << 8 | frame[5];
                    if (frame.Count == 6 + dataLen)
                    {
                        await Answer(stream, frame.ToArray());
                        frame.Clear();
                    }
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
    }

    async Task Answer(NetworkStream stream, byte[] frame)
    {
        byte counter = (byte)(frame[1] & 0x0F);
        byte address = frame[2];
        byte checksum = 0;
        for (int i = 1; i < frame.Length; i++)
            if (i != 3) checksum += frame[i];
        if (checksum != frame[3]) return;                 // a corrupt frame gets no answer
        if (!frame.Skip(6).SequenceEqual(FindRequest)) return;
        Interlocked.Increment(ref FindRequests);
        if (addresses.Contains(address))
            await stream.WriteAsync(new byte[] { (byte)(0xE0 | counter), address, 0x00, 0x00 }, stop.Token);
    }

    /// <summary>
    /// Pushes a card frame, as a standalone reader does when a card is shown, to every connected
    /// line. The hex digits are the card number as the reader sends it.
    /// </summary>
    public void ShowCard(string tenHexDigits)
    {
        var frame = Encoding.ASCII.GetBytes("\u0002" + tenHexDigits + "\r\n");
        foreach (var client in clients)
            client.Write(frame, 0, frame.Length);
    }

    public int ConnectedClients => clients.Count;

    public void Dispose()
    {
        stop.Cancel();
        listener.Stop();
        foreach (var client in clients)
            client.Dispose();
    }
}
