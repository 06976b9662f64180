/*
 * Models one user with credentials (card, PIN, plate, finger template), a validity window, flags
 * and lists of per-reader time intervals. The constructor creates both interval lists empty, so
 * callers can add to them without null checks. ToPelmeRiaFingerTemplate copies the template fields
 * into a separate template object, and ToString builds a one-line text dump. Each
 * PelmeRiaUserTimeInterval row ties a reader and an interval number to mode, macro and output
 * override values, and Clone copies a row.
 */
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Definitions;

namespace PelmeRia.Definitions
{
    public class PelmeRiaUser
    {
        public int                            Id;
        public int                            ReferenceId;
        public ushort                         BindId;
        /// <summary>
        /// PIN stays null until set; the string concatenation in ToString prints null as nothing
        /// after "PIN: ".
        /// </summary>
        public string?                        PIN = null;
        public string                         CardID;
        public string                         Name;
        public DateTime                       ValidFrom;
        public DateTime                       ValidTill;
        public bool                           Master = false;
        public bool                           Keypad = false;
        public bool                           Mobile = false;
        public bool                           LostCard = false;
        public bool                           IsAlternativeActionActive = false;
        public UserIDType                     IDType;
        public int                            LinkCode = 0;
        public byte                           AntiPassBackStatus = 0;
        public bool                           KeyManagerKeyTag = false;
        public List<PelmeRiaUserTimeInterval> Intervals;
        public bool                           RequiresValidation;
        public List<PelmeRiaTimeInterval> ValidationInterval;
        /// <summary>
        /// Declares two flags: LicensePlate is set to false explicitly, and Blocked has no
        /// initializer but also starts false as a bool field.
        /// </summary>
        public bool                           LicensePlate = false,
                                              Blocked;
        public int                            ValidityGroupStructure;
        public string                         LicensePlateNumber = "";
        public string                         Template = "";
        public int                            TemplateId = 0;
        /// <summary>
        /// TemplateFinger, TemplateReader and TemplateLocationId are not carried into the object
        /// built by ToPelmeRiaFingerTemplate.
        /// </summary>
        public FingerNames                    TemplateFinger = FingerNames.NONE;
        public FingerTemplateType             TemplateType = FingerTemplateType.Undefined;
        public int                            TemplatePlaceId = 0;
        public int                            TemplateReader = 0;
        public int                            TemplateLocationId = 0;
        public int                            TemplateNumber = 0;
        /// <summary>
        /// Each user starts with its own FentevoData instance rather than a shared one.
        /// </summary>
        public FentevoData                     Options = new FentevoData();

        /// <summary>
        /// Only the two interval lists are created here, so CardID and Name stay null until
        /// assigned.
        /// </summary>
        public PelmeRiaUser()
        {
            Intervals = new List<PelmeRiaUserTimeInterval>();
            ValidationInterval = new List<PelmeRiaTimeInterval>();
        }

        /// <summary>
        /// Builds a new template object: Id becomes UserId, TemplatePlaceId becomes PlaceId and
        /// TemplateNumber becomes TemplatePosition, while Template, TemplateId and TemplateType
        /// carry over by name.
        /// </summary>
        public PelmeRiaFingerTemplate ToPelmeRiaFingerTemplate()
        {
            return new PelmeRiaFingerTemplate() { UserId = this.Id ,
                PlaceId = this.TemplatePlaceId, 
                Template = this.Template ,
                TemplateId = this.TemplateId,
                TemplatePosition = this.TemplateNumber,
                TemplateType = this.TemplateType,
            };
        }

        public override string ToString()
        {
            string inter = string.Empty;
            string Till = string.Empty;
            string From = string.Empty;

            // The fixed pattern gives two-digit day, two-digit month and four-digit year separated
            // by dots, and it drops the time part.
            Till = this.ValidTill.ToString("dd.MM.yyyy");
            From = this.ValidFrom.ToString("dd.MM.yyyy");

            // Each interval adds "TimeInterval[Function|OutputsOverride], ", so interval 3 with
            // function 1 and override 0 gives "3[1|0], ". An empty list leaves this segment empty,
            // and the last entry keeps its trailing comma and space.
            foreach (PelmeRiaUserTimeInterval idk in this.Intervals)
                inter += idk.TimeInterval.ToString() + "[" + idk.Function.ToString() + "|" + idk.OutputsOverride.ToString() + "], ";

            // Name and LicensePlateNumber are joined by a bare space with no label, and a null
            // CardID or Name prints as empty.
            return "Id: " + Id.ToString() +
                   ", CardID: " + CardID +
                   ", Name: " + Name +
                   " " + LicensePlateNumber +
                   ", IdType: " + IDType.ToString() +
                   ", Intervals: " + inter +
                   ", PIN: " + PIN +
                   ", ValidFrom: " + From +
                   ", ValidTill: " + Till +
                   ", Options: [" + Options.ToString() + "]" +
                   ", TampleteNr: " + TemplateNumber.ToString();
        }
    }

    public class PelmeRiaUserTimeInterval
    {
        public int Reader;

        // interval
        public int         TimeInterval;

        // mode, output override and macro for interval
        public int         Function = 0;
        public int         Macro = 0;

        // alternative mode and macro (obsolete type interval only)
        public int         AlternativeFunction = 0;
        public int         AlternativeMacro = 0;

        // interval mode and macro (used for validation intervals and obsolete type intervals)
        public int         IntervalFunction = 0;
        public int         IntervalMacro = 0;

        public int         OutputsOverride = 0;
        public bool        DoNotSend;

        /// <summary>
        /// Sets every field to zero or false, the same values the field initializers already give.
        /// </summary>
        public PelmeRiaUserTimeInterval()
        {
            Function = 0;
            Macro = 0;
            AlternativeFunction = 0;
            AlternativeMacro = 0;
            IntervalFunction = 0;
            IntervalMacro = 0;
            Reader = 0;
            TimeInterval = 0;
            OutputsOverride = 0;
            DoNotSend = false;
        }

        /// <summary>
        /// The argument order puts interval before reader, the reverse of the field order, so
        /// swapped arguments still compile.
        /// </summary>
        public PelmeRiaUserTimeInterval(int interval, int reader, int function, int macro, int alternativeFunction, int alternativeMacro, int intervalFunction, int intervalMacro, int outputsOverride, bool doNotSend)
        {
            this.Reader = reader;
            this.TimeInterval = interval;
            this.Function = function;
            this.Macro = macro;
            this.AlternativeFunction = alternativeFunction;
            this.AlternativeMacro = alternativeMacro;
            this.IntervalFunction = intervalFunction;
            this.IntervalMacro = intervalMacro;
            this.OutputsOverride = outputsOverride;
            this.DoNotSend = doNotSend;
        }

        public PelmeRiaUserTimeInterval Clone()
        {
            // MemberwiseClone makes a shallow copy, but every field is an int or bool, so the copy
            // is fully independent. The as-cast cannot return null because the runtime type is
            // kept.
            return MemberwiseClone() as PelmeRiaUserTimeInterval;
        }
    }
}
