/*
 * Simulates a controller over TCP on the loopback interface. Start accepts one client at a time
 * and reads commands in a loop, sending each to a handler chosen by its command id; the handler
 * answers through the shared command object and stream. A one-megabyte byte array stands for the
 * controller's memory, which read and write commands address with a 24-bit address. Writes that
 * touch the display or function areas raise callbacks, and NewEvent appends eight-byte event
 * records that the status command returns and then clears. The handlers and NewEvent share one
 * lock, so an event added from another thread cannot interleave with a reply being built.
 */
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Text;
using Fentevo.Models;

namespace PelmeRia.Controllers.V7
{
    public class FentevoVirtualControllerV7
    {
        /// <summary>
        /// Size of the simulated memory, 1,048,576 bytes, which is the upper bound that IsInMemory
        /// checks every address and length against.
        /// </summary>
        static int MEMORY_SIZE = 1024 * 1024;

        FentevoV7Definitions _Definitions = new FentevoV7Definitions();

        FentevoSocketCommunicationStream _FentevoStream = new FentevoSocketCommunicationStream(new FentevoData());
        FentevoV7Command _Command = new FentevoV7Command();

        TcpListener _Server = null;
        int _Port = 13000;
        public delegate void CallbackCommandProcessed(string command, byte[] cmdData);
        public CallbackCommandProcessed OnCommandProcessed = null;

        public delegate void CallbackDisplayUpdated(string text);
        public CallbackDisplayUpdated OnDisplayUpdated = null;

        public delegate void CallbackFunctionUpdated(byte reader, byte function);
        public CallbackFunctionUpdated OnFunctionUpdated = null;

        private byte _Address = 0;

        /// <summary>
        /// Guards _Memory, CountEvents, the event definition and the command/stream pair, because
        /// NewEvent can run while a command handler is replying.
        /// </summary>
        private object Locker = new object();

        public static string COMMAND_RESET = "RESET";
        public static string COMMAND_MEMORY_READ = "MEMORY_READ";
        public static string COMMAND_MEMORY_WRITE = "MEMORY_WRITE";
        public static string COMMAND_GET_STATUS_EVENTS = "GET_STATUS_EVENTS";

        private byte[] _Memory = new byte[MEMORY_SIZE];

        /// <summary>
        /// Set by memory writes that cover the display or function start address. They are cleared
        /// in the same call once the matching callback is raised.
        /// </summary>
        private bool UpdatedDisplay = false;
        private bool UpdatedFunction = false;

        public FentevoVirtualControllerV7(int port)
        {
            _Port = port;
        }

        public void Start()
        {
            // Blocks for the life of the listener. Only a SocketException leaves the accept loop,
            // after which the finally block stops the listener.
            try
            {
                // IP_Address 127.0.0.1 = LocalHost
                IPAddress localAddress = IPAddress.Parse("127.0.0.1");
                _Server = new TcpListener(localAddress, _Port);
                _Server.Start();

                Byte[] bytes = new Byte[256];
                String data = null;

                // Cada vez que a porta for conectado, nós tentamos ler o comando
                while (true)
                {           
                    Console.Write("Waiting for a connection... ");
                    TcpClient client = _Server.AcceptTcpClient();
                    Console.WriteLine("Connected!"); 
                    data = null;
                    // A read timeout only prints a star and keeps polling the same stream. Any other
                    // read error closes the client and goes back to wait for a new connection.
                    while(true)
                    {
                        try
                        {
                            // Each pass reads one command. A handler then sends its reply before
                            // the next read, so commands are answered strictly in order.
                            _Command.ReceiveCommand(_FentevoStream);
                            Console.WriteLine("Jupi, command received!");
                            byte[] cmd = _Command.GetBufferData();

                            // Ids 1, 2, 5, 6 and 7 are handled. Any other id gets no reply, and
                            // OnCommandProcessed still fires with a null command name.
                            byte cmdId = Convert.ToByte(_Definitions.DefBaseCommand.GetValue(cmd, "Const"));
                            string cmdProcessed = null;
                            switch(cmdId)
                            {
                                case 1:
                                    cmdProcessed = COMMAND_RESET;
                                    Console.WriteLine("RESET!");
                                    ProcessReset(cmd);
                                    break;

                                case 2:
                                case 7:
                                    cmdProcessed = COMMAND_GET_STATUS_EVENTS;
                                    Console.WriteLine(cmdProcessed);
                                    ProcessGetStatusEvents(cmd);
                                    break;

                                case 6:
                                    cmdProcessed = COMMAND_MEMORY_READ;
                                    Console.WriteLine("MEMORY READ!");
                                    ProcessMemoryPacketRead(cmd);
                                    break;

                                case 5:
                                    cmdProcessed = COMMAND_MEMORY_WRITE;
                                    Console.WriteLine("MEMORY WRITE!");
                                    ProcessMemoryPacketWrite(cmd);
                                    break;
                            }

                            // Runs outside the lock and after the handler's reply has been sent,
                            // so a slow subscriber delays the next read but not the reply.
                            if (OnCommandProcessed != null)
                            {
                                OnCommandProcessed(cmdProcessed, cmd);
                            }
                        }
                        catch (TimeoutException)
                        {
                            Console.Write("*");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Client disconnected: {0}", ex.Message);
                            break;
                        }
                    }
                    client.Close();
                }
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException: {0}", e);
            }
            finally
            {
                // Runs after a socket failure too, so the port is released before the method waits
                // for Enter.
                _Server.Stop();
            }

            Console.WriteLine("\nHit enter to continue...");
            Console.Read();
        }

        /// <summary>
        /// Bytes per stored event. CountEvents times this gives both the write offset for the next
        /// event and the length returned by the status command.
        /// </summary>
        private static int EVENT_REC_LENGTH = 8;
        public void ProcessMemoryPacketRead(byte[] data)
        {
            lock(Locker)
            {
                int A2 = Convert.ToInt32(_Definitions.DefMemoryPacketRead.GetValue(data, "A2"));
                int A1 = Convert.ToInt32(_Definitions.DefMemoryPacketRead.GetValue(data, "A1"));
                int A0 = Convert.ToInt32(_Definitions.DefMemoryPacketRead.GetValue(data, "A0"));
                int Length = Convert.ToInt32(_Definitions.DefMemoryPacketRead.GetValue(data, "Length"));
                // The three address bytes form a 24-bit big-endian address. For example, A2=2,
                // A1=128, A0=16 gives 131072 + 32768 + 16 = 163856.
                int Address = (A2 * 256 * 256) + A1 * 256 + A0;
                // An out-of-range request returns without sending any reply.
                if (!IsInMemory(Address, Length))
                    return;
                byte[] memMap = FentevoByteTable.GetSubArray(_Memory, Address, Length);

                // Replies with exactly the requested bytes copied out of the simulated memory.
                _Command.BuildReply(_Address, memMap);
                _Command.SendReply(_FentevoStream);
            }
        }

        public void ProcessMemoryPacketWrite(byte[] data)
        {
            // Declared outside the lock because the change checks after the lock still need the
            // decoded range. Those checks are skipped when the method returns early.
            int Address, Length;
            lock (Locker)
            {
                int A2 = Convert.ToInt32(_Definitions.DefMemoryPacketRead.GetValue(data, "A2"));
                int A1 = Convert.ToInt32(_Definitions.DefMemoryPacketRead.GetValue(data, "A1"));
                int A0 = Convert.ToInt32(_Definitions.DefMemoryPacketRead.GetValue(data, "A0"));
                Length = Convert.ToInt32(_Definitions.DefMemoryPacketRead.GetValue(data, "Length"));
                Address = (A2 * 256 * 256) + A1 * 256 + A0;
                if (!IsInMemory(Address, Length))
                    return;
                // The payload is read with the length from the header and bounds-checked again
                // against its actual size before copying, so a short payload never writes past the
                // array.
                byte[] subMemory = (byte[])_Definitions.DefMemoryPacketRead.GetValue(data, "Data", Length);
                if (subMemory == null || !IsInMemory(Address, subMemory.Length))
                    return;
                subMemory.CopyTo(_Memory, Address);

                _Command.BuildShortReply(_Address);
                _Command.SendReply(_FentevoStream);
            }

            // These checks run after the short reply has been sent and the lock released, so the
            // callbacks fire outside the lock.
            UpdatedDisplay |= IsUpdated(FentevoV7Definitions.ADDRESS_DISPLAY, Address, Length);
            UpdatedFunction |= IsUpdated(FentevoV7Definitions.ADDRESS_FUNCTION, Address, Length);

            if (UpdatedDisplay == true)
            {
                UpdatedDisplay = false;
                // The display text is the 20 bytes at this fixed offset, decoded as ASCII.
                byte[] textBytes = FentevoByteTable.GetSubArray(_Memory, 163936, 20);

                string displayText;
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                displayText = asciiEncoding.GetString(textBytes);

                if(OnDisplayUpdated != null)
                    OnDisplayUpdated(displayText);
            }

            if (UpdatedFunction == true)
            {
                UpdatedFunction = false;
                // The function area holds two bytes, parsed as the reader and function fields.
                byte[] functionData = FentevoByteTable.GetSubArray(_Memory, FentevoV7Definitions.ADDRESS_FUNCTION, 2);
                byte reader = Convert.ToByte(_Definitions.DefExecuteFunction.GetValue(functionData, "Reader"));
                byte function = Convert.ToByte(_Definitions.DefExecuteFunction.GetValue(functionData, "Function"));

                if (OnFunctionUpdated != null)
                    OnFunctionUpdated(reader, function);
            }
        }


        public void ProcessReset(byte[] data)
        {
            lock(Locker)
            {
                // A reset only acknowledges. Memory and queued events are left unchanged.
                _Command.BuildShortReply(_Address);
                _Command.SendReply(_FentevoStream);
            }
        }

        /// <summary>
        /// Number of events stored since the last status command. It is written by NewEvent and
        /// reset to zero after each status reply.
        /// </summary>
        int CountEvents = 0;
        List<FentevoEvent> EventsList = new List<FentevoEvent>();
        public void ProcessGetStatusEvents(byte[] data)
        {
            lock (Locker)
            {
                _Definitions.DefStatusAndEvents.FirstRecord();
                byte flagStatusCommand = (byte)_Definitions.DefStatusAndEvents.GetValue("Flag");

                int baseAddressEvents = FentevoV7Definitions.ADDRESS_EVENTS;
                // With three queued events this is 24 bytes. The reply then holds 7 + 24 = 31
                // bytes, starting with seven zero status bytes.
                int length = CountEvents * EVENT_REC_LENGTH;
                byte[] events = FentevoByteTable.GetSubArray(_Memory, baseAddressEvents, length);

                byte[] vectorStatus = new byte[7];
                byte[] replyData = new byte[events.Length + vectorStatus.Length];
                vectorStatus.CopyTo(replyData, 0);
                events.CopyTo(replyData, vectorStatus.Length);


                _Command.BuildReply(_Address, replyData);
                _Command.SendReply(_FentevoStream);

                // Clearing the count after sending means the next event overwrites the first slot.
                // Each event is therefore reported once.
                CountEvents = 0;
            }
        }

        private bool IsInMemory(int address, int length)
        {
            // Compares the length with the space left after the address instead of adding address
            // and length, so large values cannot overflow. For example, address 1048570 with
            // length 10 fails because only 6 bytes remain.
            return address >= 0 && length >= 0 && address <= _Memory.Length && length <= _Memory.Length - address;
        }

        private bool IsUpdated(int address, int writeAddress, int length)
        {
            // True only when the first byte of the watched area lies inside the written range. A
            // write that starts at 100 with length 4 covers 100 to 103, so a watched address of
            // 104 is not counted.
            return (address >= writeAddress) && (address < (writeAddress + length));
        }

        public void NewEvent(FentevoEvent e)
        {

            lock(Locker)
            {
                // Packs the event's date and time into a four-byte field, one bit range per
                // component, before the record is built.
                byte[] date = new byte[4];
                date.Initialize();
                FentevoByteTable.SetBits(ref date, 0, 1, e.Time.Year);
                FentevoByteTable.SetBits(ref date, 4, 4, e.Time.Month);
                FentevoByteTable.SetBits(ref date, 8, 5, e.Time.Day);
                FentevoByteTable.SetBits(ref date, 13, 5, e.Time.Hour);
                FentevoByteTable.SetBits(ref date, 18, 6, e.Time.Minute);
                FentevoByteTable.SetBits(ref date, 24, 6, e.Time.Second);

                // NewRecord starts a fresh record in the shared event definition. The lock keeps
                // another call from mixing its fields into this one.
                _Definitions.DefEvent.NewRecord();
                _Definitions.DefEvent.SetValue("DateTime", date);
                _Definitions.DefEvent.SetValue("Reader", e.Reader);

                // Only the first three bytes of the token's 32-bit form are kept. On a
                // little-endian host these are the low 24 bits.
                byte[] tokenArray = BitConverter.GetBytes(Convert.ToInt32(e.UserToken));
                byte[] token = new byte[3];
                token[0] = tokenArray[0];
                token[1] = tokenArray[1];
                token[2] = tokenArray[2];
                _Definitions.DefEvent.SetValue("Card", token);

                // A nonzero key marks the record with 0xFF and stores the event id in the
                // key-event field. Otherwise the marker is zero and the plain event field is used.
                if(e.Key != 0)
                {
                    _Definitions.DefEvent.SetValue("HasKey", 0xFF);
                    _Definitions.DefEvent.SetValue("Key", e.Key);
                    _Definitions.DefEvent.SetValue("KeyEvent", e.EventId);
                }
                else
                {
                    _Definitions.DefEvent.SetValue("HasKey", 0x00);
                    _Definitions.DefEvent.SetValue("Event", e.EventId);
                }

                byte[] eventData = _Definitions.DefEvent.GetRecord();

                // Records are written one after another from ADDRESS_EVENTS, so the nth event
                // since the last status command lands at ADDRESS_EVENTS + 8 × n.
                eventData.CopyTo(_Memory, FentevoV7Definitions.ADDRESS_EVENTS + (CountEvents * EVENT_REC_LENGTH));
                CountEvents++;

                EventsList.Add(e);

            }
        }
    }
}
