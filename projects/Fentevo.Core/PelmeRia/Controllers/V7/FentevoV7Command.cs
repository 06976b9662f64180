/*
 * Frames, sends and parses packets for a serial request/reply protocol, in both the master role
 * (Build, SendAndReceive, GetReplyData) and the device role (ReceiveCommand, then BuildReply or
 * BuildShortReply, then SendReply). The constructor builds four byte tables that give the field
 * layouts. Every packet is staged in the shared _Buffer (command) and _Reply arrays, with their
 * lengths in _CmdLen and _ReplyLen. A master exchange calls Build, then SetReplyMode if it needs
 * it (Build resets the mode to Normal), then SendAndReceive, then GetReplyData, which depends on
 * the _EmptyReply flag that IsReplyComplete leaves behind. Ping and Scan use the same framing with
 * a fixed find request and parse the 4-byte answers themselves.
 */
using Fentevo.FentevoLib.Utils;
using PelmeRia.Manager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace PelmeRia.Controllers.V7
{
    /// <summary>
    /// An instance holds a single command and a single reply in its fields, and every public method
    /// reads or overwrites them, so calls on one instance must follow one another.
    /// </summary>
    public class FentevoV7Command:IDisposable
    {
        private static Fentevo.FentevoLib.Logger.IMessageLog Logger = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger(typeof(FentevoV7Command), "");

        private static int MAX_BUFFER_LEN = 1024*4;
        private static int MAX_REPLY_LEN = 1024*4;

        /// <summary>
        /// Optional; when null, the packet counters in SendAndReceive are skipped.
        /// </summary>
        public FentevoDeviceStatus DeviceStatus { get; set; }
        /// <summary>
        /// Command layout: sync byte at 0; Cmd and Counter share byte 1 under complementary bit
        /// masks; address at 2; checksum at 3; a 2-byte length at 4-5; data from 6.
        /// </summary>
        private FentevoByteTable _DefCommand=new FentevoByteTable(0,false);
        private FentevoByteTable _DefReply = new FentevoByteTable(0, false);
        private FentevoByteTable _DefShortReply = new FentevoByteTable(0, false);
        private FentevoByteTable _DefFastStatusReply = new FentevoByteTable(0, false);

        /// <summary>
        /// Both arrays hold 4096 bytes, which limits the size of a command or reply.
        /// </summary>
        private byte[] _Buffer = new byte[MAX_BUFFER_LEN];
        private byte[] _Reply = new byte[MAX_REPLY_LEN];

        /// <summary>
        /// Starts at 1, so the first Build sends 2; only the low 4 bits are ever used.
        /// </summary>
        private byte _Counter = 1;
        private int _CmdLen = 0;
        private int _ReplyLen = 0;
        /// <summary>
        /// Set by IsReplyComplete when the reply carries the 0xfc marker; GetReplyData then returns
        /// an empty array without checking anything.
        /// </summary>
        private bool _EmptyReply = false;

        private ReplyMode _ReplyMode = ReplyMode.Normal;
        /// <summary>
        /// XORed into the checksum that Build sends and the one GetReplyData expects, but not into
        /// the checksum BuildReply writes.
        /// </summary>
        public byte CryptByte = 0;
        public FentevoV7Command()
        {
            _DefCommand.Add("SyncByte", new FentevoByteTableItem(0 /*0*/));
            _DefCommand.Add("Cmd", new FentevoByteTableItem(1 /*1*/,"byte",1,"11110000"));
            _DefCommand.Add("Counter", new FentevoByteTableItem(1/*1*/, "byte", 1, "00001111"));
            _DefCommand.Add("Address", new FentevoByteTableItem(2 /*2*/));
            _DefCommand.Add("CheckSum", new FentevoByteTableItem(3/*3*/));
            _DefCommand.Add("DataLen", new FentevoByteTableItem(4 /*4*/,"word",2,(byte)0xff)/* 4-5 */);
            _DefCommand.Add("Data", new FentevoByteTableItem(6 /*6*/,"data",0,(byte)0xff) /* 6-*/);

            _DefReply.Add("Cmd", new FentevoByteTableItem(0 /*0*/,"byte",1,"11110000"));
            _DefReply.Add("Counter", new FentevoByteTableItem(0/*0*/, "byte", 1, "00001111"));
            _DefReply.Add("Address", new FentevoByteTableItem(1 /*1*/));
            _DefReply.Add("CheckSum", new FentevoByteTableItem(2/*2*/));
            _DefReply.Add("DataLen", new FentevoByteTableItem(3 /*3*/));
            _DefReply.Add("Data", new FentevoByteTableItem(4 /*4*/, "data", 0, (byte)0xff) /* 4-*/);

            _DefShortReply.Add("Cmd", new FentevoByteTableItem(0 /*0*/, "byte", 1, "11110000"));
            _DefShortReply.Add("Counter", new FentevoByteTableItem(0/*0*/, "byte", 1, "00001111"));
            _DefShortReply.Add("Address", new FentevoByteTableItem(1 /*1*/));
            _DefShortReply.Add("Const", new FentevoByteTableItem(2/*2*/));

            _DefFastStatusReply.Add("CheckSum", new FentevoByteTableItem(0));
            _DefFastStatusReply.Add("DataLen", new FentevoByteTableItem(1));
            _DefFastStatusReply.Add("Data", new FentevoByteTableItem(2, "data", 0, (byte)0xff));
        }
        
        public enum ReplyMode
        {
            Normal,
            FastStatus
        }

        private void IncSecureCounter()
        {
            _Counter++;
            // Wraps at 16: a counter of 15 becomes 16, then 0 after the mask.
            _Counter &= 0xf;
        }

        public void Build(byte address, byte[] data)
        {

            IncSecureCounter();

            // The checksum is zeroed first, and CalculateCheckSum also skips its index, so a stale
            // value cannot leak into the sum.
            _DefCommand.SetValue(ref _Buffer, "SyncByte", 0xcc);
            _DefCommand.SetValue(ref _Buffer, "Cmd", 0xEF);
            _DefCommand.SetValue(ref _Buffer, "Counter", _Counter);
            _DefCommand.SetValue(ref _Buffer, "Address", address);
            _DefCommand.SetValue(ref _Buffer, "CheckSum", 0);
            _DefCommand.SetValue(ref _Buffer, "DataLen", data.Length);
            _DefCommand.SetValue(ref _Buffer, "Data", data);

           
            // 6 = syncbyte 1+ cmd 1 + counter 1+addr 1 +checksum1 + len 2
            _CmdLen = 6 + data.Length;

            // Sums indices 1 to _CmdLen-1 except the checksum slot, so the sync byte is left out;
            // for 2 data bytes that is indices 1, 2, 4, 5, 6, 7.
            _DefCommand.SetValue(ref _Buffer, "CheckSum", CalculateCheckSum(_Buffer, 1, _DefCommand.GetAddressOf("CheckSum"), _CmdLen));

            // Clears any previous reply length and mode, so a later SetReplyMode must come after
            // Build.
            _ReplyLen = 0;

            _ReplyMode = ReplyMode.Normal;
            
        }

        /// <summary>
        /// Adds data[start..len-1] except index skip (-1 skips nothing), keeps the low byte and
        /// XORs it with CryptByte.
        /// </summary>
        private byte CalculateCheckSum(byte[] data, int start,int skip, int len)
        {
            int sum = 0;
            for (int i = start; i < len; i++)
            {
                if (i != skip)
                    sum += data[i];
            }

            return (byte)((sum & 0xff)^CryptByte);
        }

        public void SetReplyMode(ReplyMode mode)
        {
            _ReplyMode = mode;
        }

        public void BuildReply(byte address, byte[] data)
        {
            // Echoes Cmd, Counter and Address from the command last received into _Buffer, so
            // ReceiveCommand must run first.
            _DefReply.SetValue(ref _Reply, "Cmd", _DefCommand.GetValue(_Buffer, "Cmd"));
            _DefReply.SetValue(ref _Reply, "Counter", _DefCommand.GetValue(_Buffer, "Counter"));
            _DefReply.SetValue(ref _Reply, "Address", _DefCommand.GetValue(_Buffer, "Address"));
            _DefReply.SetValue(ref _Reply, "CheckSum", 0);
            _DefReply.SetValue(ref _Reply, "DataLen", data.Length);
            _DefReply.SetValue(ref _Reply, "Data", data);


            // The header is 4 bytes (Cmd/Counter, Address, CheckSum, DataLen), so 3 data bytes
            // give a 7-byte reply.
            _ReplyLen = 4+data.Length;

            UInt32 sum = 0;

            // The checksum slot is still 0 here, so the plain byte sum covers the header and the
            // data; its low byte is stored.
            for (int i = 0; i < _ReplyLen; i++)
            {
                sum += _Reply[i];
            }
            _DefReply.SetValue(ref _Reply, "CheckSum", (Byte)sum);
        }

        public void BuildShortReply(byte address)
        {
           
            _DefShortReply.SetValue(ref _Reply, "Cmd", _DefCommand.GetValue(_Buffer, "Cmd"));
            _DefShortReply.SetValue(ref _Reply, "Counter", _DefCommand.GetValue(_Buffer, "Counter"));
            _DefShortReply.SetValue(ref _Reply, "Address", _DefCommand.GetValue(_Buffer, "Address"));
            // 0xfc at offset 2 is the marker that IsReplyComplete treats as an empty reply in
            // Normal mode.
            _DefShortReply.SetValue(ref _Reply, "Const", 0xfc);
            _ReplyLen = 3;
        }

        /// <summary>
        /// Returns the live array, which SendAndReceive replaces with a new one on each exchange.
        /// </summary>
        public byte[] GetReply()
        {
            return _Reply;
        }

        public byte[] GetReplyData()
        {
            int dataLen;
            FentevoByteTable rt;

            // Picks the layout matching the mode the reply was read in: the checksum sits at
            // offset 2 in Normal and at 0 in FastStatus.
            if (_ReplyMode == ReplyMode.Normal)
                rt = _DefReply;
            else rt = _DefFastStatusReply;


            if (!_EmptyReply)
            {
                dataLen = (Byte)rt.GetValue(_Reply, "DataLen");
            }
            else
            {
                dataLen = 0;
                return new byte[0];
            }
            // The checked range starts at the length byte and covers it plus the data: in Normal
            // mode with dataLen 2 it is indices 3, 4, 5.
            int start = rt.GetAddressOf("CheckSum") + 1;

            byte calcBCC = CalculateCheckSum(_Reply, start, -1, start + dataLen + 1);
            byte retBCC = Convert.ToByte(rt.GetValue(_Reply, "CheckSum"));

            // A computed 0xfc is changed to 0xfd, matching the value this check expects for that
            // case.
            if (calcBCC == 0xfc)
                calcBCC = 0xfd;

            // Accepts the computed byte or its bitwise complement; 0xfd and 0x03 are also accepted
            // as a pair in either order.
            bool badBCC = retBCC != calcBCC && (calcBCC ^ 0xff) != retBCC;

            if (badBCC && ((calcBCC == 0xfd && retBCC == 0x03) || (calcBCC == 0x03 && retBCC == 0xfd)))
                badBCC = false;

            if (badBCC)
            {
                Console.WriteLine("BAD BCC calc = " + calcBCC.ToString() + ", got " + retBCC.ToString() );
                throw new FentevoExceptionBadData("BAD BCC calc = " + calcBCC.ToString() + ", got " + retBCC.ToString());
            }

            // Throws if the table returns fewer bytes than the length byte announced.
            byte[] ret = (byte[])rt.GetValue(_Reply, "Data", dataLen);

            if (ret.Length < dataLen)
            {
                throw new FentevoExceptionBadData("Reply is too short. Got " + ret.Length.ToString() + " bytes instead of " + dataLen.ToString());
            }
            
            return ret;
        }

        public byte[] GetBufferData()
        {
            Int32 dataLen = Convert.ToInt32(_DefCommand.GetValue(_Buffer, "DataLen"));

            return (byte[])_DefCommand.GetValue(_Buffer, "Data", dataLen);
        }

        /// <summary>
        /// Copies the first _CmdLen bytes, so desc must be at least that long.
        /// </summary>
        public int CopyBufferTo(ref byte[] desc)
        {
            for (int i = 0; i < _CmdLen; i++)
            {
                desc[i] = _Buffer[i];
            }

            return _CmdLen;
        }
        /// <summary>
        /// Writes _ReplyLen bytes starting at offset; desc must have room for offset + _ReplyLen.
        /// </summary>
        public int CopyReplyTo(ref byte[] desc, int offset)
        {
            for (int i = 0; i < _ReplyLen; i++)
            {
                desc[i + offset] = _Reply[i];
            }
            return _ReplyLen;
        }

        public long GetReplyLength()
        {
            return  _ReplyLen;
        }

        public void AddDataToReply(byte []data)
        {
            // Appends at the current end; data that does not fit in _Reply makes CopyTo throw.
            data.CopyTo(_Reply, _ReplyLen);
            _ReplyLen += data.Length;
        }
        public bool IsReplyComplete(IFentevoCommunicationStream stream)
        {
            // Resets the empty flag on every call, so only the latest check sets it.
            _EmptyReply = false;
            if (_ReplyMode == ReplyMode.Normal)
            {
                if (_ReplyLen < 3)
                    return false;

                // Three bytes are enough to spot the short reply from BuildShortReply.
                if (_ReplyLen >= 3 && _Reply[2] == 0xfc)
                {
                    _EmptyReply = true;
                    return true;
                }

                if (_ReplyLen < 4)
                    return false;

                // The reply's low nibble must equal the counter sent by Build; on a mismatch the
                // code waits 200 ms and clears the stream so the stale bytes are dropped before it
                // throws.
                byte sCounter = (byte)(_Reply[0] & 0xf);
                if (sCounter != _Counter)
                {
                    Thread.Sleep(200);
                    stream.Clear();
                    throw new FentevoExceptionCommunication("BAD Reply counter. Got " + sCounter.ToString() + " instead of " + _Counter.ToString());
                }

                int dataLenrt = 0;

                // Only the single length byte at offset 3 is read; the high byte is taken as 0.
                byte Hb = 0;
                byte Lb  = _Reply[3];

                dataLenrt = Hb * 0x100 + Lb;

                // A length byte of 5 needs 4 + 5 = 9 bytes before the reply counts as complete.
                int l = 4 + dataLenrt;

                if (l > _ReplyLen)
                    return false;

                return true;
            }
            if (_ReplyMode == ReplyMode.FastStatus)
            {
                if (_ReplyLen >= 1 && _Reply[0] == 0xfc)
                {
                    _EmptyReply = true;
                    return true;
                }

                if (_ReplyLen >= 2)
                {
                    // FastStatus: byte 1 gives the data length, plus 2 for the checksum and length
                    // bytes, so a length of 3 completes at 5 bytes.
                    if (_Reply[1] + 2 <= _ReplyLen)
                        return true;
                }
            }

            return false;
        }
        public bool IsCommandComplete()
        {
            int min = 6;//syncbyte+cmd+counter+addr+checksum+datalen(2)

            // A buffer of 6 bytes or fewer counts as incomplete, even when DataLen is 0.
            if (_CmdLen <= min)
                return false;

            UInt16 dataLen = (UInt16)_DefCommand.GetValue(_Buffer, "DataLen");

            // With DataLen 10 the command completes at 16 bytes.
            return _CmdLen >= min + dataLen;

        }

        private void EncodeCCAndWrite(IFentevoCommunicationStream stream, byte[] data, int len)
        {
            byte[] encoded;
            int j = 0;

            for (int i = 0; i < len; i++)
            {
                // Every 0xcc after index 0 is doubled, and the leading sync byte stays single:
                // {cc,12,cc,05} becomes {cc,12,cc,cc,05} and len goes from 4 to 5.
                if (i > 0 && data[i] == 0xcc)
                {
          
                    j++;
                }
            }

            if (j == 0)
            {
                // When nothing needs doubling, the original array is written as is, with no copy.
                encoded = data;
            }
            else
            {
                encoded = new byte[len + j];
                j = 0;
                for (int i = 0; i < len; i++)
                {
                    encoded[j] = data[i];
                    if (i > 0 && data[i] == 0xcc)
                    {
                        j++;
                        encoded[j] = 0xcc;
                    }

                    j++;
                }

                len = j;
            }
            

            stream.Write(encoded, 0, len);
        }
        public void SendAndReceive(IFentevoCommunicationStream stream)
        {
            try
            {
                _ReplyLen = 0;

                // A fresh array makes sure no bytes from the previous reply take part in the
                // length or checksum tests.
                _Reply = new byte[MAX_REPLY_LEN];
                stream.Clear();


                EncodeCCAndWrite(stream, _Buffer, _CmdLen);


                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

                // This is the offset of DataLen, 3, so the first read takes Cmd/Counter, Address
                // and CheckSum, which is enough to detect a short reply.
                int addrCheckSum = _DefReply.GetAddressOf("DataLen");
                _ReplyLen += stream.Read(ref _Reply, _ReplyLen, addrCheckSum);

                if (!IsReplyComplete(stream))
                {
                    // Read Until Data (Inc checksum)
                    int addrData = _DefReply.GetAddressOf("Data");
                    // Reads the single length byte (4 - 3); a Normal reply with length 5 then has
                    // 4 bytes and needs 5 more.
                    _ReplyLen += stream.Read(ref _Reply, _ReplyLen, addrData - addrCheckSum);
                    
                    if (!IsReplyComplete(stream))
                    {
                        // Normal mode reads exactly the announced data length; FastStatus reads
                        // whatever is missing up to length + 2.
                        int dataLen = _ReplyMode == ReplyMode.FastStatus ? _Reply[1] + 2 - _ReplyLen : Convert.ToInt32(_DefReply.GetValue(_Reply, "DataLen"));
                       
                        _ReplyLen += stream.Read(ref _Reply, _ReplyLen, dataLen);
                    }
                }
         

                // Slow reads are only logged; the exchange still counts as successful.
                if (sw.ElapsedMilliseconds > 200)
                    Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.SerialCommunicationError, "Stream read took more than 200ms on " + stream.ToString() + ". Time=" + sw.ElapsedMilliseconds.ToString() + "ms", "", "SendAndReceive");

                DeviceStatus?.PacketNumOKInc();

            }
            catch
            {
                // Failures, including a counter mismatch thrown by IsReplyComplete, are counted
                // and then rethrown unchanged.
                DeviceStatus?.PacketNumErrorInc();
                throw;
            }
        }

        public void ReceiveCommand(IFentevoCommunicationStream stream)
        {
            _CmdLen = 0;
            int addrData = _DefCommand.GetAddressOf("Data");
            // Reads the 6 header bytes up to the start of Data.
            _CmdLen += stream.Read(ref _Buffer, _CmdLen, addrData);

            if (!IsCommandComplete())
            {
                int dataLen = Convert.ToInt32(_DefCommand.GetValue(_Buffer,"DataLen")); 
                // The announced length must fit in the rest of the buffer, at most 4096 - 6 = 4090
                // bytes, before anything is read into it.
                if (dataLen < 0 || dataLen > _Buffer.Length - _CmdLen)
                {
                    stream.Clear();
                    throw new FentevoExceptionBadData("Command data length " + dataLen.ToString() + " exceeds buffer size of " + _Buffer.Length.ToString() + " bytes");
                }
                _CmdLen += stream.Read(ref _Buffer, _CmdLen, dataLen);
            }

            // Drops any trailing bytes so they are not taken as the next command.
            stream.Clear();
        }

        public void SendReply(IFentevoCommunicationStream stream)
        {
           
            stream.Write(_Reply, 0, _ReplyLen);
        }

        private void SendFindRequest(IFentevoCommunicationStream stream,byte address)
        {
            // Build advances the counter, so every find request also uses a new counter value.
            Build(address, FindRequest);
            EncodeCCAndWrite(stream,_Buffer, _CmdLen);
        }
        
        private readonly Byte[] FindRequest = new byte[] { 0x6, 0x0, 0x0, 0x0, 0x0, 0x0 };
        private byte[] ReceiveFindResponses(IFentevoCommunicationStream stream,byte numberOfResponses)
        {
            List<byte> result=new List<byte>();

            _ReplyLen = 0;
            _Reply = new byte[MAX_REPLY_LEN];
            // Each find response is taken as 4 bytes, so the read asks for 4 bytes per expected
            // controller.
            // A count of 0 stands for the full range of 256 addresses, which wraps in a byte.
            int maxsize = 4 * (numberOfResponses == 0 ? 256 : numberOfResponses);

            _ReplyLen += stream.Read(ref _Reply, _ReplyLen, maxsize - _ReplyLen);

            int i = 0;

            // Looks for a 4-byte answer whose first byte has high nibble 0xE and whose last two
            // bytes are 0, and collects byte 1 as the address; otherwise it moves one byte forward
            // to resync: {00,E3,07,00,00} gives address 0x07.
            while(i<=_ReplyLen-4)
            {
                if ((_Reply[i] & 0xf0) == 0xe0 && _Reply[i + 2] == 0x00 && _Reply[i + 3] == 0x00)
                {
                    result.Add(_Reply[i + 1]);
                    i = i + 4;
                }
                else
                    i++;
            }
            return result.ToArray();
        } 

        /// <summary>
        /// Any exception gives false; answers from other addresses are ignored.
        /// </summary>
        public bool Ping(IFentevoCommunicationStream stream,byte address)
        {
            try
            {
                SendFindRequest(stream,address);
                byte[] result = ReceiveFindResponses(stream,1);

                return result.Contains(address);
            }
            catch
            {
                return false;
            }
            
        }
        public byte[] Scan(IFentevoCommunicationStream stream,byte start,byte stop, TaskProgress? progress=null)
        {
            if (start > stop)
              throw new System.ArgumentOutOfRangeException("start > stop");
            // An int loop variable lets stop = 255 end the loop instead of wrapping the byte.
            for (int i = start; i <= stop; i++)
            {
                byte j = (byte)i;
                
                SendFindRequest(stream,j);
                Thread.Sleep(50);

                // Progress is scaled to the whole 0-255 range rather than to start..stop: address
                // 128 reports 50.
                progress?.Report(100*j/255,"Pinging controller on address " + j.ToString()+ ".");
             
                
                
            }

            // All answers are read in one pass after every request has been sent; for 0..255 the
            // count wraps to 0, which ReceiveFindResponses takes as 256.
            return ReceiveFindResponses(stream, (byte)(stop-start+1));

        }

        public void Dispose()
        {
           
        }
    }
}
