/*
 * A public-field record of one command: ids, a type, three status flags, two addresses, a new
 * system id, group, function and card numbers, and a list of five-int interval tuples that is
 * filled after construction.
 */
using System.Collections.Generic;

namespace PelmeRia.Definitions
{
    public class PelmeRiaOfflineCommand
    {
        public int Id;
        public uint CommandId;
        public byte Type;
        /// <summary>
        /// The three status flags are independent bools, and nothing here stops more than one of
        /// them from being true.
        /// </summary>
        public bool StatusPending;
        public bool StatusEnqueued;
        public bool StatusError;
        public byte CommunicationAddress;
        public byte ControllerAddress;
        public uint NewSystemId;
        public ushort GroupNumber;
        public byte FunctionNumber;
        public ulong CardNumber;
        public List<System.Tuple<int, int, int, int, int>> Intervals = new List<System.Tuple<int, int, int, int, int>>();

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
            // Replaces the list from the field initializer with another empty one, so each command
            // starts with its own empty Intervals.
            Intervals = new List<System.Tuple<int, int, int, int, int>>();
        }
    }
}
