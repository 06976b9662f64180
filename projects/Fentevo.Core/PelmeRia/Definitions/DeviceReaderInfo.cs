/*
 * Follows the same per-index pattern as the door info, but readers are numbered from 1. Each
 * accessor checks the number with CheckReader and then works on list index reader − 1. The
 * parameterless constructor leaves the list empty, so every accessor then throws.
 */
using System;
using System.Collections.Generic;

namespace PelmeRia.Definitions
{
    public class DeviceReaderInfo : EventArgs
    {
        List<ReaderStatus> readerStatuses;
        /// <summary>
        /// Returns the list reference itself, with index 0 holding reader 1.
        /// </summary>
        public List<ReaderStatus> ReaderStatuses => readerStatuses;

        public DeviceReaderInfo() : this(0) { }

        public DeviceReaderInfo(int readersCount)
        {
            readerStatuses = new List<ReaderStatus>(readersCount);
            for (int i = 0; i < readersCount; i++) readerStatuses.Add(new ReaderStatus());
        }

        public PelmeRiaReaderBlockStatuses GetReaderBlockedStatus(int reader)
        {
            CheckReader(reader);
            return readerStatuses[reader - 1].ReaderBlocked;
        }

        public void SetReaderBlockedStatus(int reader, PelmeRiaReaderBlockStatuses status)
        {
            CheckReader(reader);
            readerStatuses[reader - 1].ReaderBlocked = status;
        }

        public PelmeRiaCardPresentStatuses GetCardPresentStatus(int reader)
        {
            CheckReader(reader);
            return readerStatuses[reader - 1].CardPresent;
        }

        public void SetCardPresentStatus(int reader, PelmeRiaCardPresentStatuses status)
        {
            CheckReader(reader);
            readerStatuses[reader - 1].CardPresent = status;
        }

        public string GetCardNumber(int reader)
        {
            CheckReader(reader);
            return readerStatuses[reader - 1].CardNumber;
        }

        public void SetCardNumber(int reader, string cardNumber)
        {
            CheckReader(reader);
            readerStatuses[reader - 1].CardNumber = cardNumber;
        }

        /// <summary>
        /// The last event is kept as a raw byte, so it ranges over 0–255.
        /// </summary>
        public byte GetLastEvent(int reader)
        {
            CheckReader(reader);
            return readerStatuses[reader - 1].LastEvent;
        }

        public void SetLastEvent(int reader, byte eventId)
        {
            CheckReader(reader);
            readerStatuses[reader - 1].LastEvent = eventId;
        }
        
        /// <summary>
        /// The valid range is 1 to Count. With 4 readers, reader 4 maps to index 3, and reader 0 or
        /// reader 5 throws FentevoException.
        /// </summary>
        void CheckReader(int reader)
        {
            if (reader <= 0 || reader > readerStatuses.Count) throw new FentevoException("Invalid reader number");
        }

    }
}
