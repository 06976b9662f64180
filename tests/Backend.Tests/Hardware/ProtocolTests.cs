/*
 * Checks the V7 command framing, reply validation, event and memory decoding, reader card frame
 * parsing and operation failure reporting, all without hardware. ScriptedStream stands in for the
 * line: it records every written byte and hands back a prepared reply, so each test can compare
 * the exact frame sent and feed a chosen answer. Reply builds reply frames, and EventRecord packs
 * event records that the V7 controller from V7Controller decodes.
 */
using PelmeRia;
using PelmeRia.Controllers.StandaloneReader;
using PelmeRia.Controllers.V7;
using PelmeRia.Manager;
using PelmeRia.Definitions;
using Fentevo.FentevoLib.Utils;
using Xunit;

namespace Backend.Tests.Hardware;

/// <summary>
/// Rules of the protocol pieces the polling and operation jobs rest on: V7 framing, reply checks,
/// reader card frames and how an operation reports a failure.
/// </summary>
public class ProtocolTests
{
    /// <summary>A stream that records what is written and replays a prepared reply.</summary>
    sealed class ScriptedStream : IFentevoCommunicationStream
    {
        /// <summary>
        /// Bytes handed out by Read in order; once they run out, Read times out.
        /// </summary>
        readonly Queue<byte> reply;
        public readonly List<byte> Written = new();
        /// <summary>
        /// Counts Clear calls, so a test can see how many times the line was drained.
        /// </summary>
        public int Clears;
        public ScriptedStream(params byte[] reply) { this.reply = new Queue<byte>(reply); }
        public byte[] Scan(byte start, byte stop, TaskProgress? progress = null) => throw new NotSupportedException();
        public int Write(byte[] buffer, int offset, int size) { Written.AddRange(buffer.Skip(offset).Take(size)); return size; }
        public int Read(ref byte[] buffer, int offset, int size)
        {
            // Read copies up to size queued bytes and returns fewer if the script runs short. With
            // nothing left it throws TimeoutException, so reading past the script fails instead of
            // blocking.
            int n = 0;
            while (n < size && reply.Count > 0) buffer[offset + n++] = reply.Dequeue();
            if (n == 0) throw new TimeoutException();
            return n;
        }
        public int Clear() { Clears++; return 0; }
        public void Close() { }
        public void Dispose() { }
    }

    // The first command built carries counter 2 (the counter starts at 1 and is raised first).
    static byte[] Reply(byte counter, byte address, params byte[] data)
    {
        // Checksum is the data length plus every data byte, truncated to one byte on the next
        // line. Reply(2, 4, 0x10) gives E2 04 11 01 10.
        int sum = data.Length + data.Sum(b => b);
        return new byte[] { (byte)(0xE0 | counter), address, (byte)sum, (byte)data.Length }.Concat(data).ToArray();
    }

    [Fact]
    public void CommandFrameDoublesInnerSyncBytesAndReplyDataIsChecked()
    {
        var command = new FentevoV7Command();
        var stream = new ScriptedStream(Reply(2, 4, 0x10, 0x20));
        command.Build(4, new byte[] { 0x01, 0xCC, 0x02 });
        command.SendAndReceive(stream);

        // CC, Cmd|Counter, Address, CheckSum, DataLen (2), data with the inner CC doubled
        Assert.Equal(0xCC, stream.Written[0]);
        Assert.Equal(2, stream.Written[1] & 0x0F);
        Assert.Equal(4, stream.Written[2]);
        // The 16-bit length counts the three given bytes; the repeated CC is not counted.
        Assert.Equal(new byte[] { 0x00, 0x03, 0x01, 0xCC, 0xCC, 0x02 }, stream.Written.Skip(4).ToArray());
        // The checksum takes the CC byte only once, and not the leading sync byte; the sum is
        // truncated to a byte.
        int sum = stream.Written[1] + 4 + 0x03 + 0x01 + 0xCC + 0x02;
        Assert.Equal((byte)sum, stream.Written[3]);
        Assert.Equal(new byte[] { 0x10, 0x20 }, command.GetReplyData());
    }

    [Fact]
    public void ReplyWithBadChecksumOrCounterIsRefused()
    {
        var badSum = Reply(2, 4, 0x10);
        // Flipping bits of the checksum byte makes it disagree with the data.
        badSum[2] ^= 0x55;
        var command = new FentevoV7Command();
        command.Build(4, new byte[] { 0x01 });
        command.SendAndReceive(new ScriptedStream(badSum));
        // SendAndReceive accepts the frame; the checksum is only checked when the data is asked
        // for.
        Assert.Throws<FentevoExceptionBadData>(() => command.GetReplyData());

        // A reply that echoes another counter is a stale one: the line is drained.
        var stale = new ScriptedStream(Reply(9, 4, 0x10));
        command = new FentevoV7Command();
        command.Build(4, new byte[] { 0x01 });
        Assert.Throws<FentevoExceptionCommunication>(() => command.SendAndReceive(stale));
        // A stale counter is refused at once in SendAndReceive, and the stream is cleared twice.
        Assert.Equal(2, stale.Clears);
    }

    [Fact]
    public void ShortReplyMarkerGivesNoData()
    {
        var command = new FentevoV7Command();
        command.Build(4, new byte[] { 0x01 });
        // A three-byte reply that echoes counter 2 and carries no length byte yields empty data
        // rather than an error.
        command.SendAndReceive(new ScriptedStream(0xE2, 4, 0xFC));
        Assert.Empty(command.GetReplyData());
    }

    /// <summary>
    /// Address 4 matches the address the replies carry. The maximum payload is given as a string,
    /// as it comes from FentevoData.
    /// </summary>
    static FentevoV7Controller V7Controller(IFentevoCommunicationStream stream, string maximumPayloadSize = "128")
    {
        var controller = new FentevoV7Controller(7);
        controller.SetCommunicationStream(stream);
        controller.Add(new FentevoData { { "Transport", "TcpIp" }, { "Address", "4" }, { "MaximumPayloadSize", maximumPayloadSize } });
        return controller;
    }

    static byte[] EventRecord(DateTime time, byte reader, byte eventByte, uint card)
    {
        // Fields are packed by bit offset: one year bit, then month, day, hour, minute and second.
        // The reader shares byte 3 with the seconds, the event byte is byte 4, and bytes 5 to 7
        // hold the low three card bytes.
        var record = new byte[8];
        FentevoByteTable.SetBits(ref record, 0, 1, time.Year);
        FentevoByteTable.SetBits(ref record, 4, 4, time.Month);
        FentevoByteTable.SetBits(ref record, 8, 5, time.Day);
        FentevoByteTable.SetBits(ref record, 13, 5, time.Hour);
        FentevoByteTable.SetBits(ref record, 18, 6, time.Minute);
        FentevoByteTable.SetBits(ref record, 24, 6, time.Second);
        record[3] |= reader;
        record[4] = eventByte;
        BitConverter.GetBytes(card).AsSpan(0, 3).CopyTo(record.AsSpan(5));
        return record;
    }

    [Fact]
    public void EventRecordsAreDecodedAsTheControllerPacksThem()
    {
        // The controller keeps only the last bit of the year: an odd bit in an even year is last year.
        var lastYear = new DateTime(DateTime.Now.Year - 1, 12, 31, 23, 59, 0);
        var thisYear = new DateTime(DateTime.Now.Year, 1, 2, 3, 4, 0);
        var status = new byte[7];
        // Seven zero status bytes come before the two records. The second event byte has 0x80 set,
        // and the test expects it to split into key 0x18 and event id 2.
        var reply = status.Concat(EventRecord(lastYear, 1, 5, 0xABCDEF)).Concat(EventRecord(thisYear, 3, 0x80 | 0x18 | 0x02, 42)).ToArray();
        var stream = new ScriptedStream(Reply(2, 4, reply));

        var events = V7Controller(stream).GetNewEvents();

        // Skip the four header bytes and the 16-bit length to reach the request data.
        Assert.Equal(new byte[] { 0x02, 0x00 }, stream.Written.Skip(6).ToArray());   // status and events request
        Assert.Equal((lastYear, 1, 5, 0, "11259375"), (events[0].Time, events[0].Reader, events[0].EventId, events[0].Key, events[0].UserToken));
        // a key event carries the key and its own event number
        Assert.Equal((thisYear, 3, 2, 0x18, "42"), (events[1].Time, events[1].Reader, events[1].EventId, events[1].Key, events[1].UserToken));
    }

    [Fact]
    public void SummerEventTakesTheDaylightDeltaOfItsZone()
    {
        var ljubljana = TimeZoneInfo.FindSystemTimeZoneById("Europe/Ljubljana");

        // The given time falls in the zone's summer time, so the delta is a full hour in minutes.
        Assert.Equal(60, FentevoEvent.GetDSTDelta(ljubljana, new DateTime(2024, 7, 1, 12, 0, 0)));
    }

    [Fact]
    public void MemoryIsReadInPacketsOfTheMaximumPayload()
    {
        // With a 100-byte payload, 150 bytes take two packets of 100 and 50, answered with
        // counters 2 and 3.
        var memory = Enumerable.Range(0, 150).Select(i => (byte)i).ToArray();
        var stream = new ScriptedStream(Reply(2, 4, memory[..100]).Concat(Reply(3, 4, memory[100..])).ToArray());

        Assert.Equal(memory, V7Controller(stream, "100").MemoryRead(131072, 150));
        // memory read 6, 24-bit address, 16-bit length: 131072 + 100 = 0x020064, 50 bytes
        Assert.Equal(new byte[] { 0x06, 0x02, 0x00, 0x64, 0x00, 0x32 }, stream.Written.Skip(12 + 6).Take(6).ToArray());
    }

    [Fact]
    public void ReaderCardFramesAreParsedAndCheckedByFormat()
    {
        // STX frame: ten hex digits, bit order of each byte reversed
        Assert.True(FentevoStandaloneReaderCardNumber.TryParse("\u000200000000A5\r\n", out var stx));
        // 0xA5 reads the same with its bits reversed.
        Assert.Equal(0xA5UL, stx.CardNumber);
        Assert.True(FentevoStandaloneReaderCardNumber.TryParse("\u000200000000013\r", out var one));
        // A last byte of 01 reverses to 0x80.
        Assert.Equal(0x80UL, one.CardNumber);
        // A frame cut short is refused.
        Assert.False(FentevoStandaloneReaderCardNumber.TryParse("\u00020000", out _));

        // '4' frame: command, address, card bytes, one unused byte, header, XOR checksum
        byte[] data = { 0x40, 0x05, 0x12, 0x34, 0x00, 0x01 };
        // The XOR over the six bytes is 0x62, so the frame ends in "62".
        byte xor = data.Aggregate((a, b) => (byte)(a ^ b));
        string hex = string.Concat(data.Append(xor).Select(b => b.ToString("X2")));
        Assert.True(FentevoStandaloneReaderCardNumber.TryParse(hex, out var four));
        Assert.Equal(0x05, four.Address);
        Assert.Equal(0x1234UL, four.CardNumber);
        Assert.Equal(0x01, four.CardHeader);
        // Replacing the checksum with 0x63 makes the check fail.
        Assert.False(FentevoStandaloneReaderCardNumber.TryParse(hex[..^2] + (xor ^ 1).ToString("X2"), out _));
    }

    [Fact]
    public void EventMarkedSavedAgainIsAccepted()
    {
        var fetched = new FentevoEvent();
        var operation = new PelmeRia.Base.FentevoOperationGetEvents { Events = [fetched] };

        // Marking the same fetched event saved a second time still reports success.
        Assert.True(operation.SetEventSaved(fetched));
        Assert.True(operation.SetEventSaved(fetched));
    }

    sealed class FailingOperation : FentevoOperationBase
    {
        /// <summary>
        /// Every run fails with a communication error, so only the failure path is exercised.
        /// </summary>
        public override object Do(IFentevoController controller) => throw new FentevoExceptionCommunication("line down");
    }

    [Fact]
    public async Task FailedOperationIsReportedThroughProgressAndDeviceStatus()
    {
        var controller = new FentevoStandaloneReaderController(3);
        var operation = new FailingOperation();
        FentevoOperationBase? done = null;
        operation.OnOperationDone += (_, o) => done = o;

        // Before ExecuteOn the operation has not finished, so waiting on it times out.
        await Assert.ThrowsAsync<TimeoutException>(() => operation.Wait(50));
        operation.ExecuteOn(controller);

        // A failed operation still completes its wait, so the checks can follow it.
        await operation.Wait(50);
        Assert.True(operation.IsFailed);
        Assert.Equal("ERROR", operation.Status);
        Assert.Same(operation, done);
        Assert.Equal(FentevoDeviceStatus.Statuses.FAILED, controller.DeviceStatus.Status);
        Assert.Equal("line down", controller.DeviceStatus.LastErrorMsg);
    }
}
