/*
 * Holds per-door status values as an EventArgs payload, with one DoorStatus object per door
 * created up front by the constructor. Each get/set pair takes a zero-based door number, checks it
 * with CheckDoor and then reads or writes one property of that door's DoorStatus. DoorStatuses
 * exposes the same list, so a change made through either path is seen through both.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace PelmeRia.Definitions
{
    public class DeviceDoorInfo : EventArgs
    {
        List<DoorStatus> doorStatuses;
        /// <summary>
        /// Returns the stored list itself, so adding or removing items here changes which door
        /// numbers CheckDoor accepts.
        /// </summary>
        public List<DoorStatus> DoorStatuses => doorStatuses;

        /// <summary>
        /// With no doors, every getter and setter throws.
        /// </summary>
        public DeviceDoorInfo() : this(0) { }

        public DeviceDoorInfo(int doorsCount)
        {
            // A negative doorsCount makes this List constructor throw ArgumentOutOfRangeException
            // before any door is added.
            doorStatuses = new List<DoorStatus>(doorsCount);
            for (int i = 0; i < doorsCount; i++) doorStatuses.Add(new DoorStatus());
        }

        /// <summary>
        /// Doors are zero-based: with doorsCount 2, doors 0 and 1 are valid and door 2 throws.
        /// </summary>
        public FentevoHardwarIOStatus GetDoorSwitchStatus(int door)
        {
            CheckDoor(door);
            return doorStatuses[door].DoorSwitch;
        }

        public void SetDoorSwitchStatus(int door, FentevoHardwarIOStatus status)
        {
            CheckDoor(door);
            doorStatuses[door].DoorSwitch = status;
        }

        public FentevoHardwarIOStatus GetPushButtonStatus(int door)
        {
            CheckDoor(door);
            return doorStatuses[door].PushButton;
        }

        public void SetPushButtonStatus(int door, FentevoHardwarIOStatus status)
        {
            CheckDoor(door);
            doorStatuses[door].PushButton = status;
        }

        public FentevoHardwarIOStatus GetOutputStatus(int door)
        {
            CheckDoor(door);
            return doorStatuses[door].Output;
        }

        public void SetOutputStatus(int door, FentevoHardwarIOStatus status)
        {
            CheckDoor(door);
            doorStatuses[door].Output = status;
        }

        public PelmeRiaDoorBreakStatuses GetDoorBreakStatus(int door)
        {
            CheckDoor(door);
            return doorStatuses[door].DoorBreak;
        }

        public void SetDoorBreakStatus(int door, PelmeRiaDoorBreakStatuses status)
        {
            CheckDoor(door);
            doorStatuses[door].DoorBreak = status;
        }

        public PelmeRiaDoorUnlockedStatuses GetDoorUnlockedStatus(int door)
        {
            CheckDoor(door);
            return doorStatuses[door].DoorUnlocked;
        }

        public void SetDoorUnlockedStatus(int door, PelmeRiaDoorUnlockedStatuses status)
        {
            CheckDoor(door);
            doorStatuses[door].DoorUnlocked = status;
        }
        
        /// <summary>
        /// Accepts 0 to Count−1. Anything else throws FentevoException before the list indexer is
        /// reached, so callers never get ArgumentOutOfRangeException from these accessors.
        /// </summary>
        void CheckDoor(int door)
        {
            if (door < 0 || door >= doorStatuses.Count) throw new FentevoException("Invalid door number");
        }
    }

    /// <summary>
    /// Serialisable snapshot of one door, carried in FentevoDeviceStatus.DoorStatuses.
    /// </summary>
    [DataContract]
    [XmlRoot()]
    public class DoorStatus
    {
        /// <summary>
        /// Each property is written both as a data member and as an XML attribute named after the
        /// property.
        /// </summary>
        [DataMember]
        [XmlAttribute()]
        public FentevoHardwarIOStatus DoorSwitch { get; set; }
        [DataMember]
        [XmlAttribute()]
        public FentevoHardwarIOStatus PushButton { get; set; }
        [DataMember]
        [XmlAttribute()]
        public FentevoHardwarIOStatus Output { get; set; }
        [DataMember]
        [XmlAttribute()]
        public PelmeRiaDoorBreakStatuses DoorBreak { get; set; }
        [DataMember]
        [XmlAttribute()]
        public PelmeRiaDoorUnlockedStatuses DoorUnlocked { get; set; }
    }
}
