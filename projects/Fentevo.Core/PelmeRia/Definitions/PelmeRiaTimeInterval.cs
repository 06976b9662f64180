/*
 * A plain data holder for one time interval: public fields that start at zero, false or
 * DateTime.MinValue, a Clone that copies each field into a new instance, and a ToString that
 * prints a short summary of three of them.
 */
using System;

namespace PelmeRia.Definitions
{
    public class PelmeRiaTimeInterval
    {
        /// <summary>
        /// Id and ReferenceId default to 0, and nothing in the class checks them or ties one to the
        /// other.
        /// </summary>
        public int       Id = 0;
        public int       ReferenceId = 0;
        /// <summary>
        /// From, To, ValidFrom and ValidTo have no initializer, so a new instance holds
        /// DateTime.MinValue in each until it is assigned.
        /// </summary>
        public DateTime  From;
        public DateTime  To;
        public int       Function = 0;
        public int       AlternativeFunction = 0;
        public int       IntervalFunction = 0;
        public bool      Monday = false;
        public bool      Tuesday = false;
        public bool      Wednesday = false;
        public bool      Thursday = false;
        public bool      Friday = false;
        public bool      Saturday = false;
        public bool      Sunday = false;
        public bool      Holiday = false;
        public DateTime  ValidFrom;
        public DateTime  ValidTo;
        public bool      DoNotSend = false;
        public int       Button = 0;
        public int       OutputsOverride = 0;
        public bool      isValidationInterval = false;
        public bool      isSmartHouseInterval = false;
        /// <summary>
        /// The two SmartHouse fields are bytes, so they hold 0 to 255, unlike the int codes above
        /// them.
        /// </summary>
        public byte      SmartHouseFunction = 0;
        public byte      SmartHouseTimetableGroup = 0;

        /// <summary>
        /// Copies fields one by one instead of using MemberwiseClone, so any new field has to be
        /// added here too.
        /// </summary>
        public PelmeRiaTimeInterval Clone()
        {
            // Every field is a value type (int, DateTime, bool or byte), so assigning them one by
            // one gives a fully independent copy: changing the clone never changes this instance.
            PelmeRiaTimeInterval interval = new PelmeRiaTimeInterval();

            interval.Id = Id;
            interval.ReferenceId = ReferenceId;
            interval.From = From;
            interval.To = To;
            interval.Function = Function;
            interval.AlternativeFunction = AlternativeFunction;
            interval.IntervalFunction = IntervalFunction;
            interval.Monday = Monday;
            interval.Tuesday = Tuesday;
            interval.Wednesday = Wednesday;
            interval.Thursday = Thursday;
            interval.Friday = Friday;
            interval.Saturday = Saturday;
            interval.Sunday = Sunday;
            interval.Holiday = Holiday;
            interval.ValidFrom = ValidFrom;
            interval.ValidTo = ValidTo;
            interval.DoNotSend = DoNotSend;
            interval.Button = Button;
            interval.OutputsOverride = OutputsOverride;
            interval.isValidationInterval = isValidationInterval;
            interval.isSmartHouseInterval = isSmartHouseInterval;
            interval.SmartHouseFunction = SmartHouseFunction;
            interval.SmartHouseTimetableGroup = SmartHouseTimetableGroup;

            return interval;
        }

        /// <summary>
        /// Only Id, From and To appear, and they use the current culture's default DateTime format.
        /// </summary>
        public override string ToString()
        {
            // Each part is a value type, so the concatenation never meets null and always yields
            // all three labels.
            return "Id: " + Id.ToString() + ", From: " + From.ToString() + ", To: " + To.ToString();
        }
    }

}
