/*
 * XML response for keypad buttons and their texts. Codes -1 to -6 cover a missing button, a key
 * code out of range, a taken key code, buttons in use and rights.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Timetables
{
	[XmlRoot("keypadbuttonresponse")]
	public class KeypadButtonResponse : ServiceResponseBase
	{
		public const int StatusKeypadButtonNotFound = -1;
		public const int StatusKeyCodeNotInRange = -2;
		public const int StatusKeyCodeAlreadyTaken = -3;
		public const int StatusKeypadButtonIsUsedByIntervals = -4;
		public const int StatusKeypadButtonIsUsedByCustomKeypads = -5;
		public const int InsufficientRights = -6;

		public KeypadButtonResponse()
		{
			this.Status = 0;
			this.Message = "Success";
			// Both lists start empty rather than null, so items can be added directly.
			this.KeypadButtons = new List<KeypadButton>();
			this.KeypadButtonTexts = new List<KeypadButtonText>();
		}

		[XmlElement("keypadbutton")]
		public List<KeypadButton> KeypadButtons { get; set; }

		/// <summary>
		/// This list has no XmlElement attribute, so it is written inside a KeypadButtonTexts
		/// wrapper element, unlike the repeated keypadbutton elements above.
		/// </summary>
		public List<KeypadButtonText> KeypadButtonTexts { get; set; }
	}
}
