/*
 * Defines two plain data holders with public fields and no behaviour. One carries a command's
 * identifiers, addressing bytes, status flags, group, function and card values, plus a list of
 * five-integer tuples; the other carries a function number, a reader value, a flag and the same
 * kind of tuple list.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using FentevoLib.Common;

namespace PelmeRia
{
    public class PelmeRiaOfflineCommand
    {
        public int Id;
        public UInt32 CommandId;
        public byte Type;
        /// <summary>
        /// The three status flags are set independently by the constructor, and nothing here keeps
        /// them mutually exclusive.
        /// </summary>
        public bool StatusPending;
        public bool StatusEnqueued;
        public bool StatusError;
        public byte CommunicationAddress;
        public byte ControllerAddress;
        public UInt32 NewSystemId;
        public UInt16 GroupNumber;
        public byte FunctionNumber;
        public UInt64 CardNumber;
        public List<Tuple<int, int, int, int, int>> Intervals = new List<Tuple<int, int, int, int, int>>();

        public PelmeRiaOfflineCommand(int id, uint commandId, byte type, bool statusPending, bool statusEnqueued, bool statusError, byte communicationAddress, byte controllerAddress, uint newSystemId, ushort groupNumber, byte functionNumber, ulong cardNumber)
        {
            Id = id;
            CommandId = commandId;
            Type = type;
            StatusPending = statusPending;
            StatusEnqueued = statusEnqueued;
            StatusError = statusError;
            CommunicationAddress = communicationAddress;
            ControllerAddress = controllerAddress;
            NewSystemId = newSystemId;
            GroupNumber = groupNumber;
            FunctionNumber = functionNumber;
            CardNumber = cardNumber;
            // This replaces the list from the field initializer, so each constructed instance
            // starts with an empty interval list.
            Intervals = new List<Tuple<int, int, int, int, int>>();
        }
    }

    public class PelmeRiaAutomaticFunction
    {
        public int Function;
        /// <summary>
        /// Reader and Function both default to 0, and the flag to false, until a caller assigns
        /// them.
        /// </summary>
        public int Reader = 0;
        public bool isApbStructure = false;
        public List<Tuple<int, int, int, int, int>> Intervals = new List<Tuple<int, int, int, int, int>>();
    }
}
