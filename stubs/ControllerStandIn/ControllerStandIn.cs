// Stand-in for access controllers on a TCP line (devices, not rebuilt): a loopback TCP listener that
// answers what PelmeRia's communication lines send. Its framing is PelmeRia's own:
// - V7 commands as FentevoV7Command frames them: 0xCC sync byte, Cmd|Counter, Address, CheckSum,
//   16-bit big-endian DataLen, data; every 0xCC after the sync byte doubled. Each address given to
//   the stand-in is one controller with 1 MB of memory at the emulated addresses of
//   FentevoV7Definitions. The first data byte is the command, as FentevoVirtualControllerV7 reads
//   it: 1 reset, 2 or 7 status and events, 5 memory write, 6 memory read (address in 3 bytes, a
//   16-bit length, then the data); a read of 0 bytes at 0 is the find request.
// - replies as FentevoV7Command checks them: Cmd|Counter, Address, CheckSum (the byte sum of
//   DataLen and data), DataLen, data; a reset or a write gets the short reply (third byte 0xFC).
// - status and events: 7 status bytes (bit 7 of the last one: new events) and the queued 8-byte
//   event records, the time packed as FentevoVirtualControllerV7 writes it.
// - a standalone reader pushes card frames that FentevoStandaloneReaderCardNumber parses (STX, ten
//   hex digits, CR LF: 13 bytes, as the controller reads them).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ControllerStandIn;

public sealed class ControllerStandIn : IDisposable
{
    const int MemorySize = 1024 * 1024;
    const int SettingsAddress = 131080;   // the Address field of the setup record
    const int StatusLength = 7;

    readonly TcpListener listener;
    readonly ConcurrentDictionary<byte, byte[]> memories = new();
    readonly ConcurrentDictionary<byte, ConcurrentQueue<byte[]>> events = new();
    readonly ConcurrentBag<NetworkStream> clients = new();
    readonly CancellationTokenSource stop = new();

    /// <summary>Number of find requests received, answered or not.</summary>
    public int FindRequests;

    /// <summary>Number of status and events requests answered.</summary>
    public int StatusRequests;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>Every memory write: the controller's address, where and how many bytes.</summary>
    public event Action<byte, int, int>? Written;

    public ControllerStandIn(params byte[] addresses) : this(new IPEndPoint(IPAddress.Loopback, 0), addresses)
    {
    }

    public ControllerStandIn(IPEndPoint endPoint, params byte[] addresses)
    {
        listener = new TcpListener(endPoint);
        foreach (var address in addresses)
            AddController(address);
        listener.Start();
        _ = AcceptLoop();
    }

    void AddController(byte address)
    {
        var memory = new byte[MemorySize];
        memory[SettingsAddress] = address;
        memories[address] = memory;
        events[address] = new ConcurrentQueue<byte[]>();
    }

    /// <summary>The memory of the controller on the address.</summary>
    public byte[] Memory(byte address) => memories[address];

    public bool HasController(byte address) => memories.ContainsKey(address);

    /// <summary>
    /// Queues an event record for the next status and events request of the controller.
    /// </summary>
    public void AddEvent(byte address, DateTime time, byte reader, byte eventId, uint card)
    {
        var record = new byte[8];
        SetBits(record, 0, 1, time.Year);
        SetBits(record, 4, 4, time.Month);
        SetBits(record, 8, 5, time.Day);
        SetBits(record, 13, 5, time.Hour);
        SetBits(record, 18, 6, time.Minute);
        SetBits(record, 24, 6, time.Second);
        record[3] = (byte)((record[3] & 0xE0) | (reader & 0x1F));
        record[4] = (byte)(eventId & 0x7F);
        record[5] = (byte)card;
        record[6] = (byte)(card >> 8);
        record[7] = (byte)(card >> 16);
        events[address].Enqueue(record);
    }

    // Bits count from the most significant bit of the first byte; the value's low bits come first.
    static void SetBits(byte[] data, int start, int count, int value)
    {
        for (int done = 0; done < count;)
        {
            int bit = (start + done) % 8;
            int length = Math.Min(count - done, 8 - bit);
            int shift = 8 - bit - length;
            int mask = ((1 << length) - 1) << shift;
            ref byte b = ref data[(start + done) / 8];
            b = (byte)((b & ~mask) | ((value << shift) & mask));
            value >>= length;
            done += length;
        }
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
        catch (SocketException) { }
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
                if (frame.Count >= 6 && frame.Count == 6 + (frame[4] << 8 | frame[5]))
                {
                    var reply = Answer(frame.ToArray());
                    if (reply != null)
                        await stream.WriteAsync(reply, stop.Token);
                    frame.Clear();
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
    }

    /// <summary>The reply to a whole frame, or null where a controller would not answer.</summary>
    byte[]? Answer(byte[] frame)
    {
        byte counter = (byte)(frame[1] & 0x0F);
        byte address = frame[2];
        byte checksum = 0;
        for (int i = 1; i < frame.Length; i++)
            if (i != 3) checksum += frame[i];
        if (checksum != frame[3] || frame.Length < 7) return null;   // a corrupt frame gets no answer
        var data = frame.AsSpan(6);
        bool find = data.Length == 6 && data.SequenceEqual(new byte[] { 6, 0, 0, 0, 0, 0 });
        if (find) Interlocked.Increment(ref FindRequests);
        if (!memories.TryGetValue(address, out var memory)) return null;

        switch (data[0])
        {
            case 1:
                return ShortReply(counter, address);
            case 2:
            case 7:
                Interlocked.Increment(ref StatusRequests);
                var reply = new List<byte>(new byte[StatusLength]);
                var queue = events[address];
                while (reply.Count + 8 <= 255 && queue.TryDequeue(out var record))
                    reply.AddRange(record);
                if (reply.Count > StatusLength) reply[StatusLength - 1] |= 0x80;
                return Reply(counter, address, reply.ToArray());
            case 5:
            case 6:
                if (data.Length < 6) return null;
                int at = data[1] << 16 | data[2] << 8 | data[3];
                int length = data[4] << 8 | data[5];
                if (at + length > MemorySize) return null;
                if (data[0] == 6)
                    return Reply(counter, address, memory.AsSpan(at, length).ToArray());
                if (data.Length < 6 + length) return null;
                data.Slice(6, length).CopyTo(memory.AsSpan(at));
                Written?.Invoke(address, at, length);
                if (at <= SettingsAddress && SettingsAddress < at + length && memory[SettingsAddress] != address)
                    Readdress(address, memory[SettingsAddress]);
                return ShortReply(counter, address);
            default:
                return null;
        }
    }

    /// <summary>A controller whose address was changed answers on the new one.</summary>
    void Readdress(byte from, byte to)
    {
        memories[to] = memories[from];
        events[to] = events[from];
        memories.TryRemove(from, out _);
        events.TryRemove(from, out _);
    }

    static byte[] ShortReply(byte counter, byte address) => new byte[] { (byte)(0xE0 | counter), address, 0xFC };

    static byte[] Reply(byte counter, byte address, byte[] data)
    {
        byte sum = (byte)data.Length;
        foreach (var b in data) sum += b;
        if (sum == 0xFC) sum = 0xFD;   // 0xFC in that place marks a short reply
        var reply = new byte[4 + data.Length];
        reply[0] = (byte)(0xE0 | counter);
        reply[1] = address;
        reply[2] = sum;
        reply[3] = (byte)data.Length;
        data.CopyTo(reply, 4);
        return reply;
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
