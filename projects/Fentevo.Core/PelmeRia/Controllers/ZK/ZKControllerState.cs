/*
 * Holds a mutable snapshot of one ZK controller's status. It covers the connection flag and device
 * identity strings, a pending event, pressed keys, finger enrollment progress, the last card read
 * and text display, with most flags or values paired with a DateTime. The constructor only creates
 * the key list, so every other field starts at its default: empty strings, false, zero and
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace PelmeRia.Controllers.ZK
{
    public class ZKControllerState
    {
        public bool isConnected;
        public string serialNumber = "";
        public string sdkVersion = "";
        public string firmwareVersion = "";
        public string platform = "";
        public bool hasEventWaiting;
        public DateTime WaitingEventTime;
        /// <summary>
        /// Created empty in the constructor, so a new instance never holds a null list here.
        /// </summary>
        public List<int> PressedKeys;
        public DateTime LastKeyTime;
        public bool isEnrollingFinger;
        public DateTime EnrollStart;
        public EnrollmentStatuses LastEnrollStatus;
        public int FingerScanCount;
        public ulong Card = 0;
        public DateTime LastCardTime;
        public bool DisplayingText;
        public DateTime DisplayingTextStart;

        // constructor

        public ZKControllerState() {
            PressedKeys = new List<int>();

        }

        // enums

        public enum EnrollmentStatuses {
            NotEnrolling,
            Enrolling,
            EnrollFailed,
            EnrollSuccessfull
        }
        private enum OperationStates {
            Unoperational,
            Connecting,
            Disconnectiong,
            Ready,
            EnrollingFinger,
            SendingData
        }


    }
}
