/*
 * Returns keypad buttons and their texts as XML under keypadbuttonresponse, together with the
 * status codes for keypad operations. The constructor presets success and creates both lists
 * empty, so a response that has not been filled in serializes as a success with no buttons.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Timetables
{
    [XmlRoot("keypadbuttonresponse")]
    public class KeypadButtonResponse : ServiceResponseBase
    {
        /// <summary>
        /// Zero means success, and every failure is a distinct negative value from -1 to -6.
        /// </summary>
        public const Int32 StatusSuccess = 0;
        public const Int32 StatusKeypadButtonNotFound = -1;
        public const Int32 StatusKeyCodeNotInRange = -2;
        public const Int32 StatusKeyCodeAlreadyTaken = -3;
        public const Int32 StatusKeypadButtonIsUsedByIntervals = -4;
        public const Int32 StatusKeypadButtonIsUsedByCustomKeypads = -5;
        public const Int32 InsufficientRights = -6;

        
        public KeypadButtonResponse()
        {
            this.Status = StatusSuccess;
            this.Message = "Success";
            this.KeypadButtons = new List<KeypadButton>();
            this.KeypadButtonTexts = new List<KeypadButtonText>();
        }
        [XmlElement("keypadbutton")]
        public List<KeypadButton> KeypadButtons { get; set; }

        /// <summary>
        /// This list has no XmlElement attribute, so XmlSerializer writes it as a KeypadButtonTexts
        /// wrapper element that holds one KeypadButtonText element per entry.
        /// </summary>
        public List<KeypadButtonText> KeypadButtonTexts { get; set; }
    }
}
