using System;

namespace PelmeRia
{
    /// <summary>
    /// Event read out of the controller
    /// </summary>
    public class FentevoEvent
    {
        /// <summary>
        /// Controller address from wich event originates
        /// </summary>
        public int ControllerId = 0;

        /// <summary>
        /// Time when the event was registered
        /// </summary>
        public DateTime Time = DateTime.Now;

        /// <summary>
        /// Time offset from UTC in minutes
        /// </summary>
        public int UTCOffset = 0;

        /// <summary>
        /// Daylight Savings Time offset in minutes
        /// </summary>
        public int DSTDelta = 0;

        /// <summary>
        /// Reader number of wich event originates
        /// </summary>
        public int Reader = 0;

        /// <summary>
        /// LowerToken part of User RF card, used for event processing
        /// </summary>
        public UInt32 UserTokenL = 0;

        /// <summary>
        /// UpperToken part of User RF card, used for event processing
        /// </summary>
        public UInt32 UserTokenH = 0;

        /// <summary>
        /// Event Id coresponding to InputId field in the controller events table
        /// </summary>
        public int EventId = 0;

        /// <summary>
        /// On which button the event originates
        /// </summary>
        public int Key = 0;

        /// <summary>
        /// Admin number 
        /// </summary>
        public int AdminId = 0;

        /// <summary>
        /// CardIdType of UserToken, not used yet
        /// </summary>
        public int CardIdType = 0;

        /// <summary>
        /// String representation of Usertoken, used to identifying users;
        /// </summary>
        public string UserToken;

        /// <summary>
        /// User reference id, registered in the V9 Controller User data
        /// </summary>
        public int UserReferenceId = 0;

        /// <summary>
        /// Free text for the event, not included in ToString().
        /// </summary>
        public string Description;

        public override string ToString()
        {
            // Summary for logs. Time uses the current culture's format.
            String s = "FentevoEvent: " + Time.ToString() + " Card " + UserToken + " Ctr " + ControllerId.ToString() + " Rdr " + Reader.ToString() + " Btn " + Key.ToString() + " EvId " + EventId.ToString() + " UserRefId:" + UserReferenceId.ToString();
            return s;
        }
    }

}
